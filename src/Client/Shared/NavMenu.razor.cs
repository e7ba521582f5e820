/*
 * Renders the site's top navigation bar by hand through a RenderTreeBuilder and keeps it in step
 * with shared AppState. The render shows the logo, the info, reward and referral icons (only once
 * a crimer exists), the collapsible NavBar, the Metamask component placed by screen width, the
 * three modals and the game state bar. On start it loads the round day and the current crimer,
 * then subscribes to navigation changes and the AppState timer. On each timer tick it refreshes
 * the criminal count and the round opened and finished flags and raises a state update when they
 * change. Dispose removes both subscriptions.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using System.Timers;
using Domain.GraphQl;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Client.Pages;
using Client.Shared.Modals;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Client.Shared
{
    /// <summary>
    /// Navigation bar component; it rerenders when the base class reports an AppState change, after
    /// navigation and after each timer fetch.
    /// </summary>
    public class NavMenu : StateDataChangeableBase, IDisposable
    {
        #region Injections

        [Inject] private IJSRuntime Js { get; set; }

        [Inject] private ICacheService Cache { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }

        [Inject] private ServiceManager ServiceManager { get; set; }

        [Inject] private ILogger Logger { get; set; }

        #endregion

        #region Variables

        /// <summary>
        /// Added as a bare attribute to each element and also written by hand inside the raw markup
        /// strings below, so the constant and those strings must keep the same value.
        /// </summary>
        private const string CssScope = "b-dwvujiiut8";

        /// <summary>
        /// When true, InfoModal is rendered; flipped by OnCloseInfoModal.
        /// </summary>
        private bool _isDisplayInfo;

        private bool _isDisplayRewardList;

        private bool _isBlinkCupActive;

        private bool _isDisplayReferralInvite;

        /// <summary>
        /// True while the small-screen menu is expanded: the collapse div gets "show" instead of
        /// "transition-collapsed". It is reset to false on every navigation.
        /// </summary>
        private bool _collapseNavMenu;

        #endregion

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor can diff renders; items inside
        /// conditionals keep their own numbers whether or not they are emitted, so new elements
        /// need new unique numbers rather than renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A crimer counts only when one is loaded and its Exist flag is set; a null or
            // non-existing crimer hides all three icons.
            var hasCrimer = AppState.CurrentCrimer != null && AppState.CurrentCrimer.Exist;

            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "navbar sticky-top navbar-expand-lg navbar-dark bg-darkbrown p-2");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.AddAttribute(5, CssScope);

            builder.OpenComponent<NavLink>(6);
            builder.AddAttribute(7, "class", "navbar-brand me-md-4");
            builder.AddAttribute(8, "href", "/home");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(logo =>
                logo.AddMarkupContent(10,
                    "<img src=\"/icons/crimecash_game.svg\" alt width=\"60\" height=\"40\" b-dwvujiiut8>")));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\n        ");

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavMenu));
            builder.AddAttribute(14, "class", "navbar-toggler menu-btn small_xs");
            builder.AddAttribute(15, "type", "button");
            builder.AddAttribute(16, "data-bs-toggle", "collapse");
            builder.AddAttribute(17, "data-bs-target", "#navbarSupportedContent");
            builder.AddAttribute(18, "aria-controls", "navbarSupportedContent");
            builder.AddAttribute(19, "aria-expanded", "false");
            builder.AddAttribute(20, "aria-label", "Toggle navigation");
            builder.AddAttribute(21, CssScope);
            builder.AddMarkupContent(22, "<span b-dwvujiiut8></span>");
            builder.CloseElement();
            builder.AddMarkupContent(23, "\n        ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "see-small");
            builder.AddAttribute(26, CssScope);
            builder.OpenElement(27, "ul");
            builder.AddAttribute(28, "class", "info-reward-referral-wrapper small_cash");
            builder.AddAttribute(29, CssScope);

            // Each icon's onclick and the matching modal's OnCloseModal use the same toggle
            // handler, so one click opens the modal and the modal's close callback shuts it.
            if (hasCrimer)
            {
                builder.OpenElement(30, "li");
                builder.AddAttribute(31, "class", "nav-item cursor-pointer nav-info");
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseInfoModal));
                builder.AddAttribute(33, CssScope);
                builder.OpenComponent<NavLink>(34);
                builder.AddAttribute(35, "class", "nav-link");
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(info =>
                    info.AddMarkupContent(37,
                        "<img style=\"margin-right:5px\" src=\"/icons/info.svg\" alt=\"Information\" height=\"24\" width=\"24\" b-dwvujiiut8>")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The reward icon is shown only to a crimer who is not the owner, so the owner never
            // sees it.
            if (!AppState.IsOwner && hasCrimer)
            {
                builder.OpenElement(38, "li");
                builder.AddAttribute(39, "class", "nav-item cursor-pointer nav-reward small_rew");
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseRewardModal));
                builder.AddAttribute(41, CssScope);
                builder.OpenComponent<NavLink>(42);
                builder.AddAttribute(43, "class", "nav-link");
                builder.AddAttribute(44, "ChildContent", (RenderFragment)(reward =>
                {
                    reward.OpenElement(45, "img");
                    reward.AddAttribute(46, "style", "margin-right:5px");
                    // The blink_me class is set only while _isBlinkCupActive is true; otherwise
                    // the class attribute is empty.
                    reward.AddAttribute(47, "class", _isBlinkCupActive ? "blink_me" : string.Empty);
                    reward.AddAttribute(48, "src", "/img/reward.svg");
                    reward.AddAttribute(49, "alt");
                    reward.AddAttribute(50, "height", "24");
                    reward.AddAttribute(51, "width", "24");
                    reward.AddAttribute(52, CssScope);
                    reward.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (hasCrimer)
            {
                builder.OpenElement(53, "li");
                builder.AddAttribute(54, "class", "nav-item cursor-pointer nav-referral small_cash");
                builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseReferralInviteModal));
                builder.AddAttribute(56, CssScope);
                builder.OpenComponent<NavLink>(57);
                builder.AddAttribute(58, "class", "nav-link");
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(referral =>
                    referral.AddMarkupContent(60,
                        "<img style=\"margin-right: 5px; margin-left: -15px\" src=\"/icons/Union.svg\" alt=\"Referral\" height=\"24\" width=\"24\" b-dwvujiiut8>")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Closes the ul and then the "see-small" div, in that order.
            builder.CloseElement();
            builder.CloseElement();

            // 992 matches Bootstrap's lg breakpoint used by navbar-expand-lg. Below it, Metamask
            // sits outside the collapse div and stays visible when the menu is closed; at 992 or
            // more it is rendered inside the collapse instead, so exactly one instance appears for
            // any width.
            if (AppState.Dimension.Width < 992d)
            {
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "mr-30px");
                builder.AddAttribute(63, CssScope);
                builder.OpenComponent<Metamask>(64);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(65, "div");
            // With _collapseNavMenu false the class is "navbar-collapse transition-visible
            // transition-collapsed"; with true it ends in "show".
            builder.AddAttribute(66, "class",
                "navbar-collapse transition-visible " + (_collapseNavMenu ? "show" : "transition-collapsed"));
            builder.AddAttribute(67, "id", "navbarSupportedContent");
            builder.AddAttribute(68, CssScope);
            builder.OpenComponent<NavBar>(69);
            builder.AddAttribute(70, "Visible", true);
            builder.CloseComponent();
            if (AppState.Dimension.Width >= 992d)
            {
                builder.OpenComponent<Metamask>(71);
                builder.CloseComponent();
            }
            builder.CloseElement();

            // Closes the container div and then the nav element; the modals and game state bar
            // below render after the nav as siblings.
            builder.CloseElement();
            builder.CloseElement();

            if (_isDisplayInfo)
            {
                builder.OpenComponent<InfoModal>(72);
                builder.AddAttribute(73, "OnCloseModal", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseInfoModal));
                builder.CloseComponent();
            }

            if (_isDisplayRewardList)
            {
                builder.OpenComponent<RewardListModal>(74);
                builder.AddAttribute(75, "OnCloseModal", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseRewardModal));
                builder.CloseComponent();
            }

            if (_isDisplayReferralInvite)
            {
                builder.OpenComponent<ReferralInviteModal>(76);
                builder.AddAttribute(77, "OnCloseModal", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseReferralInviteModal));
                builder.CloseComponent();
            }

            // The game state bar is rendered only while a round is open; it is visible only on the
            // right network and receives the current round day, cast to int, from AppState.
            if (AppState.IsRoundOpened)
            {
                builder.OpenComponent<GameStateBar.GameStateBar>(78);
                builder.AddAttribute(79, "Visible", AppState.RightNetworkUsing);
                builder.AddAttribute(80, "CurrentDay", (int)AppState.CurrentRoundDay);
                builder.AddAttribute(81, "DaysCount", 30);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Flips the reward modal flag. Opening calls the page's appScroll.Disable and closing
        /// calls appScroll.Enable, so every open must be paired with a close to get scrolling back.
        /// The info and referral handlers below follow the same pattern.
        /// </summary>
        private async Task OnCloseRewardModal(MouseEventArgs e)
        {
            _isDisplayRewardList = !_isDisplayRewardList;
            if (_isDisplayRewardList)
                await Js.InvokeVoidAsync("appScroll.Disable");
            else
                await Js.InvokeVoidAsync("appScroll.Enable");
        }

        private async Task OnCloseInfoModal(MouseEventArgs e)
        {
            _isDisplayInfo = !_isDisplayInfo;
            if (_isDisplayInfo)
                await Js.InvokeVoidAsync("appScroll.Disable");
            else
                await Js.InvokeVoidAsync("appScroll.Enable");
        }

        private async Task OnCloseReferralInviteModal(MouseEventArgs e)
        {
            _isDisplayReferralInvite = !_isDisplayReferralInvite;
            if (_isDisplayReferralInvite)
                await Js.InvokeVoidAsync("appScroll.Disable");
            else
                await Js.InvokeVoidAsync("appScroll.Enable");
        }

        /// <summary>
        /// Loads the round day before the crimer. The crimer is fetched only when the storage
        /// service exists, an account address is set and a round is open; otherwise CurrentCrimer
        /// is left as it was.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (ServiceManager.CrimerInfoStorageService is { })
            {
                // If the game service is missing, CurrentRoundDay keeps its previous value.
                if (ServiceManager.CrimeCashGameService is { })
                    AppState.CurrentRoundDay = await ServiceManager.CrimeCashGameService.RoundDayQueryAsync();
                if (!string.IsNullOrEmpty(AppState.CurrentAccountAddress) && AppState.IsRoundOpened)
                {
                    AppState.CurrentCrimer =
                        (await ServiceManager.CrimerInfoStorageService.GetCrimerQueryAsync(
                            AppState.CurrentAccountAddress)).Crimer;
                }
            }

            // Both subscriptions are made after the awaits, so a failing query leaves them
            // unregistered; Dispose removes them.
            NavigationManager.LocationChanged += LocationChanged;

            AppState.Timer.Elapsed += OnAppTimerElapsed;
        }

        /// <summary>
        /// Any AppState change simply triggers a rerender of the bar.
        /// </summary>
        protected override Task OnAppStateChange(object sender, AppState newAccount)
        {
            StateHasChanged();
            return Task.CompletedTask;
        }

        private void ToggleNavMenu()
        {
            _collapseNavMenu = !_collapseNavMenu;
        }

        /// <summary>
        /// Collapses the small-screen menu after every navigation and rerenders so the new class
        /// takes effect.
        /// </summary>
        private void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            _collapseNavMenu = false;
            StateHasChanged();
        }

        /// <summary>
        /// Timer Elapsed needs a void handler, so this wraps the Task-returning tick.
        /// </summary>
        private async void OnAppTimerElapsed(object s, ElapsedEventArgs e) => await OnTimerTick(s, e);

        private async Task OnTimerTick(object sender, ElapsedEventArgs e)
        {
            // Skips the fetch unless contracts are deployed, a round is open and the right network
            // is in use.
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened || !AppState.RightNetworkUsing) return;
            Logger.LogDebug("Fetching data from NavMenu");
            // The ContinueWith callback runs once the fetch ends, whether it succeeded or threw,
            // so the log and rerender happen in both cases.
            await FetchGameStateBarData().ContinueWith(_ =>
            {
                Logger.LogDebug("Fetched data from navMenu");
                StateHasChanged();
            });
        }

        private async Task FetchGameStateBarData()
        {
            // The criminal count for the current round number is cached under the query method's
            // name with its own expiration; the cached object is cast to BigInteger.
            AppState.Criminals = (BigInteger)await Cache.CallAndCachedAsync(
                nameof(SubgraphQueryService.GetAllCrimerInfoStoragesBySeasonNumberCount),
                ServiceConstants.GetAllCrimerInfoStoragesBySeasonNumberCountCacheExpiration,
                () => SubgraphQueryService.GetAllCrimerInfoStoragesBySeasonNumberCount((int)AppState.RoundNumber));
            var isRoundOpened = false;
            var isRoundFinished = false;
            // Without a game service both flags stay false, so an AppState holding true is
            // switched to false below.
            if (ServiceManager.CrimeCashGameService is not null)
            {
                isRoundOpened = await ServiceManager.CrimeCashGameService.IsRoundOpeningQueryAsync();
                isRoundFinished = await ServiceManager.CrimeCashGameService.IsRoundFinishedQueryAsync();
            }

            // The old values are captured first so only real changes raise an update.
            var currentRoundOpenedVariable = AppState.IsRoundOpened;
            var currentRoundFinished = AppState.IsRoundFinished;

            // Each flag raises its own update: if the round goes from open and not finished to
            // closed and finished, InvokeStateUpdate is called twice.
            if (isRoundOpened != currentRoundOpenedVariable)
            {
                AppState.IsRoundOpened = isRoundOpened;
                AppState.InvokeStateUpdate();
            }

            if (isRoundFinished != currentRoundFinished)
            {
                AppState.IsRoundFinished = isRoundFinished;
                AppState.InvokeStateUpdate();
            }
        }

        /// <summary>
        /// Unsubscribes from navigation and the shared timer before base cleanup, so later events
        /// do not reach a disposed component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            NavigationManager.LocationChanged -= LocationChanged;
            AppState.Timer.Elapsed -= OnAppTimerElapsed;
            base.Dispose(disposing);
        }
    }
}
