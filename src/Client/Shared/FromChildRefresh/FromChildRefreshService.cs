/*
 * Lets a child ask a parent to refresh: CallRequestRefresh raises RefreshRequested and does
 * nothing when no handler is attached.
 */
using System;

namespace Client.Shared.FromChildRefresh;

public interface IFromChildRefreshService
{
    event Action RefreshRequested;
    
    void CallRequestRefresh();
}

public class FromChildRefreshService : IFromChildRefreshService
{
    public event Action RefreshRequested;
    
    public void CallRequestRefresh()
    {
        RefreshRequested?.Invoke();
    }
}
