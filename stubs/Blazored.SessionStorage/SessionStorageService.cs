// Stand-in for the Blazored.SessionStorage package, written from this project's callers.
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

/// <summary>
/// Keeps values as JSON in the browser's sessionStorage, but unlike the package it raises no change
/// events.
/// </summary>
public class SessionStorageService : ISessionStorageService, ISyncSessionStorageService
{
    private readonly IJSRuntime _jsRuntime;

    public SessionStorageService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public ValueTask SetItemAsync<T>(string key, T data)
    {
        return _jsRuntime.InvokeVoidAsync("sessionStorage.setItem", key, JsonSerializer.Serialize(data));
    }

    public async ValueTask<T> GetItemAsync<T>(string key)
    {
        var json = await _jsRuntime.InvokeAsync<string>("sessionStorage.getItem", key);
        return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json);
    }

    public ValueTask RemoveItemAsync(string key)
    {
        return _jsRuntime.InvokeVoidAsync("sessionStorage.removeItem", key);
    }
}
