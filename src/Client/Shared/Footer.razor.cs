using System;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;

namespace Client.Shared
{
    public class Footer : StateDataChangeableBase, IDisposable
    {
        /// <summary>
        /// Links in the desktop lists use the plain class; links in the mobile dropdowns also carry
        /// dropdown-item.
        /// </summary>
        private const string ListLinkClass = "nav-link";
        private const string MenuLinkClass = "nav-link dropdown-item";

        /// <summary>
        /// Every link built from these external targets is passed newTab as true, so each one
        /// renders with target _blank.
        /// </summary>
        private const string BridgeUrl = "https://bridge.example/";
        private const string WhitepaperEnglishUrl = "https://docs.example/whitepaper-eng";
        private const string WhitepaperSpanishUrl = "https://docs.example/whitepaper-esp";
        private const string TelegramUrl = "https://t.me/ExampleChannel";
        private const string TwitterUrl = "https://twitter.com/ExampleChannel";
        private const string DiscordUrl = "https://discord.com/invite/example";
        private const string YouTubeUrl = "https://www.youtube.com/channel/example";

        /// <summary>
        /// Expanded state of each mobile dropdown. All start collapsed, only the toggle methods and
        /// LocationChanged change them, and the desktop lists ignore them.
        /// </summary>
        private bool _showGameTabs = false;
        private bool _showResourcesTabs = false;
        private bool _showCommunityTabs = false;

        [Inject]
        private IHttpService Http { get; set; }

        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        [Parameter]
        public bool Visible { get; set; }

        /// <summary>
        /// The toggle methods are handed to AddDropdown, whose click callback is bound to this
        /// component, so Blazor re-renders after the flip and the menu opens or closes without an
        /// explicit StateHasChanged.
        /// </summary>
        private void ShowGameTabs()
        {
            _showGameTabs = !_showGameTabs;
        }

        private void ShowResourcesTabs()
        {
            _showResourcesTabs = !_showResourcesTabs;
        }

        private void ShowCommunityTabs()
        {
            _showCommunityTabs = !_showCommunityTabs;
        }

        protected override void OnInitialized()
        {
            // Removed again in Dispose. Without that removal the NavigationManager would keep a
            // reference to this component and call StateHasChanged on it after it is disposed.
            NavigationManager.LocationChanged += LocationChanged;
        }

        private void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            _showGameTabs = false;
            _showResourcesTabs = false;
            _showCommunityTabs = false;

            // Navigation is not one of this component's own UI events, so a re-render must be
            // requested here. Example: open GAME and tap rules; the route changes, _showGameTabs
            // becomes false, and the menu renders with display: none.
            StateHasChanged();
        }

