/*
 * Shows the join page: a header of three navigation links, a logo and a button that connects an
 * Ethereum account and moves the wallet to the game's network. The button runs OnJoinGameBtnClick
 * under the shared loader. If no account is selected, EnableMetamask first reads the game's
 * network id from the cache into AppState, requests the account and records the wallet's network.
 * Then, if AppState reports the wrong network, a chain switch is requested with values from
 * configuration. A successful switch, or an already correct network, ends in a full reload of the
 * root page; a failed switch is only logged and the page stays.
 */
using Client.Services;
using Client.Shared;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Client.Pages
{
    [Layout(typeof(MainLayout))]
    [Route("/join")]
    public class JoinGame : StateDataChangeableBase
    {
        /// <summary>
        /// Scope attribute for isolated CSS; every element and markup fragment here carries it so
        /// scoped styles apply.
        /// </summary>
        private const string CssScope = "b-5a0p6k9eoy";

        [CascadingParameter] public Error Error { get; set; }
        [CascadingParameter] public Loader Loader { get; set; }
        [Inject] private Services.ICacheService Cache { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private ILogger Logger { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "wrapper container-fluid");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "header-wrapper container");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "flex-row");
            builder.AddAttribute(8, CssScope);

            // NavLink renders an anchor and adds its active class when the current URL matches
            // href; "home" is relative, so it resolves against the app's base URI.
            builder.OpenComponent<NavLink>(9);
            builder.AddAttribute(10, "class", "navbar-brand");
            builder.AddAttribute(11, "href", "home");
            // Sequence numbers inside a RenderFragment belong to that fragment's own frame
            // sequence, separate from the outer builder.
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(13, "<button class=\"btn nav-btn d-none d-xl-block\" b-5a0p6k9eoy>\n                   Home\n               </button>")));
            builder.CloseComponent();

            builder.AddMarkupContent(14, "\n           ");

            builder.OpenComponent<NavLink>(15);
            builder.AddAttribute(16, "class", "navbar-brand");
            builder.AddAttribute(17, "href", "faq");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(19, "<button class=\"btn nav-btn d-none d-xl-block\" b-5a0p6k9eoy>\n                   FAQ\n               </button>")));
            builder.CloseComponent();

            builder.AddMarkupContent(20, "\n           ");

            builder.OpenComponent<NavLink>(21);
            builder.AddAttribute(22, "class", "navbar-brand");
            builder.AddAttribute(23, "href", "leaderboard");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(25, "<button class=\"btn nav-btn d-none d-xl-block\" style=\"width: 100%\" b-5a0p6k9eoy>\n                   Leaderboard\n               </button>")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(26, "\n    ");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "fg-mm text-center");
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, "<div class=\"bg-logo\" b-5a0p6k9eoy><img src=\"/icons/dortevik_game.svg\" alt b-5a0p6k9eoy></div>\n       ");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "join-game-btn btn");
            // The whole join flow runs inside Loader.WaitFor, so the loader covers it end to end,
            // including the inner WaitFor calls it makes.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Loader.WaitFor(OnJoinGameBtnClick(), true)));
            builder.AddAttribute(34, CssScope);
            builder.AddMarkupContent(35, "<span class=\"join-game-text\" b-5a0p6k9eoy>create a player with Metamask</span>");
            builder.CloseElement();

            builder.AddMarkupContent(36, "\n        ");
            builder.AddMarkupContent(37, "<div class=\"for_lamp\" b-5a0p6k9eoy><img src=\"/img/lamp_join_game.svg\" alt b-5a0p6k9eoy></div>");
            builder.CloseElement();

            builder.CloseElement();
        }

        private async Task EnableMetamask()
        {
            // Convert.ToInt32 turns a null cache value into 0 and throws FormatException on
            // non-numeric text; that exception reaches the outer catch in OnJoinGameBtnClick and
            // goes to Error.ProcessError.
            string currentChainIdFromCache = await Cache.GetCachedAsync("network/current", ServiceConstants.NetworkCurrentCacheExpiration);
            AppState.GameNetworkId = Convert.ToInt32(currentChainIdFromCache);

            Logger.LogDebug("metamask is not connected, request connecting");
            // Asks the provider to enable access and stores the returned account address; the
            // network is read only after this so it reflects the connected wallet.
            AppState.CurrentAccountAddress = await EthereumHostProvider.EnableProviderAsync();

            AppState.MetamaskCurrentNetworkId = await EthereumHostProvider.GetProviderSelectedNetworkAsync();
            Logger.LogDebug($"Current network: {AppState.MetamaskCurrentNetworkId}");

            await WaitForMetamaskEnabled();
        }

        /// <summary>
        /// Fixed half-second pause at the end of EnableMetamask, before OnJoinGameBtnClick goes on
        /// to its network check.
        /// </summary>
        private async Task WaitForMetamaskEnabled()
        {
            await Task.Delay(500);
        }

        private async Task OnJoinGameBtnClick()
        {
            try
            {
                // A null selected account means the wallet is not connected yet, so it is enabled
                // first; otherwise the existing connection and cached AppState values are used as
                // they are.
                if (await EthereumHostProvider.GetProviderSelectedAccountAsync() == null)
                {
                    await Loader.WaitFor(EnableMetamask(), true);
                }
                if (!AppState.RightNetworkUsing)
                {
                    try
                    {
                        // Switches to AppState.GameNetworkId using the network name, currency
                        // name, symbol and RPC URLs read from configuration; a missing key is
                        // passed as null.
                        await Loader.WaitFor(EthereumHostProvider.SwitchChainAsync(AppState.GameNetworkId, Configuration["networkName"], Configuration["currencyName"], Configuration["currencySymbol"], Configuration["RpcUrls"]), true);
                        // Forced reload so the root page starts fresh with the wallet on the new
                        // chain; the return skips the remaining steps.
                        NavigationManager.NavigateTo("/", true);
                        return;
                    }
                    catch (Exception e)
                    {
                        // A failed or refused switch is only logged at debug level: no navigation
                        // happens and the user stays on this page to try again.
                        Logger.LogDebug($"cannot switch chains: {e}");
                    }
                }
                else
                {
                    // Already on the right network, so the user goes straight to the root page
                    // with a full reload.
                    NavigationManager.NavigateTo("/", true);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including provider calls and the cached id conversion, is
                // shown through the cascaded Error component and logged.
                Error.ProcessError(ex);
                Logger.LogError($"JoinGame page error : {ex}");
            }
        }
    }
}
