/*
 * Renders the header's wallet area directly into a render tree, picking one of four states: a
 * network-switch button, the account link with an optional join button, a connect button, or an
 * install prompt. Initialize runs once under the cascaded Loader. It builds a CreateCrimerService,
 * probes the wallet provider unless the client is a back-wallet client, and loads the account name
 * into the shared AppState. OnAppStateChange reloads that name whenever AppState changes. The join
 * flow creates the crimer, optionally by referral, polls the contract until the crimer exists,
 * then writes CurrentCrimer and the transaction counts back into AppState.
 */
using BlazorPagination;
using Blazored.SessionStorage;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.Clipboard;
using Client.Services.CrimerInteraction;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Numerics;
using System.Threading.Tasks;
using Client.Extensions;
using Nethereum.RPC.Eth.DTOs;

namespace Client.Shared
{
    /// <summary>
    /// AppState and the OnAppStateChange hook overridden below come from StateDataChangeableBase.
    /// </summary>
    public class Metamask : StateDataChangeableBase
    {
        [Inject] private ISessionStorageService SessionStorage { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IClipboardService ClipboardService { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }

        [Inject] private IToastService ToastService { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private ServiceManager ServiceManager { get; set; }
        [Inject] private IHttpService HttpService { get; set; }

        [Inject] private NethereumAuthenticator NethereumAuthenticator { get; set; }
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

        /// <summary>
        /// Error and Loader arrive as cascading values from an ancestor, and Initialize and the
        /// click handlers call them without null checks, so this component expects to be rendered
        /// inside both.
        /// </summary>
        [CascadingParameter] public Error Error { get; set; }
        [CascadingParameter] public Loader Loader { get; set; }

        /// <summary>
        /// Both flags stay false for back-wallet clients because Initialize probes the provider
        /// only otherwise; rendering then falls to the account branch or the install prompt.
        /// </summary>
        private bool MetamaskAvailable { get; set; } = false;
        private bool MetamaskConnected { get; set; } = false;

        /// <summary>
        /// Created in Initialize and used by OnJoinGameBtnClick to send the create transaction.
        /// </summary>
        private CreateCrimerService _createCrimerService;
        /// <summary>
        /// Set true as soon as join is clicked and left true once the crimer exists, which hides
        /// the join button; a failed receipt or an exception resets it so the user can try again.
        /// </summary>
        private bool _isCrimerClickJoinBtn = false;

        private bool _isBlinkCupActive = false;

        private bool _isDisplayRewardList = false;

        /// <summary>
        /// The branches are tested in order and the first match wins: with a provider present, the
        /// wrong network and an address set, only Change network shows. Each call site keeps a
        /// fixed sequence number, as render-tree diffing requires.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-white mw-100 header-user");

            if (MetamaskAvailable && !AppState.RightNetworkUsing)
            {
                builder.OpenElement(2, "button");
                builder.AddAttribute(3, "class", "btn btn-danger text-white");
                builder.AddAttribute(4, "data-bs-toggle", "modal");
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChangeNetworkBtnClicked));
                builder.AddContent(6, "Change network");
                builder.CloseElement();
            }
            else if ((AppState.IsBackWalletClient || MetamaskAvailable)
                     && !string.IsNullOrEmpty(AppState.CurrentAccountAddress)
                     && AppState.RightNetworkUsing)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "d-flex align-items-center");

                builder.OpenElement(9, "a");
                builder.AddAttribute(10, "class", "profile-link nav-item cursor-pointer nav-referral");
                builder.AddAttribute(11, "href", "/dashboard/profile");

                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", "user__name");
                builder.AddContent(14, AppState.CurrentAccountName);
                builder.CloseElement();

                builder.OpenElement(15, "img");
                builder.AddAttribute(16, "class", "user-img " + (_isBlinkCupActive ? "blink_me" : string.Empty));
                builder.AddAttribute(17, "src", "/img/user.svg");
                builder.AddAttribute(18, "alt");
                builder.AddAttribute(19, "height", "22");
                builder.AddAttribute(20, "width", "22");
                builder.CloseElement();

                builder.CloseElement();

                // The join button needs every condition at once: everything deployed, no existing
                // crimer, not the owner, right network, round open, and join not already clicked.
                if (AppState.IsEverythingDeployed
                    && (AppState.CurrentCrimer == null || !AppState.CurrentCrimer.Exist)
                    && !AppState.IsOwner
                    && AppState.RightNetworkUsing
                    && AppState.IsRoundOpened
                    && !_isCrimerClickJoinBtn)
                {
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "style", "margin: 0 1rem;");