        void IDisposable.Dispose()
        {
            NavigationManager.LocationChanged -= LocationChanged;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per call site, which the renderer's diff depends
            // on. Each helper call uses one number (11–13, 16–18) because everything it emits sits
            // in its own region.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bg-wrapper");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "footer");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "footer__top");
            builder.AddMarkupContent(8, "<div class=\"footer__logo\"><a href=\"home\"><img src=\"icons/crimecash_game.svg\" alt></a></div>");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "footer__navbar");
            AddList(builder, 11, "GAME", BuildGameList);
            AddList(builder, 12, "Resources", BuildResourcesList);
            AddList(builder, 13, "community", BuildCommunityList);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "footer__navbar_mobile");
            AddDropdown(builder, 16, "GAME", _showGameTabs, ShowGameTabs, BuildGameMenu);
            AddDropdown(builder, 17, "Resources", _showResourcesTabs, ShowResourcesTabs, BuildResourcesMenu);
            AddDropdown(builder, 18, "community", _showCommunityTabs, ShowCommunityTabs, BuildCommunityMenu);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(19, "<div class=\"container\"><div class=\"footer__copy\">Copyright ©2021-2022 CrimeCash. All Rights Reserved</div></div>");
        }

        private void BuildGameList(RenderTreeBuilder builder)
        {
            AddListItem(builder, 0, "crimepresale", "Presale CRIME");
            AddListItem(builder, 1, "crimecashpresale", "Presale CCASH");
            AddListItem(builder, 2, "bonus", "Bonus");
            // The desktop list checks only ownership before adding Admin. The mobile menu also
            // requires the deployment, wallet, network and round checks, and applies them to Bonus
            // as well.
            if (AppState.IsOwner)
            {
                // Admin keeps sequence 3 even when it is skipped. The gap lets the diff keep
                // matching the later items when IsOwner changes between renders.
                AddListItem(builder, 3, "admin", "Admin");
            }
            AddListItem(builder, 4, "landing", "How to join");
            AddListItem(builder, 5, "rules", "rules");
        }

        private void BuildResourcesList(RenderTreeBuilder builder)
        {
            AddListItem(builder, 0, "contracts", "Contract’s");
            AddListItem(builder, 1, BridgeUrl, "Bridge", true);
            AddListItem(builder, 2, "crimegoldstats", "CRIME stats");
            AddListItem(builder, 3, WhitepaperEnglishUrl, "Whitepaper ENG", true);
            AddListItem(builder, 4, WhitepaperSpanishUrl, "Whitepaper ESP", true);
            AddListItem(builder, 5, "/faq", "Faq");
        }

        private void BuildCommunityList(RenderTreeBuilder builder)
        {
            AddListItem(builder, 0, TelegramUrl, "Telegram", true);
            AddListItem(builder, 1, TwitterUrl, "Twitter", true);
            AddListItem(builder, 2, DiscordUrl, "Discord", true);
            AddListItem(builder, 3, YouTubeUrl, "YouTube", true);
        }

        private void BuildGameMenu(RenderTreeBuilder builder)
        {
            AddNavLink(builder, 0, MenuLinkClass, "crimepresale", "Presale CRIME");
            AddNavLink(builder, 1, MenuLinkClass, "crimecashpresale", "Presale CCASH");
            // Bonus, and Admin inside it, appear only when all four checks pass:
            // IsEverythingDeployed, either IsBackWalletClient or IsMetamaskAvailable,
            // RightNetworkUsing, and IsRoundOpened. An owner on the wrong network therefore sees
            // neither link in the mobile menu.
            if (AppState.IsEverythingDeployed
                && (AppState.IsBackWalletClient || AppState.IsMetamaskAvailable)
                && AppState.RightNetworkUsing && AppState.IsRoundOpened)
            {
                AddNavLink(builder, 2, MenuLinkClass, "bonus", "Bonus");
                if (AppState.IsOwner)
                {
                    AddNavLink(builder, 3, MenuLinkClass, "admin", "Admin");
                }
            }
            AddNavLink(builder, 4, MenuLinkClass, "landing", "How to join");
            AddNavLink(builder, 5, MenuLinkClass, "rules", "rules");
        }

        private void BuildResourcesMenu(RenderTreeBuilder builder)
        {
            AddNavLink(builder, 0, MenuLinkClass, "contracts", "Contract’s");
            AddNavLink(builder, 1, MenuLinkClass, BridgeUrl, "Bridge", true);
            AddNavLink(builder, 2, MenuLinkClass, "crimegoldstats", "CRIME stats");
            AddNavLink(builder, 3, MenuLinkClass, WhitepaperEnglishUrl, "Whitepaper ENG", true);
            AddNavLink(builder, 4, MenuLinkClass, WhitepaperSpanishUrl, "Whitepaper ESP", true);
            AddNavLink(builder, 5, MenuLinkClass, "faq", "Faq");
        }

        private void BuildCommunityMenu(RenderTreeBuilder builder)
        {
            AddNavLink(builder, 0, MenuLinkClass, TelegramUrl, "Telegram", true);
            AddNavLink(builder, 1, MenuLinkClass, TwitterUrl, "Twitter", true);
            AddNavLink(builder, 2, MenuLinkClass, DiscordUrl, "Discord", true);
            AddNavLink(builder, 3, MenuLinkClass, YouTubeUrl, "YouTube", true);
        }

        /// <summary>
        /// Emits a titled ul around the items fragment. The region lets the fragment's own sequence
        /// numbers restart at zero without clashing with the caller's numbers.
        /// </summary>
        private static void AddList(RenderTreeBuilder builder, int sequence, string title, RenderFragment items)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "footer__list");
            builder.AddContent(2, title);
            builder.AddContent(3, items);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each li holds one NavLink styled with the plain list class, and newTab is passed through
        /// unchanged.
        /// </summary>
        private static void AddListItem(RenderTreeBuilder builder, int sequence, string href, string text, bool newTab = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "footer__list-item");
            AddNavLink(builder, 2, ListLinkClass, href, text, newTab);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddDropdown(RenderTreeBuilder builder, int sequence, string title, bool expanded, Action toggle, RenderFragment items)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "footer__list dropdown");
            // The handler sits on the outer div, so clicks on a menu entry bubble up to it and
            // flip the flag as well as on the header.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "nav-link dropdown-toggle");
            builder.AddAttribute(5, "id", "navbarDropdown");
            builder.AddAttribute(6, "role", "button");
            builder.AddAttribute(7, "data-toggle", "dropdown");
            builder.AddAttribute(8, "aria-haspopup", "true");
            builder.AddAttribute(9, "aria-expanded", "false");
            builder.AddContent(10, title);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            // Example: expanded true gives "dropdown-menu transition-visible " with display: flex;
            // false gives "dropdown-menu transition-visible transition-collapsed" with display:
            // none.
            builder.AddAttribute(12, "class", "dropdown-menu transition-visible " + (expanded ? "" : "transition-collapsed"));
            builder.AddAttribute(13, "aria-labelledby", "navbarDropdown");
            builder.AddAttribute(14, "style", "display: " + (expanded ? "flex" : "none"));
            builder.AddContent(15, items);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void AddNavLink(RenderTreeBuilder builder, int sequence, string cssClass, string href, string text, bool newTab = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<NavLink>(0);
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "href", href);
            // The target attribute is added only for new-tab links, so same-tab links omit it
            // entirely instead of carrying an empty value.
            if (newTab)
            {
                builder.AddAttribute(3, "target", "_blank");
            }
            // NavLink takes its inner content through the ChildContent parameter, so the text is
            // wrapped in a RenderFragment that writes it as that component's child.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
