/*
 * Base component for pages that react to AppState's data-change event. Derived pages override
 * OnAppStateChange. The component subscribes during initialization and unsubscribes when disposed.
 */
using Client.Services;
using Microsoft.AspNetCore.Components;
using Nethereum.UI;

namespace Client.Pages;

public class StateDataChangeableBase : ComponentBase, IDisposable
{
    private bool _disposed = false;

    [Inject] 
    public IEthereumHostProvider EthereumHostProvider { get; set; }
    
    [Inject] 
    public AppState AppState { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        // Blazor runs OnInitialized before OnInitializedAsync, so removing the handler first
        // leaves it attached once rather than twice.
        AppState.OnDataChange -= OnAppStateChange;
        AppState.OnDataChange += OnAppStateChange;
    }

    protected override void OnInitialized()
    {
        AppState.OnDataChange += OnAppStateChange;
    }

    protected virtual Task OnAppStateChange(object sender, AppState newAccount)
    {
        return Task.FromResult<object>(null);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        AppState.OnDataChange -= OnAppStateChange;
    }
}
