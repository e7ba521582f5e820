/*
 * Renders the top navigation bar and its icon buttons, and tracks whether the user has rewards to
 * collect. The page links show only when AppState reports a deployed, reachable and open round.
 * The info, reward and referral icons show only for an existing crimer. Each icon toggles a flag
 * that adds its modal to the render tree and turns page scrolling off or on through JS interop.
 * App-state changes fetch season and pool rewards through a fresh FarmService, store them back on
 * AppState and set the cup-blink flag that styles the reward icon.
 */
using System;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.FarmService;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Modals;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Client.Shared
{
    public class NavBar : StateDataChangeableBase
    {
        [Inject] private IJSRuntime Js { get; set; }
        [Inject] private IHttpService Http { get; set; }
        [Inject] private ServiceManager ServiceManager { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private ILogger Logger { get; set; }
        /// <summary>
        /// Each of the three display flags is flipped by the same handler that serves both the icon
        /// click and the modal's close callback, so a click opens the modal and a close event shuts
        /// it.
        /// </summary>
        private bool _isDisplayInfo;
        private bool _isDisplayRewardList;
        /// <summary>
        /// When true, the reward image gets the blink_me class. It is set only through
        /// ActiveCupBlink, which also triggers a re-render.
        /// </summary>
        private bool _isBlinkCupActive;
        private bool _isDisplayReferralInvite;
        [Parameter] public bool Visible { get; set; }
        /// <summary>
        /// This is replaced with a new instance on every app-state change that has an existing
        /// crimer, built for the current RoundNumber.
        /// </summary>
        private FarmService FarmService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "navigation-text navbar-nav me-auto mb-2 mb-lg-0");
            // The list is hidden with visibility rather than removed, so it keeps its layout space
            // when Visible is false.
            builder.AddAttribute(2, "style", "visibility: " + (Visible ? "visible" : "hidden"));
            // The page links need four things at once: everything deployed, a wallet source
            // (back-wallet client or MetaMask), the right network and an open round. If any one
            // fails, an empty list is rendered.
            if (AppState.IsEverythingDeployed && (AppState.IsBackWalletClient || AppState.IsMetamaskAvailable) &&
                AppState.RightNetworkUsing && AppState.IsRoundOpened)
            {
                AddNavItem(builder, 3, "dashboard/balance/Bank", "Dashboard");
                AddNavItem(builder, 4, "dashboard/balance/StakingCrimeCash", "Farm");
                AddNavItem(builder, 5, "players", "Players");
                AddNavItem(builder, 6, "store", "Store");
                AddNavItem(builder, 7, "fortune-wheel", "Fortune Wheel");
                AddNavItem(builder, 8, "leaderboard", "Leaderboard");
                if (AppState.IsOwner)
                    AddNavItem(builder, 9, "admin", "Admin");
            }
            builder.CloseElement();
            // This puts a literal newline between the two lists in the output markup.
            builder.AddMarkupContent(10, "\n");

            builder.OpenElement(11, "ul");
            builder.AddAttribute(12, "class", "info-reward-referral-wrapper no-see");
            var crimerExists = AppState.CurrentCrimer != null && AppState.CurrentCrimer.Exist;
            if (crimerExists)
                AddIconItem(builder, 13, "nav-item cursor-pointer nav-info", OnCloseInfoModal,
                    content => content.AddMarkupContent(0,
                        "<img style=\"margin-right:5px\" src=\"/icons/info.svg\" alt=\"Information\" height=\"24\" width=\"24\">"));
            // Owners never see the reward cup, even when they have a crimer.
            if (!AppState.IsOwner && crimerExists)
                AddIconItem(builder, 14, "nav-item cursor-pointer nav-reward", OnCloseRewardModal, content =>
                {
                    content.OpenElement(0, "img");
                    content.AddAttribute(1, "style", "margin-right:5px");
                    // An empty class string is written when not blinking, so the attribute is
                    // still emitted.
                    content.AddAttribute(2, "class", _isBlinkCupActive ? "blink_me" : string.Empty);
                    content.AddAttribute(3, "src", "/img/reward.svg");
                    content.AddAttribute(4, "alt");
                    content.AddAttribute(5, "height", "24");
                    content.AddAttribute(6, "width", "24");
                    content.CloseElement();
                });
            if (crimerExists)
                AddIconItem(builder, 15, "nav-item cursor-pointer nav-referral", OnCloseReferralInviteModal,
                    content => content.AddMarkupContent(0,
                        "<img style=\"margin-right:5px\" src=\"/icons/Union.svg\" alt=\"Referral\" height=\"24\" width=\"24\">"));
            builder.CloseElement();

            if (_isDisplayInfo)
            {
                builder.OpenComponent<InfoModal>(16);
                builder.AddAttribute(17, "OnCloseModal", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseInfoModal));
                builder.CloseComponent();
            }
            if (_isDisplayRewardList)
            {
                builder.OpenComponent<RewardListModal>(18);
                builder.AddAttribute(19, "OnCloseModal", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseRewardModal));
                builder.CloseComponent();
            }
            if (_isDisplayReferralInvite)
            {
                builder.OpenComponent<ReferralInviteModal>(20);
                builder.AddAttribute(21, "OnCloseModal", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseReferralInviteModal));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Wrapping each item in a region lets the inner sequence numbers start again at 0 while
        /// the caller passes a distinct outer sequence per item (3 to 9), which keeps Blazor's
        /// diffing stable when some items are skipped.
        /// </summary>
        private static void AddNavItem(RenderTreeBuilder builder, int sequence, string href, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item nav__list-item");
            builder.OpenComponent<NavLink>(2);
            builder.AddAttribute(3, "class", "nav-link");
            builder.AddAttribute(4, "href", href);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses the same region pattern as AddNavItem, but the NavLink gets an onclick callback
        /// bound to this component and caller-supplied child content instead of an href.
        /// </summary>
        private void AddIconItem(RenderTreeBuilder builder, int sequence, string itemClass,
            Func<MouseEventArgs, Task> onClick, RenderFragment childContent)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", itemClass);
            builder.OpenComponent<NavLink>(2);
            builder.AddAttribute(3, "class", "nav-link");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(5, "ChildContent", childContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private async Task OnCloseRewardModal(MouseEventArgs e)
        {
            // Opening a modal disables page scrolling and closing it re-enables it. The JS call
            // happens after the flag flips, so it follows the new state.
            _isDisplayRewardList = !_isDisplayRewardList;
            if (_isDisplayRewardList)
                await Js.InvokeVoidAsync("appScroll.Disable");
            else await Js.InvokeVoidAsync("appScroll.Enable");
        }

        private async Task OnCloseInfoModal(MouseEventArgs e)
        {
            _isDisplayInfo = !_isDisplayInfo;
            if (_isDisplayInfo)
                await Js.InvokeVoidAsync("appScroll.Disable");
            else await Js.InvokeVoidAsync("appScroll.Enable");
        }

        private async Task OnCloseReferralInviteModal(MouseEventArgs e)
        {
            _isDisplayReferralInvite = !_isDisplayReferralInvite;
            if (_isDisplayReferralInvite)
                await Js.InvokeVoidAsync("appScroll.Disable");
            else await Js.InvokeVoidAsync("appScroll.Enable");
        }

        protected override async Task OnAppStateChange(object sender, AppState newAccount)
        {
            // Without an existing crimer there is nothing to fetch, so the bar only re-renders to
            // reflect the other AppState flags.
            if (AppState.CurrentCrimer == null || !AppState.CurrentCrimer.Exist)
            {
                StateHasChanged();
                return;
            }

            var index = AppState.RoundNumber;
            FarmService = new FarmService(ServiceManager, AppState.CurrentAccountAddress, Logger, ToastService,
                Configuration, index, Http,EthereumHostProvider);
            // Both results are written back to AppState so that OnInitialized in later instances
            // can compute the blink without fetching again.
            AppState.IsSeasonUserReward = await FarmService.GetSeasonRewardForUser();
            AppState.UserPoolRewards = await FarmService.GetAvailablePoolRewardForUserAsync(AppState.CurrentAccountAddress);
            // TrueForAll(x => !x.HasReward) is true when no pool has a reward, and also for an
            // empty list. For example, season false and pools [false, true] gives false, so
            // UserHasReward returns true and the cup blinks.
            ActiveCupBlink(UserHasReward(AppState.IsSeasonUserReward, AppState.UserPoolRewards.TrueForAll(x => !x.HasReward)));
        }

        protected override void OnInitialized()
        {
            // This path uses only rewards already cached on AppState and makes no service calls.
            // It skips entirely unless the round is deployed and open and a crimer exists.
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened || AppState.CurrentCrimer == null ||
                !AppState.CurrentCrimer.Exist)
                return;
            ActiveCupBlink(UserHasReward(AppState.IsSeasonUserReward, AppState.UserPoolRewards.TrueForAll(x => !x.HasReward)));
        }

        private void ActiveCupBlink(bool isActive)
        {
            _isBlinkCupActive = isActive;
            StateHasChanged();
        }

        private bool UserHasReward(bool seasonUserReward, bool isAvailableDailyPoolReward)
        {
            // The second argument is true when no pool has a reward, so its negation means at
            // least one pool does. The result is true if the season reward flag is set or any pool
            // entry reports HasReward.
            return seasonUserReward || !isAvailableDailyPoolReward;
        }
    }
}
