/*
 * Backs a modal listing the reward pools available to the current user. On initialization it reads
 * the season-reward flag and the pool list from the app state, but only when contracts are
 * deployed, a round is open and the current crimer exists. Otherwise both keep their defaults of
 * false and null. Navigating to a reward page first closes the modal through the parent's callback
 * and then changes the URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Pages;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.UI;

namespace Client.Shared.Modals
{
    public partial class RewardListModal : StateDataChangeableBase
    {
        [Parameter] public EventCallback<MouseEventArgs> OnCloseModal { get; set; }
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }
        [Inject] private Client.Services.NethereumServiceManager.ServiceManager ServiceManager { get; set; }
        [Inject] IConfiguration Configuration { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private ILogger logger { get; set; }
        
        private bool _isSeasonUserReward;

        private List<AvailableUserReward> Pools { get; set; }

        protected override void OnInitialized()
        {
            if (!AppState.IsEverythingDeployed || 
                !AppState.IsRoundOpened || 
                AppState.CurrentCrimer == null || 
                !AppState.CurrentCrimer.Exist) 
                return;
            _isSeasonUserReward = AppState.IsSeasonUserReward;
            // This assigns a reference to the app state's list, so the modal shows whatever that
            // list holds at render time.
            Pools = AppState.UserPoolRewards;
        }

        private async Task NavigateToRewardPage(string uriPath, bool isAllow)
        {
            // When isAllow is false, nothing closes or navigates, and the method only re-renders.
            if (isAllow)
            {
                // The close is awaited before NavigateTo, so the parent handles the close before
                // the page changes.
                await OnCloseModal.InvokeAsync();
                NavManager.NavigateTo(uriPath);
            }

            // This runs in both branches, and after the navigation when the move is allowed.
            StateHasChanged();
        }
    }
}
