/*
 * Shows one crimer from a paginated list and lets the current account loot it through a contract
 * call. Each time the parent sets parameters, the shown power and cash are copied from the crimer
 * data, unless the crimer info service exists but has no contract address. A loot click runs the
 * transaction under the cascaded loader and reads the single steal event from the receipt. It then
 * moves the stolen amount from this crimer's cash to the current crimer in app state and asks the
 * parent to re-sort; any failure goes to the cascaded error handler.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Models;
using Client.Pages;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimerInfo.ContractDefinition;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Web3;
using Blazored.Modal.Services;
using Nethereum.Hex.HexTypes;

using EventStealCashEventDTO = Domain.CrimerInfo.ContractDefinition.EventStealCashEventDTO;
using StealCashFunction2 = Domain.CrimerInfo.ContractDefinition.StealCashFunction;

namespace Client.Shared
{
    public partial class CrimerComponent : StateDataChangeableBase
    {
        private string _apiUrl;
        private BigInteger _power;
        private BigInteger _cash;
        private bool _isLootBtnDisabled;
        private bool _isInfoPlayerBtnClicked;

        [CascadingParameter]
        public Error Error { get; set; }

        [CascadingParameter]
        public Loader Loader { get; set; }
        
        /// <summary>
        /// The same handler both opens and closes the player info panel, because it flips the flag
        /// instead of setting it.
        /// </summary>
        private void OnClose(MouseEventArgs e)
        {
            _isInfoPlayerBtnClicked = !_isInfoPlayerBtnClicked;
        }

        [Parameter]
        public EventCallback OnLooted { get; set; }
        
        [Parameter]
        public EventCallback SortOnLoot { get; set; }        

        [Parameter]
        public byte StolenCountLimit { get; set; }
        /// <summary>
        /// The int half of the pair is only logged here, next to the contract address.
        /// </summary>
        [Parameter]
        public (CrimerPaginatedInfo, int) Item { get; set; }
        [Parameter]
        public string ImageUrl { get; set; }

        [Parameter]
        public Web3 Web3 { get; set; }

        /// <summary>
        /// Decimal places passed to ToDecimal when the stolen amount is shown in the success toast.
        /// </summary>
        const byte CcashPrecision = 2;

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }
        
        [Inject]
        private IConfiguration Configuration { get; set; }
        
        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            _apiUrl = Configuration["apiUrl"];
            
            Logger.LogInformation($"Contract {Item.Item2}: {Item.Item1.CrimerContractAddress}");
            
            // A present service with an empty contract address makes this return early, leaving
            // _power and _cash at their earlier values; a null service does not stop the copy
            // below.
            if (ServiceManager.CrimerInfoService != null 
                && string.IsNullOrEmpty(ServiceManager.CrimerInfoService.ContractHandler.ContractAddress))
            {
                StateHasChanged();
                return;
            }
            
            _power = Item.Item1.TotalPower;
            _cash = Item.Item1.CoinInHand;

            StateHasChanged();
        }

        private async Task OnLootBtnClick()
        {
            await Loader.WaitFor(Loot(), true);
        }
        
        private async Task Loot()
        {
            // The button stays disabled for the whole transaction, and the finally block enables
            // it again even when the call throws.
            _isLootBtnDisabled = true;
            try
            {
                // The gas price is fetched from the node on every click rather than cached.
                var gasPrice = await Web3.Eth.GasPrice.SendRequestAsync();

                var stealCashFunction = new StealCashFunction2 {
                    Crimer = Item.Item1.CrimerContractAddress,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPrice.Value
                };

                if (ServiceManager.CrimerInfoService != null)
                {
                    // Single throws if the receipt holds no steal event or more than one, so the
                    // catch runs and none of the cash or count updates below happen.
                    var stealCash = 
                        (await ServiceManager.CrimerInfoService.StealCashRequestAndWaitForReceiptAsync(stealCashFunction))
                        .DecodeAllEvents<EventStealCashEventDTO>()
                        .Select(e => e.Event)
                        .Single();
                    ToastService.ShowSuccess(
                        $"You successfully looted {stealCash.StolenCash.ToDecimal(CcashPrecision)} CCASH");

                    // Local cash is adjusted without reloading, e.g. 500 in hand with 120 stolen
                    // leaves 380 shown.
                    _cash -= stealCash.StolenCash;
                    
                    if (AppState.CurrentCrimer is not null) 
                        AppState.CurrentCrimer.Cash += stealCash.StolenCash;

                    AppState.InvokeStateUpdate();

                    Logger.LogInformation("Loot: " + stealCash.Crimer);
                    Logger.LogInformation("Was looted: " + stealCash.Other);
                    Logger.LogInformation("Stolen Cash: " + stealCash.StolenCash);
                    Logger.LogInformation("Stolen Rate: " + stealCash.StolenRate);
                }
                
                // The count is raised before SortOnLoot so that the parent's re-sort sees the new
                // value.
                Item.Item1.StolenCount++;
                
                await SortOnLoot.InvokeAsync();

                StateHasChanged();
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
            }
            finally
            {
                _isLootBtnDisabled = false;
            }
        }
    }
}
