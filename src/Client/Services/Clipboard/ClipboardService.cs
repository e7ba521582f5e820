/*
 * Wraps the browser's asynchronous Clipboard API through JS interop, so each read or write is a
 * single call to navigator.clipboard in the page.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Client.Services.Clipboard;

public class ClipboardService : IClipboardService
{
    private readonly IJSRuntime _jsRuntime;

    public ClipboardService(IJSRuntime jsRuntime) 
        => _jsRuntime = jsRuntime;

    public ValueTask<string> ReadTextAsync() 
        => _jsRuntime.InvokeAsync<string>("navigator.clipboard.readText");

    public ValueTask WriteTextAsync(string text) 
        => _jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
}
