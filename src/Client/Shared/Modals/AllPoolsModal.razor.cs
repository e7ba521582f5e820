/*
 * Shows the liquidity pools of one game round as a table, with one row for each existing pool that
 * is not the CrimeCash pool. Each row has a button that withdraws the caller's staked LP tokens
 * and one that opens the token-address modal. Rendering captures each pool's position in Pools,
 * and both handlers pass that position on as the contract pool index. The claim runs through the
 * cascaded Loader: it reads the staked balance, then sends an unstake transaction priced with the
 * gas price from the Web3 instance fetched at initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimeCashGamePools.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;

namespace Client.Shared.Modals
{
    public class AllPoolsModal : Pages.StateDataChangeableBase
    {
        [Inject]
        private IModalService _modalService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        [Parameter]
        public byte RoundNumber { get; set; }

        [Parameter]
        public List<PoolInfoData> Pools { get; set; }

        [CascadingParameter]
        public Loader Loader { get; set; }

        /// <summary>
        /// Fetched once in OnInitializedAsync; ClaimLpToken reads the current gas price through it.
        /// </summary>
        private Nethereum.Web3.Web3 _web3;

        private const string ActionButtonClass = "btn btn-interaction text-barlow-condensed btn-text position-relative";
        private const string FingerPrintIcon = "<img class=\"finger-print\" style=\"right: 1px;\" src=\"/icons/fingerprint.svg\">";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pools-modal-body");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pools-wrapper");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "table-responsive-sm");
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "table table-hover table-pale-dark");
            builder.AddMarkupContent(8,
                "<thead><tr class=\"text-orange\">" +
                "<th scope=\"col\" style=\"width: 10%\">LP address</th>" +
                "<th scope=\"col\" style=\"width: 60%\"></th>" +
                "<th scope=\"col\" style=\"width: 30%\"></th>" +
                "</tr></thead>");
            builder.OpenElement(9, "tbody");

            // The loop index is the position in the whole Pools list, not the row number, so
            // skipped pools leave gaps. If Pools[0] is the CrimeCash pool, the first row's buttons
            // pass 1.
            for (var index = 0; index < Pools.Count; index++)
            {
                // This copy is made per iteration because the for variable is shared by every
                // iteration and the lambdas below run at click time. With three pools and no copy,
                // every button would pass 3.
                var poolIndex = index;
                var pool = Pools[poolIndex];

                // Pools that don't exist, or that are the CrimeCash pool, get no row at all.
                if (pool.Exists && !pool.IsCrimeCash)
                {
                    // Sequence numbers repeat on every iteration, which the diff accepts because
                    // they mark source positions rather than counting elements.
                    builder.OpenElement(10, "tr");
                    builder.AddAttribute(11, "class", "pool");

                    builder.OpenElement(12, "td");
                    builder.AddAttribute(13, "style", "vertical-align: middle;");
                    builder.AddContent(14, pool.LpToken);
                    builder.CloseElement();

                    builder.OpenElement(15, "td");
                    builder.OpenElement(16, "button");
                    builder.AddAttribute(17, "class", ActionButtonClass);
                    builder.AddAttribute(18, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClaimLpTokenBtnClick(poolIndex)));
                    builder.AddMarkupContent(19, "Claim LP Token " + FingerPrintIcon);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(20, "td");
                    builder.OpenElement(21, "button");
                    builder.AddAttribute(22, "class", ActionButtonClass);
                    builder.AddAttribute(23, "style", "width: 165px;");
                    builder.AddAttribute(24, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => AddLpAddressToWallet(poolIndex)));
                    builder.AddMarkupContent(25, "Add Address to wallet " + FingerPrintIcon);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            // Closes tbody, table, the responsive wrapper, pools-wrapper and the modal body, in
            // that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            _web3 = await EthereumHostProvider.GetWeb3Async();
        }

        private async Task OnClaimLpTokenBtnClick(int i)
        {
            try
            {
                // Any exception from the balance query, the transaction or the event decoding ends
                // here and is only logged, not shown to the user.
                await Loader.WaitFor(ClaimLpToken(i), true);
            }
            catch (Exception ex)
            {
                Logger.LogError($"AllPoolsModal exception: {ex}");
            }
        }

        private async Task ClaimLpToken(int i)
        {
            // Reads the balance the current account has staked in this round and pool before
            // anything is sent.
            var userStakedAmount = await ServiceManager.CrimeCashGamePoolsService
                .GetStakerBalanceQueryAsync((ushort)RoundNumber, i, AppState.CurrentAccountAddress);
            
            // A zero balance sends no transaction and only shows a warning.
            if (userStakedAmount == 0)
            {
                ToastService.ShowWarning("You have no LP tokens staked in this Pool");
            }
            else
            {
                BigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
                // Unstakes the whole balance at once and waits for the mined receipt. The toast
                // uses the amount from the first UnstakeLp event decoded from that receipt, and
                // First throws if the receipt holds none.
                UnstakeLpEventDTO @event = (await ServiceManager.CrimeCashGamePoolsService
                    .UnstakeLpRequestAndWaitForReceiptAsync(new UnstakeLpFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        PoolIndex = i,
                        RoundNumber = (ushort)RoundNumber,
                        Amount = userStakedAmount,
                        GasPrice = gasPrice
                    })).DecodeAllEvents<UnstakeLpEventDTO>().First().Event;
                    
                ToastService.ShowSuccess($"Successfully claimed {@event.Amount} of LP");
            }
        }
        
        private async Task AddLpAddressToWallet(int poolIndex)
        {
            var options = new ModalOptions()
            {
                HideHeader = true,
                Class = "generated-lp-token-modal",
                HideCloseButton = false
            };
            var parameters = new ModalParameters();
            // Token names are passed empty; only the LP address is filled in for the
            // GetLpTokenAddress modal.
            parameters.Add("TokenAName", string.Empty);
            parameters.Add("TokenBName", string.Empty);
            parameters.Add("LpTokenAddress", Pools[poolIndex].LpToken);
            
            var modal = _modalService.Show<GetLpTokenAddress>("Add LP Token Address", parameters, options);
            
            // The modal's result is awaited but its value is not used.
            await modal.Result;
        }
    }
}
