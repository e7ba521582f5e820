/*
 * Backs a modal that shows the current user's referral link and copies it to the clipboard. On
 * initialization the link is built only when contracts are deployed, a round is open and the
 * current crimer exists. Copying sets a copied flag, and a timer clears that flag about 1.5
 * seconds later and re-renders the component.
 */
using System;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.Clipboard;
using Client.Services.CrimerInteraction;
using Client.Services.Http;
using Domain.CrimerInfoStorage.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Timer = System.Timers.Timer;

namespace Client.Shared.Modals
{
    public partial class ReferralInviteModal : StateDataChangeableBase
    {
        [Parameter] public EventCallback<MouseEventArgs> OnCloseModal { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IClipboardService ClipboardService { get; set; }

        [Inject] private Client.Services.NethereumServiceManager.ServiceManager ServiceManager { get; set; }
        [Inject] private IHttpService Http { get; set; }
        [Inject] private ILogger Logger { get; set; }

        private string _referralLink = string.Empty;
        private bool _isCopied;


        protected override void OnInitialized()
        {
            // If any of these checks fails, _referralLink keeps the empty string it was declared
            // with.
            if (!AppState.IsEverythingDeployed || 
                !AppState.IsRoundOpened || 
                AppState.CurrentCrimer == null || 
                !AppState.CurrentCrimer.Exist) 
                return;
            // A new CreateCrimerService is built from the injected services and the app state on
            // each initialization, and only its referral-link lookup is used here.
            var createCrimerService = new CreateCrimerService(ServiceManager, EthereumHostProvider,AppState, Http, NavigationManager, Logger, Configuration);
            _referralLink = createCrimerService.GetReferralLinkOfUser(AppState.CurrentAccountAddress);
            
        }

        private async Task OnCopyReferralBtnClick(string userReferralLink)
        {
            await ClipboardService.WriteTextAsync(userReferralLink);
            _isCopied = true;
            // The interval is 1500 ms, so the copied flag resets about 1.5 seconds after the copy.
            // Each click creates its own timer.
            var timer = new Timer(1500);
            timer.Elapsed += (obj, args) =>
            {
                _isCopied = false;
                // The timer callback runs outside Blazor's event handling, so the reset would not
                // render without an explicit StateHasChanged.
                StateHasChanged();
                // A System.Timers.Timer repeats by default, so stopping it inside the handler
                // makes it fire only once.
                timer.Stop();
            };
            timer.Start();
        }
    }
}
