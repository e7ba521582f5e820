/*
 * Works out the active dashboard tab from the current URL, recomputing it on every navigation and
 * re-rendering whenever AppState raises OnDataChange. OnInitialized subscribes both handlers and
 * sets the first tab, and Dispose removes them. A first path segment that names no tab becomes
 * Default, which redirects to the balance tab.
 */
using Client.Services;
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Client.Pages;

public partial class Dashboard : IDisposable
{
    [Inject] private AppState? AppState { get; set; }

    [Inject]
    private NavigationManager? NavigationManager { get; set; }

    public enum DashboardTabName
    {
        Balance,
        Profile,
        Reward,
        AssetsAndNftAssets,
        Statistics,
        Default,
        AnotherRoute,
        Faq,
        ReferralProgram,
        PoolsHistory,
        NftAssets
    }

    private DashboardTabName _activeTab;

    private DashboardTabName ActiveTab
    {
        get => _activeTab;
        set
        {
            _activeTab = value;

            // Redirecting here fires LocationChanged, so OnLocationChange sets the tab again from
            // the new URL.
            if (value == DashboardTabName.Default)
            {
                NavigationManager!.NavigateTo("/dashboard/balance/Bank");
            }
        }
    }


    protected override void OnInitialized()
    {
        NavigationManager!.LocationChanged += OnLocationChange;
        AppState!.OnDataChange += OnAppStateChange;

        ActiveTab = GetCurrentTabFromRelativeUri();
    }

    private Task OnAppStateChange(object? sender, AppState? args)
    {
        StateHasChanged();
        return Task.CompletedTask;
    }

    private void OnLocationChange(object? sender, LocationChangedEventArgs? e)
    {
        Console.WriteLine("LOCATION CHANGED");

        ActiveTab = GetCurrentTabFromRelativeUri();
        StateHasChanged();

        Console.WriteLine($"Active tab is: {ActiveTab}");
    }

    private DashboardTabName GetCurrentTabFromRelativeUri()
    {
        var url = NavigationManager!.ToBaseRelativePath(NavigationManager.Uri);

        // Routes outside the dashboard map to AnotherRoute, which does not redirect.
        if (!url.StartsWith("dashboard"))
            return DashboardTabName.AnotherRoute;

        // Hyphens are dropped so "dashboard/referral-program/x" becomes "referralprogram/x", cut
        // to "referralprogram" below, which parses to ReferralProgram; a bare "dashboard" keeps
        // its text, fails to parse and falls to Default.
        url = url.Replace("dashboard/", "").Replace("-", "");

        var slashIdx = url.IndexOf('/');
        if (slashIdx >= 0)
            url = url.Remove(slashIdx, url.Length - slashIdx);

        var name = GetDashboardTabNameFromString(url);

        return name;
    }

    /// <summary>
    /// Unsubscribing keeps AppState and NavigationManager from calling this component after it is
    /// removed.
    /// </summary>
    public void Dispose()
    {
        NavigationManager!.LocationChanged -= OnLocationChange;
        AppState!.OnDataChange -= OnAppStateChange;
    }

    private DashboardTabName GetDashboardTabNameFromString(string name)
    {
        // Parsing ignores case and also accepts numeric text, so "3" yields AssetsAndNftAssets; an
        // empty segment fails and gives Default.
        if (Enum.TryParse(name, true, out DashboardTabName res))
            return res;

        return DashboardTabName.Default;
    }
}
