/*
 * Renders a dashboard card for one LP staking pool and runs the approve and stake transactions
 * behind it. The card is built by hand with RenderTreeBuilder and shows price, APY, locked amount,
 * supply, the user's LP balance and allowance. It has a button that creates LP tokens and another
 * that opens a modal. OnBlockBtnClicked fills a ModalData instance from the pool info, and the
 * modal then offers approve or stake depending on the current allowance. After a successful
 * transaction the code adjusts the same pool info object in memory rather than re-reading the
 * chain. OnInitializedAsync must run first because it sets the Web3 instance that every gas-price
 * query and contract call uses.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Models;
using Client.Pages;
using Client.Services;
using Client.Services.FarmService;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Domain;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.Enums;
using Domain.Extensions;
using Domain.IERC20;
using Domain.IERC20.ContractDefinition;
using Domain.IUniswapV2Factory;
using Domain.IUniswapV2Pair;
using Domain.UniswapV2Router02;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.Hex.HexTypes;
using Nethereum.Web3;
using Nethereum.UI;
using Newtonsoft.Json;

namespace Client.Shared.Dashboard.Balance
{
    public class TokenLPStakingFarmComponent : StateDataChangeableBase
    {
        /// <summary>
        /// State of the single input modal. It is reset by assigning a new instance rather than
        /// clearing fields, which returns it to closed with no block info and zero input.
        /// </summary>
        private class ModalData
        {
            public bool IsModalOpened { get; set; }
            public string Title { get; set; }
            public string HelperName { get; set; }
            public string HelperValue { get; set; }
            /// <summary>
            /// A field bound two-way to the number input through the binder in RenderModalContent.
            /// While it is zero, both the stake and approve buttons stay disabled.
            /// </summary>
            public decimal InputData;

            /// <summary>
            /// When the modal is opened from the card's button, this is the same object as
            /// PoolLiquidityInfo, so later edits to Approved, Balance and TotalLocked also change
            /// what the card shows.
            /// </summary>
            public FarmStakingBlockInfo CurrentStakingBlockInfo { get; set; }
        }

        /// <summary>
        /// Added as an attribute to every element so scoped CSS selectors match; it must equal the
        /// token written inside the raw markup strings below.
        /// </summary>
        private const string CssScope = "b-uly09c8i04";

        /// <summary>
        /// Transactions are awaited through Loader.WaitFor. Exceptions they throw are handed to
        /// Error.ProcessError.
        /// </summary>
        [CascadingParameter] public Loader Loader { get; set; }

        [CascadingParameter] public Error Error { get; set; }
        
        [Parameter]
        public FarmService FarmService { get; set; }
        
        [Parameter]
        public FarmStakingBlockInfo PoolLiquidityInfo { get; set; }
        
        [Parameter]
        public int LinkPoolIndex { get; set; }
        
        [Inject] private AddLiquidityService AddLiquidityService { get; set; }
        [Inject] private IEthereumHostProvider MetamaskProvider { get; set; }

        [Inject] private ServiceManager ServiceManager { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private IToastService ToastService { get; set; }

        [Inject] private ILogger Logger { get; set; }
        private const int WrappedBnbLpIndex = 1;

        /// <summary>
        /// Assigned in OnInitializedAsync and null before that; every gas-price query and every
        /// contract service in this class is built from it.
        /// </summary>
        private Web3 _web3;

        private ModalData _modalData = new ModalData();
        /// <summary>
        /// These flags disable the stake and approve buttons while a transaction is in flight; each
        /// is cleared in a finally block.
        /// </summary>
        private bool _isStakeBtnDisabled;
        private bool _isApproveBtnDisabled;
        /// <summary>
        /// Holds the last amount computed by SetPercent, before it is copied into the modal input.
        /// </summary>
        private decimal _userStakeChanged;

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match elements across
        /// renders. When PoolLiquidityInfo is null, only a placeholder message is rendered and the
        /// modal is not built.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (PoolLiquidityInfo == null)
            {
                builder.AddMarkupContent(0, "<span class=\"text-white\" b-uly09c8i04>No pools here</span>");
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "col-12 col-xl-6 for_content");
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, "<img src=\"/img/gangsters.svg\" alt class=\"bg_gangsters\" b-uly09c8i04>\n        ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex for_tips");
            builder.AddAttribute(7, CssScope);
            builder.OpenElement(8, "p");
            builder.AddAttribute(9, "class", "text-white-title text-saria-condense col-10 col-sm-12");
            builder.AddAttribute(10, CssScope);
            builder.AddContent(11, PoolLiquidityInfo.TokenName);
            builder.AddContent(12, " LP");
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n            ");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-block d-sm-none col-2 text-white tips");
            builder.AddAttribute(16, CssScope);
            builder.OpenComponent<TipsButtonComponent>(17);
            // The delegate is read inside the lambda at click time, so it picks up the TipToggler
            // that OnInitializedAsync subscribes.
            builder.AddAttribute(18, "TipsTogglerEventHandler", new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
            // CrimeCashGamePool has no arm of its own in CurrentTipsForDashboardBalanceType, so
            // this gets the default single withdrawal tip.
            builder.AddAttribute(19, "TipsArray", CurrentTipsForDashboardBalanceType(DashboardBalanceType.CrimeCashGamePool));
            builder.AddAttribute(20, "OverlayClass", "overlay-wrapper-dashboard");
            builder.AddAttribute(21, "StyleTipsModal", "margin-top: 3em; height: 20%");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            const string rowClass = "d-flex justify-content-between border_bottom";
            const string whiteValueClass = "text-end text-white text-saria-condensed text-staking-crimecash-numbers";
            const string orangeValueClass = "text-end text-orange text-saria-condensed text-staking-crimecash-numbers";

            // Each row uses one outer sequence number; RenderInfoRow opens a region, so the
            // numbers inside a row start over without clashing with the numbers here.
            RenderInfoRow(builder, 22, rowClass, PoolLiquidityInfo.TokenSymbol, whiteValueClass,
                $"{PoolLiquidityInfo.TokenPriceInUsdWithPrecision.NormalizeDecimal():#,##0.##}", " USD");
            RenderInfoRow(builder, 23, rowClass, "APY", whiteValueClass,
                $"{PoolLiquidityInfo.Apy.ToDecimal(2):#,##0.##}", " CCASH");
            RenderInfoRow(builder, 24, rowClass, "total locked", whiteValueClass,
                $"{PoolLiquidityInfo.TotalLocked:#,##0.##}", " ", PoolLiquidityInfo.TokenSymbol);
            RenderInfoRow(builder, 25, rowClass, "total supply", whiteValueClass,
                $"{PoolLiquidityInfo.MarketCap:#,##0.##}", " ", PoolLiquidityInfo.TokenSymbol);
            RenderInfoRow(builder, 26, rowClass, "open day", whiteValueClass,
                $"{PoolLiquidityInfo.OpenDay}");
            RenderInfoRow(builder, 27, rowClass, "staking users", whiteValueClass,
                $"{PoolLiquidityInfo.StakingUsers}");
            RenderInfoRow(builder, 28, rowClass + " margin", "balance", orangeValueClass,
                $"{PoolLiquidityInfo.Balance:#,##0.##}");
            // Unlike the balance row, which formats Balance directly, the allowance is turned into
            // a string and passed through ToBigIntegerParseDecimals with 18 before formatting.
            RenderInfoRow(builder, 29, rowClass, "approved", orangeValueClass,
                $"{PoolLiquidityInfo.Approved.ToString().ToBigIntegerParseDecimals(18):#,##0.##}");

            builder.AddMarkupContent(30, "\n        ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "row for_button");
            builder.AddAttribute(33, CssScope);

            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative button-create-lp btn-orange");
            builder.AddAttribute(36, "type", "button");
            builder.AddAttribute(37, "style", "z-index: 2;");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddLiquidityBtnClick));
            builder.AddAttribute(39, CssScope);
            builder.AddMarkupContent(40, "\n                create lp token\n            ");
            builder.CloseElement();

            builder.AddMarkupContent(41, "\n            ");
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative btn-orange");
            builder.AddAttribute(44, "type", "button");
            builder.AddAttribute(45, "style", "z-index: 2;");
            // The lambda reads PoolLiquidityInfo when the button is clicked. The button stays
            // disabled while the LP balance is zero or less, so there must be LP tokens before the
            // modal can open.
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBlockBtnClicked(PoolLiquidityInfo)));
            builder.AddAttribute(47, "disabled", PoolLiquidityInfo.Balance <= 0);
            builder.AddAttribute(48, CssScope);
            builder.AddMarkupContent(49, "\n                add liquidity\n                <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-uly09c8i04>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(50, "\n    ");
            builder.AddMarkupContent(51, "<div class=\"d-none d-xl-block col-xl-6 text-center align-self-center\" b-uly09c8i04><img alt=\"union\" src=\"/logo/Union.svg\" b-uly09c8i04></div>");

            builder.OpenComponent<InputModal>(52);
            builder.AddAttribute(53, "IsOpened", _modalData.IsModalOpened);
            builder.AddAttribute(54, "ModalTitle", _modalData.Title);
            // The close callback is a plain Action and not an EventCallback, so Blazor does not
            // re-render this component on its own; StateHasChanged is called explicitly after the
            // modal state is reset.
            builder.AddAttribute(55, "OnModalClose", new Action(() => { _modalData = new ModalData(); StateHasChanged(); }));
            // RenderModalContent runs again on each render of the modal, so it always reads the
            // current _modalData.
            builder.AddAttribute(56, "ChildContent", (RenderFragment)RenderModalContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one label/value row inside its own region. Every string in valueParts becomes a
        /// separate text node at the same sequence number inside the loop. For example, the total
        /// locked row passes three parts: the formatted amount, a space and the token symbol.
        /// </summary>
        private void RenderInfoRow(RenderTreeBuilder builder, int sequence, string rowClass, string label, string valueClass, params string[] valueParts)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, "\n        ");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", rowClass);
            builder.AddAttribute(3, CssScope);
            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "class", "text-white text-barlow-condensed text-staking-crimecash");
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, label);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n            ");
            builder.OpenElement(9, "p");
            builder.AddAttribute(10, "class", valueClass);
            builder.AddAttribute(11, CssScope);
            foreach (var part in valueParts)
                builder.AddContent(12, part);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the modal body: 50% and 25% shortcuts, a MAX shortcut, a helper label and value,
        /// the numeric input, and then exactly one of three endings: a fallback message, a stake
        /// button or an approve button.
        /// </summary>
        private void RenderModalContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-row m-10 transaction-wrapper");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "amount-wrapper");
            builder.AddAttribute(5, "style", "z-index: 2");
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "flex-row h-50");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "hover-text-orange p-10 half-button-elem");
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercent(0.5m)));
            builder.AddAttribute(14, CssScope);
            builder.AddMarkupContent(15, "\n                            50%\n                        ");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n                        ");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "hover-text-orange p-10 w-50");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercent(0.25m)));
            builder.AddAttribute(21, CssScope);
            builder.AddMarkupContent(22, "\n                            25%\n                        ");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(23, "\n                    ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "hover-text-orange flex-row p-10 max-button-elem h-50");
            builder.AddAttribute(26, "type", "button");
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMaxBtnClicked()));
            builder.AddAttribute(28, CssScope);
            builder.AddMarkupContent(29, "<span b-uly09c8i04>MAX</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(30, "\n                ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "w-100 text-align-center vertical-align-middle");
            builder.AddAttribute(33, CssScope);

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "flex-row h-50 align-items-center");
            builder.AddAttribute(36, CssScope);
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "flex-fill text-white text-saria-condensed text-naming-fileds");
            builder.AddAttribute(39, CssScope);
            builder.AddContent(40, _modalData.HelperName);
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n                        ");
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
            builder.AddAttribute(44, CssScope);
            builder.AddContent(45, _modalData.HelperValue);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(46, "\n                    ");
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "input-group h-50 vertical-align-middle align-items-center");
            builder.AddAttribute(49, CssScope);

            builder.OpenElement(50, "input");
            builder.AddAttribute(51, "type", "number");
            builder.AddAttribute(52, "min", "0");
            builder.AddAttribute(53, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
            builder.AddAttribute(54, "placeholder", "");
            builder.AddAttribute(55, "style", "z-index: 1;");
            builder.AddAttribute(56, "value", BindConverter.FormatValue(_modalData.InputData, CultureInfo.InvariantCulture));
            // The binder parses input with the invariant culture, so "." is the decimal separator
            // whatever the browser locale is. SetUpdatesAttributeName marks "value" as changed by
            // the browser, so the renderer keeps it in sync.
            builder.AddAttribute(57, "oninput", EventCallback.Factory.CreateBinder(this, value => _modalData.InputData = value, _modalData.InputData, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(58, CssScope);
            builder.CloseElement();

            // This is shown when no block info is set, for example after the modal state has been
            // reset.
            if (_modalData.CurrentStakingBlockInfo == null)
            {
                builder.AddMarkupContent(59, "<span b-uly09c8i04>Ooops, something went wrong)</span>");
            }
            else if (_modalData.CurrentStakingBlockInfo.Approved != 0)
            {
                // Any nonzero allowance selects the stake button, even when the allowance is
                // smaller than the amount typed in.
                builder.OpenElement(60, "button");
                builder.AddAttribute(61, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
                builder.AddAttribute(62, "type", "button");
                builder.AddAttribute(63, "style", "z-index: 2;");
                builder.AddAttribute(64, "disabled", _isStakeBtnDisabled || _modalData.InputData == 0m);
                builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStakeBtnClicked));
                builder.AddAttribute(66, CssScope);
                builder.AddMarkupContent(67, "\n                                add liquidity\n                                <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-uly09c8i04>");
                builder.CloseElement();
            }
            else
            {
                // A zero allowance selects the approve button; a successful approve makes Approved
                // nonzero, and the next render switches to the stake button.
                builder.OpenElement(68, "button");
                builder.AddAttribute(69, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
                builder.AddAttribute(70, "type", "button");
                builder.AddAttribute(71, "style", "z-index: 2;");
                builder.AddAttribute(72, "disabled", _isApproveBtnDisabled || _modalData.InputData == 0m);
                builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnApproveBtnClicked));
                builder.AddAttribute(74, CssScope);
                builder.AddMarkupContent(75, "\n                                approve\n                                <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-uly09c8i04>");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Gets the Web3 instance from the host provider and subscribes TipToggler before anything
        /// else. If contracts are not deployed or no round is open, it returns before the loader
        /// call.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _web3 = await EthereumHostProvider.GetWeb3Async();
            TipsTogglerEventHandler += TipToggler;

            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened)
                return;
            
            await Loader.WaitFor(Task.CompletedTask);
        }
        
        /// <summary>
        /// The cap is the balance when the allowance is zero or larger than the balance, otherwise
        /// the allowance. For example, Approved 400 and Balance 1000 give 400, so 50% puts 200
        /// (before ToDecimal scaling) in the input. Approved 0 or 5000 with Balance 1000 both cap
        /// at 1000. ToDecimal uses precision 2 for CrimeCash pools and 0 otherwise, the same
        /// precision OnStakeBtnClicked uses to convert back.
        /// </summary>
        private void SetPercent(decimal percent)
        {
            var allowance = _modalData.CurrentStakingBlockInfo.Approved;
            var amount = _modalData.CurrentStakingBlockInfo.Balance;
            var result = allowance == 0 || allowance > amount 
                ? amount 
                : allowance;
            _userStakeChanged = result.ToDecimal(_modalData.CurrentStakingBlockInfo.IsCrimeCash ? 2 : 0);
            _userStakeChanged *= percent;
            _modalData.InputData = _userStakeChanged;
            StateHasChanged();
        }

        /// <summary>
        /// Uses the same cap as SetPercent without scaling. It does not call StateHasChanged
        /// itself; the re-render comes from the EventCallback that invokes it.
        /// </summary>
        private void OnMaxBtnClicked()
        {
            var allowance = _modalData.CurrentStakingBlockInfo.Approved;
            var amount = _modalData.CurrentStakingBlockInfo.Balance;
            var result = allowance == 0 || allowance > amount
                ? amount 
                : allowance;
            Logger.LogDebug($"res: {result.ToDecimal(_modalData.CurrentStakingBlockInfo.IsCrimeCash ? 2 : 0)}");
            _modalData.InputData = result.ToDecimal(_modalData.CurrentStakingBlockInfo.IsCrimeCash ? 2 : 0);
            Logger.LogDebug($"to string passed, value: {_modalData.InputData}");
        }

        /// <summary>
        /// The input is converted back to a BigInteger with the same CrimeCash-dependent precision
        /// as the shortcuts. The code then takes the CrimeCash or the LP staking path. Because the
        /// handler is async, Blazor re-renders at the first await, so the disabled state shows
        /// while the transaction is pending. On failure, the error goes to Error and the modal
        /// keeps its input.
        /// </summary>
        private async Task OnStakeBtnClicked()
        {
            try
            {
                _isStakeBtnDisabled = true;
                var amount = _modalData.InputData.ToBigInteger(_modalData.CurrentStakingBlockInfo.IsCrimeCash ? 2 : 0);
                Logger.LogInformation($"Amount: {amount}");

                if (_modalData.CurrentStakingBlockInfo.IsCrimeCash)
                    await Loader.WaitFor(StakeCrimeCashAmount(_modalData.CurrentStakingBlockInfo, amount));
                else
                    await Loader.WaitFor(StakeLpAmount(_modalData.CurrentStakingBlockInfo, amount));
                
                // The subtractions are guarded so the in-memory BigInteger values never go below
                // zero. These figures are local bookkeeping and are not re-read from the chain
                // here.
                if (_modalData.CurrentStakingBlockInfo.Approved >= amount)
                    _modalData.CurrentStakingBlockInfo.Approved -= amount;

                _modalData.CurrentStakingBlockInfo.TotalLocked += amount;

                if (_modalData.CurrentStakingBlockInfo.Balance >= amount)
                    _modalData.CurrentStakingBlockInfo.Balance -= amount;

                // Replacing the modal state closes the modal. AppState.InvokeStateUpdate then lets
                // other components that listen to app state refresh.
                _modalData = new ModalData();
                StateHasChanged();

                AppState.InvokeStateUpdate();
                ToastService.ShowSuccess("Staked successfully");
            }
            catch (Exception ex)
            {
                Error.ProcessError(ex);
            }
            finally
            {
                _isStakeBtnDisabled = false;
            }
        }

        /// <summary>
        /// Sends StakeCash with the current gas price, waits for the receipt and takes the first
        /// decoded StakeCash event. First throws InvalidOperationException if the receipt holds no
        /// such event. The event's amount, not the requested one, is taken off the local crimer's
        /// Bank, and only when Bank covers it.
        /// </summary>
        private async Task StakeCrimeCashAmount(FarmStakingBlockInfo info, BigInteger amount)
        {
            Logger.LogInformation($"STAKING CRIME CASH: {amount}, {info.PoolIndex}");
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            var crimeCashGamePoolService = ServiceManager.CrimeCashGamePoolsService;
            var @event = (await crimeCashGamePoolService
                    .StakeCashRequestAndWaitForReceiptAsync(new StakeCashFunction
                    {
                        Amount = amount,
                        FromAddress = AppState.CurrentAccountAddress,
                        PoolIndex = info.PoolIndex,
                        GasPrice = gasPrice
                    })).DecodeAllEvents<StakeCashEventDTO>()
                .First().Event;

            if (AppState.CurrentCrimer != null && AppState.CurrentCrimer.Bank >= @event.Amount)
                AppState.CurrentCrimer.Bank -= @event.Amount;
            
            Logger.Log(LogLevel.Debug, "Decoded stake event: ", @event.Amount, @event.Staker, @event.PoolIndex);
        }

        /// <summary>
        /// The LP path only waits for the receipt; it decodes no event and does not touch the
        /// crimer's Bank.
        /// </summary>
        private async Task StakeLpAmount(FarmStakingBlockInfo info, BigInteger amount)
        {
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            var crimeCashGamePoolService = ServiceManager.CrimeCashGamePoolsService;
            await crimeCashGamePoolService.StakeLpRequestAndWaitForReceiptAsync(new StakeLpFunction
            {
                Amount = amount,
                PoolIndex = info.PoolIndex,
                FromAddress = AppState.CurrentAccountAddress,
                GasPrice = gasPrice
            });
        }

        /// <summary>
        /// This path converts the input with the pool's LpTokenDecimals, unlike the stake path. On
        /// success it adds the amount to Approved, which flips the modal to the stake button while
        /// leaving it open.
        /// </summary>
        private async Task OnApproveBtnClicked()
        {
            try
            {
                _isApproveBtnDisabled = true;
                var amount = _modalData.InputData.ToBigInteger(_modalData.CurrentStakingBlockInfo.LpTokenDecimals);
                Logger.LogInformation("Amount: ", amount);

                await Loader.WaitFor(ApproveAmountOf(_modalData.CurrentStakingBlockInfo, amount));

                _modalData.CurrentStakingBlockInfo.Approved += amount;
                ToastService.ShowSuccess("New pool added");
            }
            catch (Exception ex)
            {
                Error.ProcessError(ex);
            }
            finally
            {
                _isApproveBtnDisabled = false;
            }
        }

        /// <summary>
        /// Approves on the LP token contract at LPTokenAddress. The spender is the address that
        /// ServiceManager holds under "CrimeCashGamePools", or an empty string when that lookup
        /// returns null.
        /// </summary>
        private async Task ApproveAmountOf(FarmStakingBlockInfo info, BigInteger amount)
        {
            var erc20 = new IERC20Service(_web3, info.LPTokenAddress);
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            await erc20.ApproveRequestAndWaitForReceiptAsync(new ApproveFunction
            {
                Value = amount,
                FromAddress = AppState.CurrentAccountAddress,
                Spender = ServiceManager["CrimeCashGamePools"] ?? string.Empty,
                GasPrice = gasPrice
            });
        }

        /// <summary>
        /// Opens the modal for the given pool. The helper label depends on whether any allowance
        /// exists, but the helper value is the balance in both cases. It is formatted with n0 in
        /// the current culture, so a balance of 12345 shows as "12,345" under en-US.
        /// </summary>
        private void OnBlockBtnClicked(FarmStakingBlockInfo info)
        {
            var btnAction = info.Approved != 0 ? "Stake" : "Approve";
            var helpingDescriptionValue = info.Balance;
            var formattedHelperingStringValue = $"{helpingDescriptionValue:n0}";
            _modalData = new ModalData
            {
                Title = info.TokenName ?? "Unknown",
                HelperName = btnAction == "Stake" ? "Maximum staking amount" : "Available allowance",
                HelperValue = formattedHelperingStringValue,
                IsModalOpened = true,
                CurrentStakingBlockInfo = info
            };
            StateHasChanged();
        }

        private BigInteger CalcPercentageFrom(BigInteger from, int percentage) => from / 100 * percentage;

        /// <summary>
        /// Signature used by TipsButtonComponent; the handler returns the new visibility of the
        /// tips.
        /// </summary>
        public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

        public TipsToggled TipsTogglerEventHandler;
        
        /// <summary>
        /// Compares the pool token with the router's WETH address, ignoring case, and asks
        /// AddLiquidityService to pair CCASH with that token. When that reports failure, it reads
        /// the user's balance of the existing CrimeCash/token pair from the factory into
        /// PoolLiquidityInfo.Balance. A positive value there enables the card's add liquidity
        /// button.
        /// </summary>
        private async Task OnAddLiquidityBtnClick()
        {
            //calling router to get "main token address" WBNB
            var router = new UniswapV2Router02Service(_web3, ServiceManager.SwapRouterAddress.Address);
            // The factory address is only known through the router, so both services are built
            // before the liquidity call.
            var factory = new IUniswapV2FactoryService(_web3, await router.FactoryQueryAsync());
            
            var weth = await router.WETHQueryAsync();
            var isWBnb = string.Equals(weth, PoolLiquidityInfo.TokenAddress, StringComparison.OrdinalIgnoreCase);
            // When the addresses match, the router's WETH value is used as returned; otherwise the
            // pool's own token address is used.
            var tokenAddress = isWBnb ? weth : PoolLiquidityInfo.TokenAddress;

            var lpCreatedSuccessfully = await AddLiquidityService.AddLiqudity("CCASH", ServiceManager["CrimeCash"]!, tokenAddress, isWBnb);

            if (!lpCreatedSuccessfully)
            {
                try
                {
                    //maybe pool already exists but it has zero balance
                    var lpAddress =
                        await factory.GetPairQueryAsync(ServiceManager["CrimeCash"] ?? string.Empty, tokenAddress);
                    var lp = new IUniswapV2PairService(_web3, lpAddress);

                    var balance = await lp.BalanceOfQueryAsync(AppState.CurrentAccountAddress);

                    PoolLiquidityInfo.Balance = balance;
                    StateHasChanged();
                }
                catch (Exception e)
                {
                    // A failed pair lookup or balance read is only logged at debug level, and the
                    // balance keeps its old value.
                    Logger.LogDebug($"Get LP balance exception: {e}");
                }
            }
        }

        private bool IsTipsDisplayed { get; set; }

        /// <summary>
        /// Flips the flag and returns its new value as an already-completed task.
        /// </summary>
        private Task<bool> TipToggler(MouseEventArgs eventArg) => Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);

        /// <summary>
        /// Bank, Pocket and CashPool each have their own tips; any other value, including
        /// CrimeCashGamePool, gets the default tip about withdrawing LP tokens.
        /// </summary>
        private string[] CurrentTipsForDashboardBalanceType(DashboardBalanceType type)
        {
            return type switch
            {
                DashboardBalanceType.Bank => new[]
                {
                    "Cash stored in a bank is protected by the bank.",
                    "Other players can not loot your bank.",
                    "You cannot loot other criminals’ bank."
                },
                DashboardBalanceType.Pocket => new[]
                {
                    "You Cash Balance is the same as having money in your pocket. When another player attacks, he can potencially loot 10 - 50% of your current Cash Balance.",
                    "You always can increase your defense level with an armor that can be found at the store.",
                    "You can buy time-limited protection every day."
                },
                DashboardBalanceType.CashPool => new[]
                {
                    "You can claim your rewards only once a day. Your reward will be BURNED, if you forget to claim it.",
                    "You cannot claim your reward the same day you staked your tokens."
                },
                _ => new[]
                {
                    "You can withdraw your LP tokens whenever you want, but CCASH tokens staked in the CCASH pool are NOT eligible for withdraw. They are locked forever."
                }
            };
        }
    }
}
