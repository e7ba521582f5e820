/*
 * Bridges browser resize notifications and viewport-size queries between JavaScript and .NET. The
 * Resize event is static, so every subscriber hears every resize, whichever instance it holds.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Client.Models;

namespace Client.Services.BlazorInterop;

public class BrowserService
{
  private readonly IJSRuntime _js;

  public static event Func<Task> Resize;

  public BrowserService(IJSRuntime js)
  {
	  _js = js;
  }

  [JSInvokable]
  public static async Task OnBrowserResize()
  {
      var handler = Resize;
      if (handler != null)
      {
          await handler.Invoke();
      }
  }

  public async Task<BrowserDimension> GetDimensions()
  {
      return await _js.InvokeAsync<BrowserDimension>("dimensions.getDimensions");
  }
}