                    builder.OpenElement(23, "button");
                    builder.AddAttribute(24, "type", "button");
                    builder.AddAttribute(25, "class", "btn btn-warning text-white join-the-game");
                    // The enclosing condition already requires _isCrimerClickJoinBtn to be false,
                    // so this renders as not disabled; after a click the button disappears on the
                    // next render rather than greying out.
                    builder.AddAttribute(26, "disabled", _isCrimerClickJoinBtn);
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnJoinGameBtnClick));
                    builder.AddContent(28, "Join the game");
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else if (MetamaskAvailable && string.IsNullOrEmpty(AppState.CurrentAccountAddress) && AppState.RightNetworkUsing)
            {
                builder.OpenElement(29, "button");
                builder.AddAttribute(30, "type", "button");
                builder.AddAttribute(31, "class", "btn btn-orange text-white");
                // The lambda awaits EnableEthereumAsync through Loader.WaitFor with true as the
                // second argument.
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await Loader.WaitFor(EnableEthereumAsync(), true);
                }));
                builder.AddContent(33, "Connect Metamask");
                builder.CloseElement();
            }
            else if (!MetamaskAvailable)
            {
                // Raw markup whose data-bs-target opens the Bootstrap modal with id
                // modalinstallmetamask.
                builder.AddMarkupContent(34,
                    "<button class=\"btn btn-danger text-white\" data-bs-toggle=\"modal\" data-bs-target=\"#modalinstallmetamask\">\n            Please Install Metamask\n        </button>");
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Wrapping Initialize in Loader.WaitFor keeps the loader up during the provider probes
            // and the name lookup.
            await Loader.WaitFor(Initialize());
        }

        private async Task Initialize()
        {
            Logger.LogDebug("DEBUG");

            // Built from the injected services and the same AppState instance, so state the
            // service changes is the state this component renders.
            _createCrimerService = new CreateCrimerService(
                ServiceManager,
                MetamaskHostProvider,
                AppState,
                HttpService,
                NavigationManager,
                Logger,
                Configuration
            );
            
            if (!AppState.IsBackWalletClient)
            {
                MetamaskAvailable = await MetamaskHostProvider.CheckProviderAvailabilityAsync();
                MetamaskConnected = await MetamaskHostProvider.CheckProviderConnectedAsync();
            }

            Logger.LogDebug($"is right network using: {AppState.RightNetworkUsing}");
            Logger.LogDebug($"Current crimer: {AppState?.CurrentCrimer?.Attack}");

            // Only when the provider reports connected and AppState already holds an address on
            // the right network is that address replaced by EthereumHostProvider.SelectedAccount,
            // the name loaded and a success toast shown.
            if (MetamaskConnected && !string.IsNullOrEmpty(AppState.CurrentAccountAddress) && AppState.RightNetworkUsing)
            {
                AppState.CurrentAccountAddress = EthereumHostProvider.SelectedAccount;
                await LoadCrimer(AppState.CurrentAccountAddress);

                ToastService.ShowSuccess("Metamask account successfully attached");
            }

            // Back-wallet clients never probe the provider, so the name is loaded from whatever
            // address AppState already holds.
            if (AppState.IsBackWalletClient)
            {
                await LoadCrimer(AppState.CurrentAccountAddress);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Only fills AppState.CurrentAccountName; CurrentCrimer is set separately in
        /// GetUserInfoFromContract.
        /// </summary>
        private async Task LoadCrimer(string addr)
        {
            AppState.CurrentAccountName = await GetAccountName(addr);
        }

        /// <summary>
        /// The newAccount argument is not read; the name is reloaded from
        /// AppState.CurrentAccountAddress before re-rendering.
        /// </summary>
        protected override async Task OnAppStateChange(object sender, AppState newAccount)
        {
            await LoadCrimer(AppState.CurrentAccountAddress);
            StateHasChanged();
        }

        /// <summary>
        /// Clears CurrentCrimer, then loops with no upper bound, querying every five seconds until
        /// a crimer with Exist true comes back. The remaining transactions are then computed: with
        /// a daily maximum of 10 and 3 used in CurrentRoundDay, CurrentTransactions becomes 7.
        /// </summary>
        private async Task GetUserInfoFromContract(string account)
        {
            AppState.CurrentCrimer = null;
            while (AppState.CurrentCrimer == null || AppState.CurrentCrimer.Exist == false)
            {   
                AppState.CurrentCrimer = (await ServiceManager.CrimerInfoStorageService.GetCrimerQueryAsync(account)).Crimer;
                // The delay follows each query, so even a crimer found on the first read keeps the
                // loop waiting five seconds before the check.
                await Task.Delay(5_000);
                Logger.LogInformation("Crimer: " + AppState.CurrentCrimer.UserAddress);
            }

            Logger.LogInformation("Crimer: " + AppState.CurrentCrimer.UserAddress);

            AppState.MaxTransactionsPerDay = await ServiceManager.CrimeBankInteractionService.TransactionsPerDayQueryAsync();
            AppState.CurrentTransactions =
                AppState.MaxTransactionsPerDay - await ServiceManager.CrimerInfoStorageService.GetTransactionsQueryAsync(
                    AppState.CurrentRoundDay,
                    account
                );

            // Exist is true once the loop ends, so this keeps the join button hidden from here on.
            _isCrimerClickJoinBtn = AppState.CurrentCrimer.Exist;

            Logger.LogDebug("App state changed, updating info");

            StateHasChanged();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Invokes the JavaScript function Services.addTooltips once, after the first
                // render, when the DOM exists.
                await JsRuntime.InvokeVoidAsync("Services.addTooltips");
            }
        }

        private async Task<string> GetAccountName(string acc = null)
        {
            // Requests userinfo/ plus the address, using the current address when acc is null and
            // ServiceManager.DefaultUserInfo when the response is null; the result is null only if
            // both are null.
            var userInfo = (await HttpService.GetAsync<UserInfo>("userinfo/" + (acc ?? AppState.CurrentAccountAddress))) ?? ServiceManager.DefaultUserInfo;
            return userInfo?.Name;
        }

        private async Task EnableEthereumAsync()
        {
            // Stores the address the provider returns and broadcasts the change. NavigateTo with
            // forceLoad true then reloads the app at the root, so initialization runs again
            // against the new address.
            AppState.CurrentAccountAddress = await Loader.WaitFor(MetamaskHostProvider.EnableProviderAsync());
            AppState.InvokeStateUpdate();
            NavigationManager.NavigateTo("/", true);
        }

        private async Task OnJoinGameBtnClick()
        {
            try
            {
                _isCrimerClickJoinBtn = true;

                // A stored ReferralUserAccount is used only when it is non-empty and passes
                // IsAddress; otherwise the plain create path runs.
                var refUser = await SessionStorage.GetItemAsync<string>("ReferralUserAccount");
                
                TransactionReceipt createCrimerReceipt;
                
                if (!string.IsNullOrEmpty(refUser)
                    && refUser.IsAddress())
                {
                    createCrimerReceipt = await Loader.WaitFor(_createCrimerService.CreateCrimerByReferral(refUser));
                    Logger.LogInformation("Create crimer by referral");
                    // Removed only after CreateCrimerByReferral returns, so a throw leaves the
                    // referral in storage for the next attempt.
                    await SessionStorage.RemoveItemAsync("ReferralUserAccount");
                }
                else
                {
                    Logger.LogInformation("Create crimer");
                    createCrimerReceipt = await Loader.WaitFor(_createCrimerService.CreateCrimer());
                }

                var isSucceeded = createCrimerReceipt.Succeeded();
                Logger.LogInformation($"Succeeded: {isSucceeded}");
                
                // A failed receipt re-enables the button and returns with no toast and no polling.
                if (isSucceeded is false)
                {
                    _isCrimerClickJoinBtn = false;
                    return;
                }

                ToastService.ShowSuccess("Added to the game");
                // Waits under the loader until the contract reports the new crimer, as
                // GetUserInfoFromContract polls.
                await Loader.WaitFor(GetUserInfoFromContract(AppState.CurrentAccountAddress));
            }
            catch (Exception ex)
            {
                // Any exception here, including one from the polling step, re-enables joining and
                // is handed to the cascaded Error component.
                _isCrimerClickJoinBtn = false;
                Error.ProcessError(ex);
                Logger.LogError($"OnJoinGameBtn exception occured. Ex msg: {ex}");

                return;
            }
        }

        private async Task OnChangeNetworkBtnClicked()
        {   
            // Asks the wallet to switch to AppState.GameNetworkId, passing the network name,
            // currency name, currency symbol and RPC URLs read from configuration.
            await EthereumHostProvider.SwitchChainAsync(
                AppState.GameNetworkId,
                Configuration["networkName"],
                Configuration["currencyName"],
                Configuration["currencySymbol"],
                Configuration["RpcUrls"]
            );
        }

        private void OnCloseModal(MouseEventArgs e)
        {
            _isDisplayRewardList = !_isDisplayRewardList;
        }

        private void ActiveCupBlink(bool isActive)
        {
            // Re-renders so the user image gains or loses the blink_me class at once.
            _isBlinkCupActive = isActive;
            StateHasChanged();
        }
    }
}
