/*
 * Landing page for referral links. It decodes the link segment into a referrer address and sends
 * accounts that already have a crimer to the home page. For everyone else it fires the referral
 * request without awaiting it and stores the address in session storage under ReferralUserAccount.
 * When the game is deployed, a round is open and the visitor is not the owner, a toast and a popup
 * name the referrer before the redirect to /join.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Client.Extensions;
using Domain.CrimerInfoStorage.ContractDefinition;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Domain.Models.Entities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.Blocks;
using Nethereum.Web3;
using Nethereum.Web3.Accounts;
using Client.Services.CrimerInteraction;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components.Forms;
using Client.Services.Http;
using Blazored.Modal;
using Blazored.Modal.Services;
using Nethereum.Hex.HexConvertors.Extensions;
using Blazored.SessionStorage;

namespace Client.Pages
{
    [Route("/referral/{ShrinkLink}")]
    [Layout(typeof(Client.Shared.Layouts.MainLayout))]
    public class Referral : StateDataChangeableBase
    {
        /// <summary>
        /// Decoded referrer address; it stays at its initial value if decoding throws.
        /// </summary>
        private string Account { get; set; } = string.Empty;
        private string _accountName = "Unnamed";
        private int _time = 15;
        private bool _isPageLoaded = false;
        [Parameter] public string ShrinkLink { get; set; }

        [Inject] private IModalService ModalService {get; set;}
        [Inject] private ISessionStorageService SessionStorage {get; set;}
        [Inject] private Services.NethereumServiceManager.ServiceManager ServiceManager { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private Services.Http.IHttpService Http {get; set;}
        [CascadingParameter] public Shared.Error Error { get; set; }
        [CascadingParameter]
        public Shared.Components.Loader.Loader Loader { get; set; } = default!;        
        [Inject] private IToastService Toast {get; set;}
        [Inject] private NavigationManager NavManager { get; set; }
        protected override async Task OnInitializedAsync()
        {

            // Failures anywhere in Initialize are only logged at debug level, and finally still
            // marks the page loaded and re-renders it.
            try
            {
                await Loader.WaitFor(Initialize(), true);
            }
            catch (Exception ex)
            {
                Logger.LogDebug("exception on referrals page. Ex msg: " + ex.ToString());
            }
            finally
            {
                _isPageLoaded = true;
                StateHasChanged();
            }
        }

        #region METHODS
        private async Task Initialize()
        {

            var createCrimerService = new CreateCrimerService(
                ServiceManager,
                EthereumHostProvider,
                AppState,
                Http,
                NavManager,
                Logger,
                Configuration);


            try
            {
                // Decoding errors are swallowed here, so the rest of the flow still runs with
                // whatever Account holds.
                Account = createCrimerService.GetReferralAddressFromEncoded(ShrinkLink);
            }
            catch (Exception e)
            {
                Logger.LogInformation("Error: " + e.Message);
            }
            Logger.LogDebug("decoded referral account: " + Account);

            // An account whose crimer already exists is sent home before any referral is recorded
            // or stored.
            if (AppState.CurrentCrimer != null && AppState.CurrentCrimer.Exist )
            {
                NavManager.NavigateTo("/", false, false);
                Toast.ShowWarning("You already in the game");
                return;
            }
            
            // Not awaited: the continuation only logs and runs whether the request succeeded or
            // faulted, so a failure here never stops the redirect.
            createCrimerService.AddNewSecretReferral(Account).ContinueWith(v =>
            {
                Logger.LogDebug("secret referral request done");
            });

            // Stored only for a well-formed address that differs from the visitor's own, so
            // self-referrals are not kept.
            if(Account.IsAddress() && Account != AppState.CurrentAccountAddress){
                await SessionStorage.SetItemAsync("ReferralUserAccount", Account);
            }

            Logger.LogDebug($"IsEverythingDeployed: {AppState.IsEverythingDeployed}");
            Logger.LogDebug($"IsRoundOpened: {AppState.IsRoundOpened}");
            Logger.LogDebug($"IsAddress: {Account.IsAddress()}");
            Logger.LogDebug($"IsOwner: {AppState.IsOwner}");
            if (AppState.IsEverythingDeployed &&
                AppState.IsRoundOpened &&
                Account.IsAddress() && !AppState.IsOwner)
            {
                var userInfo = await Http.GetAsync<UserInfo>("userinfo/" + Account);
                // Falls back to Unnamed when the lookup returns null or has no name.
                _accountName = userInfo?.Name ?? "Unnamed";
                
                Toast.ShowInfo("You just clicked the secret link from " + _accountName + 
                " he or she received some free attack power and crimecash. Go to homepage, or wait 15 seconds to get redirected to homepage.");
                
                ModalParameters modalParams = new();
                modalParams.Add(nameof(Client.Shared.Modals.ReferrralPopUp.AccountName), _accountName);
                // The popup gets a close time of 5, separate from the 15 seconds mentioned in the
                // toast text.
                modalParams.Add(nameof(Client.Shared.Modals.ReferrralPopUp.PopUpCloseTime), 5);

                ModalService.Show<Client.Shared.Modals.ReferrralPopUp>("Please, Join the Game", modalParams, new ModalOptions(){HideCloseButton = false});            
            }

            // Reached on every path except the early return for an existing crimer, immediately
            // after the popup is shown.
            NavManager.NavigateTo("/join", false, false);
            StateHasChanged();
        }

        #endregion METHODS

    }
}
