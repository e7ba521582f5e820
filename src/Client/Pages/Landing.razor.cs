/*
 * Code-behind for the landing page. On initialization it creates a LandingService from the JS
 * runtime and waits on a half-second delay through the cascading loader. Subscribe checks the
 * email and reports the result with toasts.
 */
using System.Text.RegularExpressions;
using Blazored.Toast.Services;
using Client.Shared.Components.Loader;
using Client.Services;
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Client.Pages;

[Route("/Landing")]
[Layout(typeof(AppLayoutWithNavbarInfo))]
public partial class Landing
{
    #region Constants

    /// <summary>
    /// Anchored, so the whole input must match. Used with IgnoreCase, so "a.b@c" passes even though
    /// its domain has no dot.
    /// </summary>
    private const string EmailRegex = "^[A-Z0-9+_.-]+@[A-Z0-9.-]+$";

    #endregion

    #region Injects

    [Inject]
    private IToastService ToastService { get; set; } = default!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;
    [Inject]
    private IJSRuntime Js { get; set; } = default!;

    #endregion

    #region Services and other vars

    private LandingService _landingService;

    #endregion

    #region Cascading

    private string Email { get; set; } = string.Empty;
    [CascadingParameter]
    public Loader Loader { get; set; } = default!;
    [CascadingParameter]
    public Shared.Error Error { get; set; } = default!;

    #endregion

    #region Lifecycle

    protected override async Task OnInitializedAsync()
    {
        _landingService = new LandingService(Js);
        
        // Loader must be supplied by an ancestor cascade before this runs.
        await Loader.WaitFor(Task.Delay(500), true);
    }

    #endregion

    #region Methods

    private void Subscribe()
    {
        // The null check comes first because Regex.IsMatch throws on null input.
        if (!string.IsNullOrEmpty(Email) && Regex.IsMatch(Email, EmailRegex, RegexOptions.IgnoreCase))
        {
            ToastService.ShowInfo($"Subscribed {Email} to our news!");
            // The email is cleared only on success, so an invalid entry is left in place.
            Email = string.Empty;
        }
        else
        {
            ToastService.ShowError($"Enter valid email address!");
        }
       
    }

    #endregion
}
