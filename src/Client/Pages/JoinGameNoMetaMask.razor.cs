/*
 * Renders a join page that creates a player account without a MetaMask wallet, and sends visitors
 * elsewhere when they don't need it. On init it redirects to the root if a back-wallet account is
 * already in AppState, or to the join page if MetaMask is available. Clicking the button runs,
 * under the Loader, a chain of steps: create a user with random credentials, log in with the same
 * credentials, and save the token and address to local storage. It then updates the shared
 * AppState and does a full reload to the root. Any failure goes to the cascading Error component
 * and the logger.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

using ApiBackWallet.Contracts;
using Blazored.LocalStorage;

using Client.Shared;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;


using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace Client.Pages
{
    [Route("/some-secret-link")]
    [Layout(typeof(MainLayout))]
    public class JoinGameNoMetaMask : StateDataChangeableBase
    {
        /// <summary>
        /// Marker attribute added to every element, and also written by hand into the markup
        /// strings below, so both places must keep the same value.
        /// </summary>
        private const string ScopeAttribute = "b-qqj4mp66o3";

        [CascadingParameter]
        public Error Error { get; set; }

        [CascadingParameter]
        public Loader Loader { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private ILocalStorageService LocalStorage { get; set; }

        [Inject]
        private IHttpClientFactory HttpFactory { set; get; }

        [Inject]
        private ILogger Logger { set; get; }

        /// <summary>
        /// Sequence numbers must stay unique and stable in this method because Blazor's diffing
        /// matches nodes by them, so new nodes need fresh numbers, not renumbered ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "wrapper container-fluid");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "header-wrapper container");
            builder.AddAttribute(5, ScopeAttribute);
            builder.OpenComponent<NavLink>(6);
            builder.AddAttribute(7, "class", "navbar-brand");
            builder.AddAttribute(8, "href", "faq");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(faqBuilder =>
            {
                faqBuilder.AddMarkupContent(10, "<button class=\"btn nav-btn d-none d-xl-block\" b-qqj4mp66o3>\n                FAQ\n            </button>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(11, "\n\n    ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "fg-mm text-center");
            builder.AddAttribute(14, ScopeAttribute);
            builder.AddMarkupContent(15, "<div class=\"bg-logo\" b-qqj4mp66o3><img src=\"/icons/crimecash_game.svg\" alt b-qqj4mp66o3></div>\n        ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "join-game-btn btn");
            // The whole request chain runs inside Loader.WaitFor, so the loader covers every
            // awaited HTTP and storage call.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                async () => await Loader.WaitFor(OnJoinGameWithoutMetamaskBtnClick(), true)));
            builder.AddAttribute(19, ScopeAttribute);
            builder.AddMarkupContent(20, "<span class=\"join-game-text\" b-qqj4mp66o3>create a player without Metamask</span>");
            builder.CloseElement();

            builder.AddMarkupContent(21, "\n        ");
            builder.AddMarkupContent(22, "<div class=\"for_lamp\" b-qqj4mp66o3><img src=\"/img/lamp_join_game.svg\" alt b-qqj4mp66o3></div>");
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // An existing back-wallet session takes precedence over the MetaMask check, and the
            // return stops a second NavigateTo call.
            if (AppState.IsBackWalletClient && !string.IsNullOrEmpty(AppState.CurrentAccountAddress))
            {
                NavigationManager.NavigateTo("/", false, false);
                return;
            }

            if (AppState.IsMetamaskAvailable)
            {
                NavigationManager.NavigateTo("/join", false, false);
            }
        }

        private async Task OnJoinGameWithoutMetamaskBtnClick()
        {
            try
            {
                // The random GUID email and password are used only for the create and login calls
                // below and are not stored; afterwards only the token identifies the player.
                string userEmail = Guid.NewGuid().ToString();
                string userPassword = Guid.NewGuid().ToString();

                var client = HttpFactory.CreateClient("BackWallet");
                var login = new LoginRequest
                {
                    Email = userEmail,
                    Password = userPassword
                };

                var createUserResponse = await client.PostAsJsonAsync($"api/user", login);

                // A non-success status throws HttpRequestException, which skips login and storage
                // and goes to the catch block.
                createUserResponse.EnsureSuccessStatusCode();

                var user = await createUserResponse.Content.ReadFromJsonAsync<UserInfoDto>();

                var loginResponse = await client.PostAsJsonAsync($"api/user/login", login);

                loginResponse.EnsureSuccessStatusCode();

                var loginResult = await loginResponse.Content.ReadFromJsonAsync<LoginResponse>();

                // These local storage keys are the only persisted session data, so any code that
                // restores the session must read the same names.
                await LocalStorage.SetItemAsStringAsync("backWalletToken", loginResult.Token);
                await LocalStorage.SetItemAsStringAsync("backWalletAccount", user.Address);

                // All AppState fields are set before InvokeStateUpdate, so subscribers see the
                // complete new state in a single notification.
                AppState.IsBackWalletClient = true;
                AppState.CurrentAccountAddress = user.Address;
                AppState.MetamaskCurrentNetworkId = AppState.GameNetworkId;
                AppState.InvokeStateUpdate();
                // The second argument true forces a full page load, unlike the client-side
                // navigations in OnInitialized.
                NavigationManager.NavigateTo("/", true);
            }
            catch (Exception ex)
            {
                // The exception is reported and logged, but the page stays where it is and nothing
                // is retried.
                Error.ProcessError(ex);
                Logger.LogError($"JoinGame page error : {ex}");
            }
        }
    }
}
