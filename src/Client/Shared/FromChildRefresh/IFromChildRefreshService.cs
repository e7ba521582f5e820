namespace Client.Shared.FromChildRefresh;

public interface IFromChildRefreshService
{
    event Action? RefreshRequested;

    void CallRequestRefresh();
}
