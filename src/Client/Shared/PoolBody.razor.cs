/*
 * Renders one staking pool's page: a header with pool totals, the player's locked amount, share,
 * boost and claimable reward, claim and withdraw controls, and a per-day statistics table with
 * general and personal tabs split over two pages of days. LoadComponent runs on init and on a
 * PoolId change, and OnAccountChange runs on a wallet switch. Each first reads on-chain pool data
 * into CurrentPoolInfo and then builds StatisticsByDays from subgraph records plus that pool data,
 * so the second step depends on the first. BuildRenderTree draws only from these two fields and a
 * few UI fields. Claim and withdraw send contract transactions and then patch the cached figures
 * locally rather than reloading them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Models.Pool;
using Client.Pages;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Shared.Components.Tooltip;
using Domain.CrimeCashGame;
using Domain.CrimeCashGame.ContractDefinition;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.CrimerInfo;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Extensions;
using Domain.GraphQl;
using Domain.IERC20;
using Domain.IERC20.ContractDefinition;
using Domain.IUniswapV2Pair;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared
{
    /// <summary>
    /// AppState is not declared in this class, so it comes from the StateDataChangeableBase base
    /// class. It supplies the current account address, crimer, round number, current round day and
    /// window dimension that every part of this component reads.
    /// </summary>
    public class PoolBody : StateDataChangeableBase
    {
        [Inject] private IHttpService Http { get; set; }
        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        /// <summary>
        /// Wallet-backed provider. It hands out the Web3 instance stored in _web3 and raises
        /// SelectedAccountChanged, which is subscribed in OnInitializedAsync and unsubscribed in
        /// Dispose.
        /// </summary>
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }
        [Inject] private ServiceManager ServiceManager { get; set; }
        
        /// <summary>
        /// Cascaded error sink. LoadComponent, OnClaimBtnClicked and OnWithdrawBtnClick route
        /// caught exceptions here instead of letting them escape the component.
        /// </summary>
        [CascadingParameter] public Error Error { get; set; }
        /// <summary>
        /// Cascaded overlay. The farm boost query and both transaction handlers are awaited through
        /// Loader.WaitFor.
        /// </summary>
        [CascadingParameter] public Loader Loader { get; set; }

        /// <summary>
        /// Index of the pool inside the pools contract. It is passed as PoolIndex to every pool
        /// query, claim and unstake call.
        /// </summary>
        [Parameter] public int PoolId { get; set; }
        /// <summary>
        /// Last PoolId handled by OnParametersSetAsync. It starts at 0, so a PoolId of 0 is not
        /// reloaded there, while any other value triggers one load when parameters are first set.
        /// </summary>
        private int OldPoolId { get; set; }
        /// <summary>
        /// Assigned at the start of OnInitializedAsync and used for gas price and token contract
        /// queries, so no query may run before that assignment.
        /// </summary>
        private Web3 _web3;
        /// <summary>
        /// While true, BuildRenderTree draws only a spinner. LoadComponent and OnAccountChange set
        /// it around their loads.
        /// </summary>
        private bool IsLoading { get; set; }
        
        private CrimeCashGameService GameService { get; set; }
        private CrimerInfoService CrimerInfoService { get; set; }
        /// <summary>
        /// Pool figures for the selected pool and account. GetGlobalStatistic reads its
        /// DefaultApyRates, TotalStaked, Stakers and LockedByUser, so it must be assigned first.
        /// </summary>
        private PoolBaseInfo CurrentPoolInfo { get; set; }
        /// <summary>
        /// One entry per default APY rate of the pool, where index i holds round day i + 1. Claim
        /// and withdraw patch the entry at CurrentRoundDay - 1 in place.
        /// </summary>
        private List<PoolGlobalStatisticsByDay> StatisticsByDays { get; set; }
        
        /// <summary>
        /// Inclusive index range of the days drawn. The defaults 0 to 14 show days 1 to 15, and the
        /// second page button moves the range to 15 through the last entry.
        /// </summary>
        private int _paginationStartIndex;
        private int _paginationPage;
        private int _paginationLastIndex = 14;
        private decimal _unstakeInputValue;
        /// <summary>
        /// Amount typed into the withdraw box. The setter clamps it between 0 and the user's locked
        /// balance, so a balance worth 80 turns 120 into 80 and -5 into 0. It also mirrors the
        /// value into _unstakeInputValueChanged. CurrentPoolInfo must already be loaded, because
        /// the setter reads LockedByUser.
        /// </summary>
        private decimal UnstakeInputValue
        {
            get => _unstakeInputValue;
            set
            {
                if(value < 0m) value = 0m;
                if (value > CurrentPoolInfo.LockedByUser.ToDecimal())
                    value = CurrentPoolInfo.LockedByUser.ToDecimal();
                
                _unstakeInputValue = value;
                _unstakeInputValueChanged = value;
            }
        }

        /// <summary>
        /// Selected payout mode. Its enum value (1 or 2) is cast to byte for the claim transaction
        /// and stored as the day's PayoutModeByDay after a successful claim.
        /// </summary>
        private PayoutMode CurrentPayoutMethod { get; set; } = PayoutMode.Bank;
        private SelectedStatisticsTab _selectedStatisticsTab = SelectedStatisticsTab.General;
        /// <summary>
        /// User's locked balance as a decimal, set in LoadComponent. It is the base for the 25%,
        /// 50% and MAX withdraw shortcuts.
        /// </summary>
        private decimal _unstakeValue;
        private decimal _unstakeInputValueChanged;

        /// <summary>
        /// Decimal places used when CCASH amounts such as rewards and claimed totals are converted
        /// for display and toasts.
        /// </summary>
        private const int CcashPrecision = 2;

        /// <summary>
        /// Set in GetCurrentPoolBaseInfo when the current crimer exists. It decides whether the
        /// claimable amount is queried at all.
        /// </summary>
        private bool _isCrimer;

        private bool IsWithdrawBtnActive =>
            CurrentPoolInfo.LockedByUser > 0 
            && UnstakeInputValue >= 0 
            && UnstakeInputValue <= CurrentPoolInfo.LockedByUser.ToDecimal(CurrentPoolInfo.TokenDecimals);

        private bool _rerender;
        /// <summary>
        /// Farming boost fetched once in OnInitializedAsync and shown as a percentage in the user
        /// block.
        /// </summary>
        private BigInteger _totalFarmBoost;

        /// <summary>
        /// Builds the markup by hand. Each sequence number is a constant tied to its call site, so
        /// the renderer can match elements between renders. Every OpenElement or OpenComponent must
        /// be closed on the same branch, or the tree would be unbalanced.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Early return while a load is in progress. Only the spinner is emitted, so nothing
            // below can touch half-loaded data.
            if (IsLoading)
            {
                builder.AddMarkupContent(0, "<div class=\"d-flex text-orange\"><span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span></div>");
                return;
            }

            // Draws nothing until both pool info and statistics exist, which also covers a load
            // that failed and left them null.
            if (CurrentPoolInfo == null || StatisticsByDays == null)
                return;

            // CCASH pools and LP pools differ in tips, number formats, whether withdraw is offered
            // and which personal columns appear. This flag selects between them throughout the
            // method.
            var isCrimeCash = CurrentPoolInfo.PoolInfoRaw.IsCrimeCash;
            const string payoutTip = "<ul class=\"text-saria-condensed ul-tips-text text-start\"><li class=\"tips-marker\"><span class=\"text-orange\">Payout:</span> Select your payout mode, direct to your bank balance, OR get your payout directly to your cash balance and receive 200%</li></ul>";
            const string ccashLabel = "<span class=\"label label-color-gray\">CCASH</span>";
            const string tomorrowReward = "Tomorrow, you can get the reward";

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "pool-info-header");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "header-tips");
            // CCASH pools explain that the stake is permanently locked. LP pools say liquidity is
            // not locked and name the paired token symbol. Both variants append the shared payout
            // tip.
            if (isCrimeCash)
            {
                builder.AddMarkupContent(7, "<div class=\"header-tips-text\"><ul class=\"text-saria-condensed ul-tips-text text-start\"><li class=\"tips-marker\"><span class=\"text-orange\">The CCASH in this pool is permanently locked.</span></li> <li class=\"tips-marker mt-2\">Stake your CCASH by adding it to the CCASH only pool to earn daily rewards</li></ul> " + payoutTip + "</div>");
            }
            else
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "header-tips-text");
                builder.OpenElement(11, "ul");
                builder.AddAttribute(12, "class", "text-saria-condensed ul-tips-text text-start");
                builder.AddMarkupContent(14, "<li class=\"tips-marker\"><span class=\"text-orange\">Liquidity added to this pool will not be locked</span></li> ");
                builder.OpenElement(15, "li");
                builder.AddAttribute(16, "class", "mt-2 tips-marker");
                builder.AddMarkupContent(18, "Become a Liquidity Provider by adding CCASH & ");
                builder.AddContent(19, CurrentPoolInfo.TokenSymbol);
                builder.AddContent(20, " pairs to earn daily rewards");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(21, " ");
                builder.AddMarkupContent(22, payoutTip);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(24, "<div style=\"text-align: center;\"><hr style=\"height: 1px;color: white;width: 99%;\"></div>");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "name-value pt-4");
            builder.AddMarkupContent(28, "<span class=\"pool-body__name\">Members</span> ");
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "class", "pool-body__text");
            builder.AddContent(32, CurrentPoolInfo.PoolInfoRaw.Stakers);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "name-value");
            builder.AddMarkupContent(37, "<span class=\"pool-body__name\">Total Locked</span> ");
            builder.OpenElement(38, "span");
            builder.AddAttribute(39, "class", "pool-body__text");
            builder.OpenElement(41, "span");
            builder.AddAttribute(42, "class", "line-up-number-font");
            // CCASH pool totals are converted from the raw integer using TokenDecimals, which is 2
            // for those pools, so 123456 is shown as 1,234.56. LP totals are printed as the raw
            // integer with grouping.
            if (isCrimeCash)
                builder.AddContent(44, Web3.Convert.FromWei(CurrentPoolInfo.TotalLocked, CurrentPoolInfo.TokenDecimals).ToString("#,##0.##"));
            else
                builder.AddContent(45, CurrentPoolInfo.TotalLocked.ToString("#,##0.##"));
            builder.CloseElement();
            builder.AddMarkupContent(46, " ");
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "class", "bold text-orange");
            builder.AddContent(50, CurrentPoolInfo.TokenSymbol);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The personal block, with claim and withdraw controls, appears only for an existing
            // crimer who has something locked in this pool.
            if (AppState.CurrentCrimer != null && AppState.CurrentCrimer.Exist && CurrentPoolInfo.LockedByUser != 0)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "name-value");
                builder.AddMarkupContent(54, "<span class=\"pool-body__name\">You Locked So Far</span> ");
                builder.OpenElement(55, "span");
                builder.AddAttribute(56, "class", "pool-body__text");
                builder.OpenElement(58, "span");
                builder.AddAttribute(59, "class", "line-up-number-font");
                if (isCrimeCash)
                    builder.AddContent(61, Web3.Convert.FromWei(CurrentPoolInfo.LockedByUser, CurrentPoolInfo.TokenDecimals).ToString("#,##0.##"));
                else
                    builder.AddContent(62, CurrentPoolInfo.LockedByUser.ToString("#,##0.##"));
                builder.CloseElement();
                builder.AddMarkupContent(63, " ");
                builder.OpenElement(64, "span");
                builder.AddAttribute(65, "class", "bold text-orange");
                builder.AddContent(67, CurrentPoolInfo.TokenSymbol);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "name-value");
                builder.AddMarkupContent(71, "<span class=\"pool-body__name\">Your pool shared</span> ");
                builder.OpenElement(72, "span");
                builder.AddAttribute(73, "class", "pool-body__text");
                // Share is the user's locked amount over the pool total, times 100. For example,
                // 25 locked out of 200 gives 12.5. Both operands use the same conversion, so the
                // ratio does not depend on decimals.
                if (isCrimeCash)
                {
                    var userShare = Web3.Convert.FromWei(CurrentPoolInfo.LockedByUser, CurrentPoolInfo.TokenDecimals)
                                    / Web3.Convert.FromWei(CurrentPoolInfo.TotalLocked, CurrentPoolInfo.TokenDecimals) * 100m;
                    builder.AddContent(75, userShare.ToString("#,##0.######"));
                }
                else
                {
                    var userShare = CurrentPoolInfo.LockedByUser.ToDecimal(0) / CurrentPoolInfo.TotalLocked.ToDecimal(0) * 100m;
                    builder.AddContent(76, userShare.ToString("#,##0.######"));
                }
                builder.AddMarkupContent(77, "<span class=\"bold text-orange\">%</span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "name-value");
                builder.AddMarkupContent(81, "<span class=\"pool-body__name\">Total Farming Boost</span> ");
                builder.OpenElement(82, "span");
                builder.AddAttribute(83, "class", "pool-body__text");
                builder.AddContent(85, _totalFarmBoost);
                builder.AddMarkupContent(86, "<span class=\"bold text-orange\">%</span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "name-value");
                builder.AddMarkupContent(90, "<span class=\"pool-body__name\">Your Available CCASH Static Reward</span> ");
                builder.OpenElement(91, "span");
                builder.AddAttribute(92, "class", "pool-body__text");
                // Cash payout doubles the shown reward, matching the "Cash x2" label. A claimable
                // amount of 500 raw units is displayed as 1000 units' worth before the CCASH
                // precision conversion.
                var rewardMultiplier = CurrentPayoutMethod == PayoutMode.Cash ? 2 : 1;
                builder.AddContent(94, (CurrentPoolInfo.AwailableReward * rewardMultiplier).ToDecimal(CcashPrecision).ToString("#,##0.##"));
                builder.AddMarkupContent(95, " CCASH ");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "class", "name-value claim-section mt-3 pool-info-bottom");

                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "pool-body__radio-buttons d-flex");

                builder.OpenElement(102, "label");
                builder.AddAttribute(103, "for", "bankPayoutMethod");
                builder.AddAttribute(104, "class", "crime-radio");
                builder.AddAttribute(105, "style", "margin-right: 2em;");
                builder.AddMarkupContent(107, " Bank ");
                builder.OpenElement(108, "input");
                builder.AddAttribute(109, "type", "radio");
                builder.AddAttribute(110, "checked", CurrentPayoutMethod == PayoutMode.Bank);
                builder.AddAttribute(111, "name", "CurrentPayoutMethod");
                builder.AddAttribute(112, "id", "bankPayoutMethod");
                // Clicking a radio only changes CurrentPayoutMethod. That changes the reward
                // multiplier above and the PayoutMode sent by the next claim.
                builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    CurrentPayoutMethod = PayoutMode.Bank;
                }));
                builder.CloseElement();
                builder.AddMarkupContent(115, " <span class=\"checkmark green\"></span>");
                builder.CloseElement();

                builder.OpenElement(117, "label");
                builder.AddAttribute(118, "for", "cashPayoutMethod");
                builder.AddAttribute(119, "class", "crime-radio mx-3");
                builder.AddMarkupContent(121, " Cash x2 ");
                builder.OpenElement(122, "input");
                builder.AddAttribute(123, "type", "radio");
                builder.AddAttribute(124, "checked", CurrentPayoutMethod == PayoutMode.Cash);
                builder.AddAttribute(125, "name", "CurrentPayoutMethod");
                builder.AddAttribute(126, "id", "cashPayoutMethod");
                builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    CurrentPayoutMethod = PayoutMode.Cash;
                }));
                builder.CloseElement();
                builder.AddMarkupContent(129, " <span class=\"checkmark red\"></span>");
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(131, "div");
                builder.AddAttribute(132, "class", "value");
                // With nothing to claim, a disabled button wrapped in a tooltip is shown. Windows
                // narrower than 541 pixels get a different tooltip position so it stays on screen.
                if (CurrentPoolInfo.AwailableReward == 0)
                {
                    builder.OpenComponent<Tooltip>(134);
                    builder.AddAttribute(135, "Text", "No available CCASH to claim right now");
                    builder.AddAttribute(136, "Style", AppState.Dimension.Width < 541d
                        ? "width: 220px; top: 4em; left: 0.5em"
                        : "width: 220px;top: 3em;left: -6.5em;");
                    builder.AddAttribute(137, "ChildContent", (RenderFragment)(content =>
                        content.AddMarkupContent(138, "<button class=\"btn btn-interaction text-barlow-condensed btn-text position-relative\" disabled style=\"margin-top: 1.3em;\"> Claim <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\"></button>")));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenElement(139, "button");
                    builder.AddAttribute(140, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative");
                    builder.AddAttribute(141, "style", "margin-top: 1.3em;");
                    // Claim runs through the Loader overlay. OnClaimBtnClicked handles its own
                    // errors, so the overlay call completes even when the transaction fails.
                    builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                    {
                        await Loader.WaitFor(OnClaimBtnClicked(), true);
                    }));
                    builder.AddMarkupContent(144, " Claim <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\">");
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(145, "div");
                builder.AddAttribute(146, "class", "withdraw-section");
                // Withdraw controls exist only for LP pools, since Unstake throws for CCASH pools.
                if (!isCrimeCash)
                {
                    builder.OpenElement(148, "div");
                    builder.AddAttribute(149, "class", "flex-row m-10 transaction-wrapper");

                    builder.OpenElement(151, "div");
                    builder.AddAttribute(152, "class", "amount-wrapper");
                    builder.AddAttribute(153, "style", "z-index: 2;");

                    builder.OpenElement(155, "div");
                    builder.AddAttribute(156, "class", "flex-row h-50");

                    builder.OpenElement(158, "span");
                    builder.AddAttribute(159, "class", "hover-text-orange p-10 half-button-elem");
                    builder.AddAttribute(160, "type", "button");
                    // The 50% and 25% shortcuts take a fraction of _unstakeValue, and MAX passes
                    // the whole of it. All three go through the clamping UnstakeInputValue setter.
                    builder.AddAttribute(161, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        SetPercentStake(0.5m);
                    }));
                    builder.AddMarkupContent(163, " 50% ");
                    builder.CloseElement();

                    builder.OpenElement(165, "span");
                    builder.AddAttribute(166, "class", "hover-text-orange p-10 w-50");
                    builder.AddAttribute(167, "type", "button");
                    builder.AddAttribute(168, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        SetPercentStake(0.25m);
                    }));
                    builder.AddMarkupContent(170, " 25% ");
                    builder.CloseElement();

                    builder.CloseElement();

                    builder.OpenElement(172, "div");
                    builder.AddAttribute(173, "class", "hover-text-orange flex-row p-10 max-button-elem");
                    builder.AddAttribute(174, "type", "button");
                    builder.AddAttribute(175, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        SetMaxCashStake(_unstakeValue);
                    }));
                    builder.AddMarkupContent(177, "<span>MAX</span>");
                    builder.CloseElement();

                    builder.CloseElement();

                    builder.OpenElement(179, "div");
                    builder.AddAttribute(180, "class", "w-100 text-align-center vertical-align-middle");

                    builder.OpenElement(182, "div");
                    builder.AddAttribute(183, "class", "flex-row h-50 align-items-center");
                    builder.AddMarkupContent(185, "<span class=\"pool-body__text flex-fill text-white text-saria-condensed text-naming-fileds\">Withdraw</span> ");
                    builder.OpenElement(186, "span");
                    builder.AddAttribute(187, "class", "value text-white text-saria-condensed text-naming-fileds amount-move");
                    var lockedAmount = Web3.Convert.FromWei(CurrentPoolInfo.LockedByUser, CurrentPoolInfo.TokenDecimals).ToBigInteger(18);
                    builder.AddContent(189, string.Format("{0:n0}", lockedAmount));
                    builder.AddContent(190, " ");
                    builder.AddContent(191, CurrentPoolInfo.TokenSymbol);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(193, "div");
                    builder.AddAttribute(194, "class", "input-group h-50 vertical-align-middle align-items-center");

                    builder.OpenElement(196, "input");
                    builder.AddAttribute(197, "class", "form-control input-interaction text-center half-button-elem h-100 margin-left-minus-15px");
                    builder.AddAttribute(198, "id", "allowance");
                    builder.AddAttribute(199, "type", "number");
                    builder.AddAttribute(200, "disabled", CurrentPoolInfo.LockedByUser == 0);
                    builder.AddAttribute(201, "placeholder", "Amount to withdraw");
                    builder.AddAttribute(202, "style", "z-index: 1;");
                    // The value is formatted and parsed with the invariant culture, so the box
                    // always uses "." as its decimal separator. The binder fires on every
                    // keystroke through oninput.
                    builder.AddAttribute(203, "value", BindConverter.FormatValue(UnstakeInputValue, CultureInfo.InvariantCulture));
                    builder.AddAttribute(204, "oninput", EventCallback.Factory.CreateBinder<decimal>(this,
                        newValue => UnstakeInputValue = newValue, UnstakeInputValue, CultureInfo.InvariantCulture));
                    // Declares that oninput updates the value attribute. Without it, a rerender
                    // during typing could overwrite what the user is entering.
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();

                    builder.OpenElement(207, "button");
                    builder.AddAttribute(208, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
                    builder.AddAttribute(209, "type", "button");
                    builder.AddAttribute(210, "style", "z-index: 2;");
                    // The button is disabled when nothing is locked, the input is zero, or the
                    // input exceeds the locked amount as compared here.
                    builder.AddAttribute(211, "disabled", CurrentPoolInfo.LockedByUser == 0
                                                          || UnstakeInputValue == 0m
                                                          || UnstakeInputValue > CurrentPoolInfo.LockedByUser.ToDecimal(0));
                    builder.AddAttribute(212, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                    {
                        // Withdraw also runs through the Loader overlay. The handler may return
                        // early with a warning when a reward is still unclaimed.
                        await Loader.WaitFor(OnWithdrawBtnClick(), true);
                    }));
                    builder.AddMarkupContent(214, " withdraw <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\">");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(215, "div");
            builder.AddAttribute(216, "class", "text-white bold pool-title");
            builder.OpenElement(218, "span");
            // Title is the token symbol in upper case. CCASH pools get a " Pool" suffix, while LP
            // pool symbols already end in " LP".
            builder.AddContent(220, CurrentPoolInfo.TokenSymbol.ToUpper());
            if (isCrimeCash)
                builder.AddContent(221, " Pool");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(225, "div");
            builder.AddAttribute(226, "class", "container-fluid d-flex flex-column flex-nowrap");

            builder.OpenElement(228, "div");
            builder.AddAttribute(229, "class", "statistics-switcher align-self-center d-flex mb-4 mt-4");

            builder.OpenElement(231, "div");
            builder.AddAttribute(232, "class", "tab " + (_selectedStatisticsTab == SelectedStatisticsTab.General ? "active" : ""));
            // Tab clicks switch between general and personal columns and request a rerender.
            // Pagination and the selected pool stay as they are.
            builder.AddAttribute(233, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _selectedStatisticsTab = SelectedStatisticsTab.General;
                StateHasChanged();
            }));
            builder.AddMarkupContent(235, "<span class=\"text-white bold tab-title\">General Statistics</span> <div class=\"bottom-strip\"></div>");
            builder.CloseElement();

            builder.OpenElement(237, "div");
            builder.AddAttribute(238, "class", "tab " + (_selectedStatisticsTab == SelectedStatisticsTab.Personal ? "active" : ""));
            builder.AddAttribute(239, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _selectedStatisticsTab = SelectedStatisticsTab.Personal;
                StateHasChanged();
            }));
            builder.AddMarkupContent(241, "<span class=\"text-white bold tab-title\">Your personal statistics</span> <div class=\"bottom-strip\"></div>");
            builder.CloseElement();

            builder.CloseElement();

            // Windows narrower than 640 pixels get stacked cards, one per day, instead of a single
            // table. Both layouts draw the same day range.
            if (AppState.Dimension.Width < 640d)
            {
                builder.OpenElement(242, "div");
                builder.AddAttribute(243, "class", "mobile-table-wrapper");
                // Walks the inclusive pagination range, so _paginationLastIndex must be a valid
                // index into StatisticsByDays. The day index is 0-based and is shown as day + 1.
                for (var day = _paginationStartIndex; day <= _paginationLastIndex; day++)
                {
                    var stat = StatisticsByDays[day];

                    builder.OpenElement(245, "div");
                    builder.AddAttribute(246, "class", "mobile-table");

                    builder.OpenElement(248, "div");
                    builder.AddAttribute(249, "class", "mobile-table-title");
                    builder.AddContent(251, "Day ");
                    builder.AddContent(252, day + 1);
                    builder.CloseElement();

                    builder.OpenElement(254, "div");
                    builder.AddAttribute(255, "class", "mobile-table-content");

                    if (_selectedStatisticsTab == SelectedStatisticsTab.General)
                    {
                        // In card mode the left column holds the row titles, and the right column
                        // below must emit rows in the same order so titles line up with values.
                        builder.AddMarkupContent(257, "<div class=\"mobile-table-col-left\"><div class=\"mobile-table-row\"><span class=\"mobile-table-title\">APY</span></div> <div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Members</span></div> <div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Total reward</span></div> <div class=\"mobile-table-row\"><span class=\"mobile-table-title\">total locked in farm</span></div></div>");
                    }
                    else
                    {
                        builder.OpenElement(258, "div");
                        builder.AddAttribute(259, "class", "mobile-table-col-left");
                        // LP pools show locked and unlocked amounts plus a liquidity share row,
                        // while CCASH pools show a single locked row. The value column mirrors
                        // this split.
                        if (!isCrimeCash)
                        {
                            builder.AddMarkupContent(261, "<div class=\"mobile-table-row row-farm mobile-table-title\"><div class=\"total-farm\"><div class=\"total-locked-unlocked\"><div>Total locked in Farm</div></div> <div class=\"locked-unlocked\"><div class=\"total-farm-locked\">Locked</div> <div class=\"total-farm-unlocked\">Unlocked</div></div></div></div>");
                            builder.AddMarkupContent(262, "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Liquidity Share</span></div>");
                        }
                        else
                        {
                            builder.AddMarkupContent(263, "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Locked</span></div>");
                        }
                        builder.AddMarkupContent(264, "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Claimed Amount</span></div> ");
                        builder.AddMarkupContent(265, "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Payout Mode</span></div>");
                        builder.CloseElement();
                    }

                    if (_selectedStatisticsTab == SelectedStatisticsTab.General)
                    {
                        builder.OpenElement(266, "div");
                        builder.AddAttribute(267, "class", "mobile-table-col-right");

                        builder.OpenElement(269, "div");
                        builder.AddAttribute(270, "class", "mobile-table-row");
                        builder.OpenElement(272, "span");
                        builder.AddAttribute(273, "class", "mobile-table-text");
                        if (isCrimeCash)
                        {
                            builder.AddContent(275, stat.Apy);
                            builder.AddContent(276, "%");
                        }
                        else
                        {
                            builder.AddContent(280, string.Format("{0:n0}", stat.Apy.ToDecimal(2)));
                            builder.AddMarkupContent(281, " ");
                            builder.AddMarkupContent(282, ccashLabel);
                        }
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(284, "div");
                        builder.AddAttribute(285, "class", "mobile-table-row");
                        if (stat.Members != BigInteger.Zero)
                        {
                            builder.OpenElement(287, "span");
                            builder.AddAttribute(288, "class", "mobile-table-text");
                            builder.AddContent(290, stat.Members);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.OpenElement(292, "div");
                        builder.AddAttribute(293, "class", "mobile-table-row");
                        // Rows with no members or nothing locked leave the total reward cell
                        // empty. For CCASH pools the total is TotalLocked / 100 × Apy, so 1,000
                        // locked at 5 gives 50. For LP pools it is Apy × members carried from the
                        // previous day, so 10 × 3 gives 30.
                        if (stat.Members != BigInteger.Zero && stat.TotalLocked != BigInteger.Zero)
                        {
                            var totalReward = isCrimeCash
                                ? stat.TotalLocked.ToDecimal(2) / 100m * stat.Apy.ToDecimal(2)
                                : stat.Apy.ToDecimal(2) * stat.LockedMembersFromPreviousDay.ToDecimal(0);
                            builder.OpenElement(295, "span");
                            builder.AddAttribute(296, "class", "mobile-table-text");
                            builder.AddContent(298, string.Format("{0:n0}", totalReward));
                            builder.AddMarkupContent(299, " ");
                            builder.AddMarkupContent(300, ccashLabel);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.OpenElement(308, "div");
                        builder.AddAttribute(309, "class", "mobile-table-row");
                        // Days after the current round day have no locked total yet, so only days
                        // up to today show one.
                        if (day + 1 <= AppState.CurrentRoundDay)
                        {
                            builder.OpenElement(311, "span");
                            builder.AddAttribute(312, "class", "mobile-table-text");
                            builder.AddContent(314, string.Format("{0:n0}", stat.TotalLocked.ToDecimal(CurrentPoolInfo.TokenDecimals)));
                            builder.AddMarkupContent(315, " ");
                            builder.OpenElement(316, "span");
                            builder.AddAttribute(317, "class", "label label-color-gray");
                            builder.AddContent(319, CurrentPoolInfo.TokenSymbol);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(320, "div");
                        builder.AddAttribute(321, "class", "mobile-table-col-right");

                        builder.OpenElement(323, "div");
                        builder.AddAttribute(324, "class", "mobile-table-row " + (isCrimeCash ? "" : "row-h-80"));
                        // The personal locked cell shows TotalLockedByPreviousDay for days before
                        // today and TotalMoney for today (index CurrentRoundDay - 1). TotalMoney
                        // for today equals the live LockedByUser. Future days stay empty.
                        if (day < AppState.CurrentRoundDay - 1)
                        {
                            builder.OpenElement(326, "span");
                            builder.AddAttribute(327, "class", "mobile-table-text marg-sm");
                            if (isCrimeCash)
                                builder.AddContent(329, string.Format("{0:n0}", stat.TotalLockedByPreviousDay.ToDecimal(CurrentPoolInfo.TokenDecimals)));
                            else
                                builder.AddContent(333, string.Format("{0:n0}", stat.TotalLockedByPreviousDay));
                            builder.CloseElement();
                            builder.AddMarkupContent(334, ccashLabel);
                        }
                        else if (day < AppState.CurrentRoundDay)
                        {
                            builder.OpenElement(335, "span");
                            builder.AddAttribute(336, "class", "mobile-table-text");
                            builder.AddContent(338, string.Format("{0:n0}", stat.TotalMoney.ToDecimal(CurrentPoolInfo.TokenDecimals)));
                            builder.AddMarkupContent(339, " ");
                            builder.AddMarkupContent(340, ccashLabel);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        if (!isCrimeCash)
                        {
                            builder.OpenElement(341, "div");
                            builder.AddAttribute(342, "class", "mobile-table-row row-h-80");
                            // Shows the amount unstaked that day. Past days and today with nothing
                            // unstaked show a dash, and future days stay blank.
                            if (stat.TotalUnStakedByDay != BigInteger.Zero)
                            {
                                builder.OpenElement(344, "span");
                                builder.AddAttribute(345, "class", "mobile-table-text");
                                builder.AddContent(347, string.Format("{0:n0}", stat.TotalUnStakedByDay));
                                builder.AddMarkupContent(348, " ");
                                builder.AddMarkupContent(349, ccashLabel);
                                builder.CloseElement();
                            }
                            else if (day < AppState.CurrentRoundDay)
                            {
                                builder.AddMarkupContent(350, "<span class=\"mobile-table-text\"> - " + ccashLabel + "</span>");
                            }
                            builder.CloseElement();

                            builder.OpenElement(352, "div");
                            builder.AddAttribute(353, "class", "mobile-table-row");
                            builder.OpenElement(355, "span");
                            builder.AddAttribute(356, "class", "mobile-table-text");
                            // Share is the user's running stake over the pool total, both
                            // converted with the same decimals. A zero pool total yields 0 instead
                            // of dividing by zero.
                            var share = stat.TotalLocked > 0
                                ? stat.TotalMoney.ToDecimal(CurrentPoolInfo.TokenDecimals) / stat.TotalLocked.ToDecimal(CurrentPoolInfo.TokenDecimals)
                                : 0m;
                            builder.AddContent(358, LiquidityShareBeautify(share) + "%");
                            builder.CloseElement();
                            builder.CloseElement();
                        }

                        builder.OpenElement(359, "div");
                        builder.AddAttribute(360, "class", "mobile-table-row");
                        // True for every day up to and including today, because today's index is
                        // CurrentRoundDay - 1.
                        var isPastOrToday = day < AppState.CurrentRoundDay;
                        // Only the first matching branch wins. A claimed amount always shows
                        // first. Otherwise, for past days and today: nothing staked shows the
                        // nothing-staked text; an LP pool with zero APY shows "tomorrow"; staking
                        // that day with an unchanged running stake, or with a zero previous stake,
                        // shows "tomorrow". A non-zero stake that did not shrink shows "forgot",
                        // and anything left shows "tomorrow". The day > 1 checks keep every
                        // StatisticsByDays[day - 1] access at index 1 or above.
                        if (stat.ClaimedByUser != BigInteger.Zero)
                        {
                            builder.OpenElement(362, "span");
                            builder.AddAttribute(363, "class", "mobile-table-text");
                            builder.AddContent(365, string.Format("{0:n0}", stat.ClaimedByUser.ToDecimal(CcashPrecision)));
                            builder.AddMarkupContent(366, " ");
                            builder.AddMarkupContent(367, ccashLabel);
                            builder.CloseElement();
                        }
                        else if (isPastOrToday && stat.TotalMoney.IsZero)
                        {
                            builder.AddMarkupContent(368, "<span class=\"mobile-table-text\">You have staked nothing</span>");
                        }
                        else if (isPastOrToday && stat.Apy.IsZero && !isCrimeCash)
                        {
                            builder.AddMarkupContent(369, "<span class=\"mobile-table-text\">" + tomorrowReward + "</span>");
                        }
                        else if (isPastOrToday && stat.TotalStakedByDay > 0 && day > 1 && stat.TotalMoney == StatisticsByDays[day - 1].TotalMoney)
                        {
                            builder.AddMarkupContent(370, "<span class=\"mobile-table-text\">" + tomorrowReward + "</span>");
                        }
                        else if (isPastOrToday && stat.TotalStakedByDay > 0 && day > 1 && stat.TotalMoney >= StatisticsByDays[day - 1].TotalMoney
                                 && StatisticsByDays[day - 1].TotalMoney.IsZero)
                        {
                            builder.AddMarkupContent(371, "<span class=\"mobile-table-text\">" + tomorrowReward + "</span>");
                        }
                        else if (isPastOrToday && !stat.TotalMoney.IsZero && day > 1 && stat.TotalMoney >= StatisticsByDays[day - 1].TotalMoney)
                        {
                            builder.AddMarkupContent(372, "<span class=\"mobile-table-text\">You forgot to get reward</span>");
                        }
                        else if (isPastOrToday)
                        {
                            builder.AddMarkupContent(373, "<span class=\"mobile-table-text\">" + tomorrowReward + "</span>");
                        }
                        builder.CloseElement();

                        builder.OpenElement(375, "div");
                        builder.AddAttribute(376, "class", "mobile-table-row");
                        // A stored mode of 1 or 2 is printed as its enum name, Bank or Cash. Zero
                        // means no claim was recorded, which shows "NaN" for past days and today
                        // and nothing for future days.
                        if (stat.PayoutModeByDay != 0)
                        {
                            builder.OpenElement(378, "span");
                            builder.AddAttribute(379, "class", "label cell-text");
                            builder.AddContent(381, ((PayoutMode)stat.PayoutModeByDay).ToString());
                            builder.CloseElement();
                        }
                        else if (isPastOrToday)
                        {
                            builder.AddMarkupContent(382, "<span class=\"mobile-table-title\">NaN</span>");
                        }
                        builder.CloseElement();

                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                // Desktop header columns must stay in step with the cells emitted per row below.
                // The personal header adds the locked, unlocked and share columns only for LP
                // pools.
                if (_selectedStatisticsTab == SelectedStatisticsTab.General)
                {
                    builder.AddMarkupContent(383, "<div class=\"table-header text-white mb-3 border-gradient\"><div class=\"table-day text-white bold center \">Day</div> <div class=\"table-apy center text-white bold\" style=\"width:16%\">APY</div> <div class=\"table-members center text-white bold\">Members</div> <div class=\"table-total-reward center text-white bold\">Total Reward</div> <div class=\"table-total-locked center text-white bold\">Total locked in farm</div></div>");
                }
                else
                {
                    builder.OpenElement(384, "div");
                    builder.AddAttribute(385, "class", "table-header text-white mb-3 border-gradient");
                    builder.AddMarkupContent(387, "<div class=\"table-day center text-white bold\">Day</div>");
                    if (!isCrimeCash)
                    {
                        builder.AddMarkupContent(388, "<div class=\"table-personal-locked-unlocked-header d-flex flex-column\"><div class=\"h-50 d-flex align-items-center justify-content-center\" style><div style=\"border-right: 0;\" class=\"text-white bold\">Total locked in Farm</div></div> <div class=\"d-flex h-50\"><div class=\"table-personal-locked center text-white bold\" style=\"width: 50%;border-right: 0;\">Locked</div> <div class=\"table-personal-unlocked center text-white bold\" style=\"width: 50%;border-right: 0;\">Unlocked</div></div></div> ");
                        builder.AddMarkupContent(389, "<div class=\"table-personal-share center text-white bold\">Liquidity Share</div>");
                    }
                    else
                    {
                        builder.AddMarkupContent(390, "<div class=\"table-personal-locked center text-white bold\">Locked</div>");
                    }
                    builder.AddMarkupContent(391, "<div class=\"table-personal-claimed center text-white bold\">Claimed reward</div> ");
                    builder.OpenElement(392, "div");
                    builder.AddAttribute(393, "class", "table-personal-payout-mode center text-white bold " + (isCrimeCash ? "w-50" : "") + " ");
                    builder.AddContent(395, "Payout Mode");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(396, "div");
                builder.AddAttribute(397, "class", "d-flex flex-column table-body");
                for (var day = _paginationStartIndex; day <= _paginationLastIndex; day++)
                {
                    var stat = StatisticsByDays[day];
                    // The first and last rows of the page get extra classes. A page with a single
                    // day counts as first only.
                    var isFirst = day == _paginationStartIndex;
                    var isLast = day == _paginationLastIndex;
                    var rowClass = "table-row text-white " + (isFirst ? "first" : isLast ? "last" : "");

                    if (_selectedStatisticsTab == SelectedStatisticsTab.General)
                    {
                        builder.OpenElement(399, "div");
                        builder.AddAttribute(400, "class", rowClass);

                        builder.OpenElement(402, "div");
                        builder.AddAttribute(403, "class", "table-day center");
                        builder.AddContent(405, day + 1);
                        builder.CloseElement();

                        builder.OpenElement(407, "div");
                        builder.AddAttribute(408, "class", "table-apy center d-flex flex-column justify-content-center apy-percents");
                        builder.AddAttribute(409, "style", "width:16%; margin-left:2px");
                        builder.OpenElement(411, "span");
                        builder.AddAttribute(412, "class", "label text-white");
                        // Both branches close the label span themselves, because the LP branch
                        // must append the CCASH label after closing it. The element closed right
                        // after them is the surrounding APY cell.
                        if (isCrimeCash)
                        {
                            builder.AddContent(414, stat.Apy);
                            builder.AddContent(415, "%");
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddContent(419, string.Format("{0:n0}", stat.Apy.ToDecimal(2)));
                            builder.CloseElement();
                            builder.AddMarkupContent(420, " ");
                            builder.AddMarkupContent(421, ccashLabel);
                        }
                        builder.CloseElement();

                        builder.OpenElement(423, "div");
                        builder.AddAttribute(424, "class", "table-members members-number");
                        if (stat.Members != BigInteger.Zero)
                        {
                            builder.OpenElement(426, "span");
                            builder.AddAttribute(427, "class", "label text-white");
                            builder.AddAttribute(428, "style", "margin: 0 auto;");
                            builder.AddContent(430, stat.Members);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.OpenElement(432, "div");
                        builder.AddAttribute(433, "class", "table-total-reward d-flex flex-column justify-content-center align-items-center");
                        // Empty unless the day has members and a locked total. For CCASH pools the
                        // total is TotalLocked / 100 × Apy, and for LP pools it is Apy × members
                        // carried from the previous day.
                        if (stat.Members != BigInteger.Zero && stat.TotalLocked != BigInteger.Zero)
                        {
                            var totalReward = isCrimeCash
                                ? stat.TotalLocked.ToDecimal(2) / 100m * stat.Apy.ToDecimal(0)
                                : stat.Apy.ToDecimal(2) * stat.LockedMembersFromPreviousDay.ToDecimal(0);
                            builder.OpenElement(435, "span");
                            builder.AddAttribute(436, "class", "label cell-text");
                            builder.AddContent(438, string.Format("{0:n0}", totalReward));
                            builder.CloseElement();
                            builder.AddMarkupContent(443, "<span class=\"label label-color-gray\" style=\"margin: 0 auto;\">CCASH</span>");
                        }
                        builder.CloseElement();

                        builder.OpenElement(445, "div");
                        builder.AddAttribute(446, "class", "table-total-locked d-flex flex-column justify-content-center align-items-center");
                        // As in card mode, the locked total appears only for days up to today.
                        // CCASH amounts are converted to two decimals, while LP amounts are raw
                        // integers.
                        if (day + 1 <= AppState.CurrentRoundDay)
                        {
                            builder.OpenElement(448, "span");
                            builder.AddAttribute(449, "class", "label cell-text");
                            if (isCrimeCash)
                                builder.AddContent(451, string.Format("{0:n0}", stat.TotalLocked.ToDecimal(2)));
                            else
                                builder.AddContent(455, string.Format("{0:n0}", stat.TotalLocked));
                            builder.CloseElement();
                            builder.OpenElement(456, "span");
                            builder.AddAttribute(457, "class", "label label-color-gray");
                            builder.AddAttribute(458, "style", "margin: 0 auto;");
                            builder.AddContent(460, CurrentPoolInfo.TokenSymbol);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(461, "div");
                        builder.AddAttribute(462, "class", rowClass);

                        builder.OpenElement(464, "div");
                        builder.AddAttribute(465, "class", "table-day center");
                        builder.AddContent(467, day + 1);
                        builder.CloseElement();

                        builder.OpenElement(469, "div");
                        builder.AddAttribute(470, "class", "table-personal-locked center d-flex flex-column justify-content-center align-items-center");
                        // Past days before today use TotalLockedByPreviousDay and today uses
                        // TotalMoney. The token label is appended for every day, including future
                        // ones.
                        if (day < AppState.CurrentRoundDay - 1)
                        {
                            builder.OpenElement(472, "span");
                            if (isCrimeCash)
                                builder.AddContent(474, string.Format("{0:n0}", stat.TotalLockedByPreviousDay.ToDecimal(CurrentPoolInfo.TokenDecimals)));
                            else
                                builder.AddContent(477, string.Format("{0:n0}", stat.TotalLockedByPreviousDay));
                            builder.CloseElement();
                        }
                        else if (day < AppState.CurrentRoundDay)
                        {
                            builder.OpenElement(478, "span");
                            if (isCrimeCash)
                                builder.AddContent(480, string.Format("{0:n0}", stat.TotalMoney.ToDecimal(CurrentPoolInfo.TokenDecimals)));
                            else
                                builder.AddContent(483, string.Format("{0:n0}", stat.TotalMoney));
                            builder.CloseElement();
                        }
                        builder.OpenElement(484, "span");
                        builder.AddAttribute(485, "class", "label label-color-gray");
                        builder.AddAttribute(486, "style", "margin: 0 auto;");
                        builder.AddContent(488, CurrentPoolInfo.TokenSymbol);
                        builder.CloseElement();
                        builder.CloseElement();

                        if (!isCrimeCash)
                        {
                            builder.OpenElement(489, "div");
                            builder.AddAttribute(490, "class", "table-personal-unlocked center d-flex flex-column justify-content-center align-items-center");
                            // LP pools only: shows the unstaked amount, a dash for past days and
                            // today with none, and blank for future days, followed by the token
                            // label.
                            if (stat.TotalUnStakedByDay != BigInteger.Zero)
                            {
                                builder.OpenElement(495, "span");
                                builder.AddContent(497, string.Format("{0:n0}", stat.TotalUnStakedByDay));
                                builder.CloseElement();
                            }
                            else if (day < AppState.CurrentRoundDay)
                            {
                                builder.AddMarkupContent(498, "<span>-</span>");
                            }
                            builder.OpenElement(499, "span");
                            builder.AddAttribute(500, "class", "label label-color-gray");
                            builder.AddAttribute(501, "style", "margin: 0 auto;");
                            builder.AddContent(503, CurrentPoolInfo.TokenSymbol);
                            builder.CloseElement();
                            builder.CloseElement();

                            builder.OpenElement(505, "div");
                            builder.AddAttribute(506, "class", "table-personal-share center");
                            builder.OpenElement(508, "span");
                            builder.AddAttribute(509, "class", "label cell-text");
                            var share = stat.TotalLocked > 0
                                ? stat.TotalMoney.ToDecimal(CurrentPoolInfo.TokenDecimals) / stat.TotalLocked.ToDecimal(CurrentPoolInfo.TokenDecimals)
                                : 0m;
                            builder.AddContent(511, LiquidityShareBeautify(share) + "%");
                            builder.CloseElement();
                            builder.CloseElement();
                        }

                        builder.OpenElement(512, "div");
                        builder.AddAttribute(513, "class", "table-personal-claimed d-flex flex-column justify-content-center align-items-center");
                        var isPastOrToday = day < AppState.CurrentRoundDay;
                        // Same first-match cascade as the card layout, so a change to one layout's
                        // messages normally needs the same change in the other.
                        if (stat.ClaimedByUser != BigInteger.Zero)
                        {
                            builder.OpenElement(515, "span");
                            builder.AddAttribute(516, "class", "label cell-text");
                            builder.AddContent(518, string.Format("{0:n0}", stat.ClaimedByUser.ToDecimal(CcashPrecision)));
                            builder.CloseElement();
                            builder.AddMarkupContent(519, " ");
                            builder.AddMarkupContent(520, "<span class=\"label label-color-gray\" style=\"margin-left:3px\">CCASH</span>");
                        }
                        else if (isPastOrToday && stat.TotalMoney.IsZero)
                        {
                            builder.AddMarkupContent(521, "<span class=\"text text_adaptive\">You have stake nothing</span>");
                        }
                        else if (isPastOrToday && stat.Apy.IsZero && !isCrimeCash)
                        {
                            builder.AddMarkupContent(522, "<span class=\"text_adaptive\">" + tomorrowReward + "</span>");
                        }
                        else if (isPastOrToday && stat.TotalStakedByDay > 0 && day > 1 && stat.TotalMoney == StatisticsByDays[day - 1].TotalMoney)
                        {
                            builder.AddMarkupContent(523, "<span class=\"text text_adaptive\">" + tomorrowReward + "</span>");
                        }
                        else if (isPastOrToday && stat.TotalStakedByDay > 0 && day > 1 && stat.TotalMoney >= StatisticsByDays[day - 1].TotalMoney
                                 && StatisticsByDays[day - 1].TotalMoney.IsZero)
                        {
                            builder.AddMarkupContent(524, "<span class=\"text text_adaptive\">" + tomorrowReward + "</span>");
                        }
                        else if (isPastOrToday && !stat.TotalMoney.IsZero && day > 1 && stat.TotalMoney >= StatisticsByDays[day - 1].TotalMoney)
                        {
                            builder.AddMarkupContent(525, "<span class=\"text text_adaptive\">You forgot to get reward</span>");
                        }
                        else if (isPastOrToday)
                        {
                            builder.AddMarkupContent(526, "<span class=\"text text_adaptive\">" + tomorrowReward + "</span>");
                        }
                        builder.CloseElement();

                        builder.OpenElement(528, "div");
                        builder.AddAttribute(529, "class", "table-personal-payout-mode " + (isCrimeCash ? "w-50" : "") + " center");
                        // Payout mode cell. A stored value of 0 is drawn as "NaN" for past days
                        // and today. The w-50 class narrows it for CCASH pools, matching the
                        // header.
                        if (stat.PayoutModeByDay != 0)
                        {
                            builder.OpenElement(531, "span");
                            builder.AddAttribute(532, "class", "label cell-text");
                            builder.AddContent(534, ((PayoutMode)stat.PayoutModeByDay).ToString());
                            builder.CloseElement();
                        }
                        else if (isPastOrToday)
                        {
                            builder.AddMarkupContent(535, "<span class=\"label cell-text\">NaN</span>");
                        }
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }

            builder.OpenElement(536, "div");
            builder.AddAttribute(537, "class", "d-flex flex-row justify-content-end mb-5 mt-4");
            builder.OpenElement(539, "div");
            builder.AddAttribute(540, "class", "rounds-pagination-wrapper");

            builder.OpenElement(542, "div");
            // Page 1 resets to days 1 to 15. Page 2 starts at index 15 and runs to the last
            // statistics entry. The active class follows only from whether the start index is 0.
            builder.AddAttribute(543, "class", "round-pagination-btn mx-2 " + (_paginationStartIndex == 0 ? "active" : ""));
            builder.AddAttribute(544, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _paginationStartIndex = 0;
                _paginationLastIndex = 14;
            }));
            builder.AddMarkupContent(546, "<span class=\"text-white bold\">1</span>");
            builder.CloseElement();

            builder.OpenElement(548, "div");
            builder.AddAttribute(549, "class", "round-pagination-btn " + (_paginationStartIndex != 0 ? "active" : ""));
            builder.AddAttribute(550, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _paginationStartIndex = 15;
                _paginationLastIndex = StatisticsByDays.Count - 1;
            }));
            builder.AddMarkupContent(552, "<span class=\"text-white bold\">2</span>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Order matters here. IsLoading hides the body, the Web3 instance must exist before any
        /// query, the services are cached, the farm boost is read, the account handler is attached,
        /// and then the pool is loaded.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            _web3 = await MetamaskHostProvider.GetWeb3Async();

            GameService = ServiceManager.CrimeCashGameService;
            CrimerInfoService = ServiceManager.CrimerInfoService;
            
            // Reads the current account's farm boost from the crimer info storage contract. It is
            // not re-read here when PoolId or the account changes.
            _totalFarmBoost = await Loader.WaitFor(ServiceManager.CrimerInfoStorageService.GetCrimerFarmBoostQueryAsync(AppState.CurrentAccountAddress), true);

            // Attached once per component instance and detached in Dispose, so account switches
            // reload this pool's data.
            MetamaskHostProvider.SelectedAccountChanged += OnAccountChange;

            await LoadComponent();
        }

        /// <summary>
        /// Reloads only when PoolId differs from the last handled id. Errors are caught inside
        /// LoadComponent, so OldPoolId is updated even after a failed load.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (OldPoolId != PoolId)
            {
                await LoadComponent(); 
                OldPoolId = PoolId;
            }
            
        }

        /// <summary>
        /// Loads pool info first, because GetGlobalStatistic reads it, then the per-day statistics,
        /// then the withdraw base value. Any exception is reported and logged. The finally block
        /// clears IsLoading, so the spinner never stays after a failure.
        /// </summary>
        private async Task LoadComponent()
        {
            try
            {
                IsLoading = true;
                
                CurrentPoolInfo = await GetCurrentPoolBaseInfo();
                StatisticsByDays = (await GetGlobalStatistic()).ToList();

                // Converts the raw locked balance to a decimal using the pool token's decimals.
                // The result is the full amount offered by the withdraw shortcuts.
                _unstakeValue = CurrentPoolInfo.LockedByUser.ToString().ToDecimalWithPrecision(CurrentPoolInfo.TokenDecimals);
                _unstakeInputValueChanged = _unstakeValue;
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
                Logger.LogError($"Ex occured in pool body component. Ex msg: {e}");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Sets the withdraw input to a fraction of the locked balance. With 80 locked, a fraction
        /// of 0.25 gives 20. Nothing happens when nothing is locked, and the setter still clamps
        /// the result.
        /// </summary>
        private void SetPercentStake(decimal percent)
        {
            if(_unstakeValue <= 0)
                return;
            
            _unstakeInputValueChanged = _unstakeValue * percent;
            UnstakeInputValue = _unstakeInputValueChanged;
            StateHasChanged();
        }
        /// <summary>
        /// Fills the withdraw input with the whole given balance. Zero or negative balances leave
        /// the input untouched.
        /// </summary>
        private void SetMaxCashStake(decimal userCCashStake)
        {
            if (userCCashStake <= 0)
                return;

            _unstakeInputValueChanged = userCCashStake;
            UnstakeInputValue = userCCashStake;
            StateHasChanged();
        }
        
        /// <summary>
        /// After a confirmed claim, the cached view is patched instead of reloaded. The claimed
        /// amount is added to today's statistics entry along with the chosen payout mode, and it is
        /// credited to the crimer's Bank or Cash balance by mode. The pending reward is then
        /// zeroed.
        /// </summary>
        private async Task OnClaimBtnClicked()
        {
            try
            {
                var value = await ClaimCCashReward();
                // The amount shown comes from the decoded Claim event, not from the reward figure
                // displayed before claiming.
                ToastService.ShowSuccess($"Claimed {value.ToDecimal(CcashPrecision)} CCash");

                // Today's entry sits at CurrentRoundDay - 1. It is added to rather than replaced,
                // so repeated claims on one day accumulate.
                StatisticsByDays[AppState.CurrentRoundDay - 1].ClaimedByUser += value;
                StatisticsByDays[AppState.CurrentRoundDay - 1].PayoutModeByDay = (byte)CurrentPayoutMethod;

                if (AppState.CurrentCrimer != null)
                {
                    if (CurrentPayoutMethod == PayoutMode.Bank)
                    {
                        AppState.CurrentCrimer.Bank += value;
                    }
                    else
                    {
                        AppState.CurrentCrimer.Cash += value;
                    }
                }
                
                CurrentPoolInfo.AwailableReward = 0;
                // Raises AppState's update after the crimer balances change, then rerenders this
                // component.
                AppState.InvokeStateUpdate();
                StateHasChanged();
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
            }
        }

        /// <summary>
        /// Fetches the current gas price, sends the claim with the selected payout mode for this
        /// pool, waits for the receipt and returns the amount from the receipt's Claim event.
        /// </summary>
        private async Task<BigInteger> ClaimCCashReward()
        {
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            
            var gameService = ServiceManager.CrimeCashGamePoolsService;
            var transactionReceipt = await gameService.ClaimRequestAndWaitForReceiptAsync(new ClaimFunction
            {
                PayoutMode = (byte)CurrentPayoutMethod,
                FromAddress = AppState.CurrentAccountAddress,
                PoolIndex = PoolId,
                GasPrice = gasPrice.Value
            });
            
            // Single requires exactly one Claim event in the receipt. Zero or several events
            // throw, and the caller reports that as an error.
            return transactionReceipt.DecodeAllEvents<ClaimEventDTO>().Single().Event.Amount;
        }

        private async Task OnWithdrawBtnClick()
        {
            // A pending reward blocks withdrawal with a warning and no transaction, so the user
            // must claim first.
            if (CurrentPoolInfo.AwailableReward > 0)
            {
                ToastService.ShowWarning("Dear User Claim Reward before withdrawing LP Tokens."); return;
            }

            try
            {
                // The clamped input is converted to the integer amount sent to the contract and
                // used in every local adjustment below.
                var unstakeAmount = UnstakeInputValue.ToBigInteger();
                
                await Unstake(unstakeAmount);
                
                // Uses LockedByUser before it is reduced further down. If the withdrawal empties
                // the user's stake, today's member count drops by one and no reward remains.
                // Otherwise the claimable amount is queried again for an existing crimer, or set
                // to 0.
                if (CurrentPoolInfo.LockedByUser - unstakeAmount == 0)
                {
                    StatisticsByDays[AppState.CurrentRoundDay - 1].Members--;
                    CurrentPoolInfo.AwailableReward = 0;
                }
                else
                {
                    CurrentPoolInfo.AwailableReward = AppState.CurrentCrimer != null && AppState.CurrentCrimer.Exist
                        ? await ServiceManager.CrimeCashGamePoolsService.GetClaimAmountQueryAsync(PoolId,
                            AppState.CurrentAccountAddress)
                        : 0;
                }

                // Local bookkeeping after the transaction. For example, with 100 locked and 40
                // withdrawn, today's pool total and the user's balance both drop by 40, and
                // today's unstaked total rises by 40.
                StatisticsByDays[AppState.CurrentRoundDay - 1].TotalLocked -= unstakeAmount;
                CurrentPoolInfo.LockedByUser -= unstakeAmount;
                StatisticsByDays[AppState.CurrentRoundDay - 1].TotalUnStakedByDay += unstakeAmount;
                
                StateHasChanged();
            }
            catch (Exception e)
            {
                Error.ProcessError(e);
            }
        }
        
        /// <summary>
        /// Sends the LP unstake for this pool and round with the current gas price and waits for
        /// the receipt. The amount is logged beforehand.
        /// </summary>
        private async Task<TransactionReceipt> Unstake(BigInteger amount)
        {
            Logger.LogInformation($"Unstake Amount: {amount}; IsCrimeCash: {CurrentPoolInfo.PoolInfoRaw.IsCrimeCash}; ");
            
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            
            // CCASH pools cannot be unstaked. The exception is thrown before any transaction is
            // sent, after the gas price request.
            if (CurrentPoolInfo.PoolInfoRaw.IsCrimeCash)
                throw new ArgumentException("Unstake of CCASH is not supported");
                
            var service = ServiceManager.CrimeCashGamePoolsService;
            var transactionReceipt = await service.UnstakeLpRequestAndWaitForReceiptAsync(
                new UnstakeLpFunction
                {
                    Amount = amount,
                    FromAddress = AppState.CurrentAccountAddress,
                    PoolIndex = PoolId,
                    RoundNumber = AppState.RoundNumber,
                    GasPrice = gasPrice.Value
                });

            return transactionReceipt;
        }

        /// <summary>
        /// Builds one entry per default APY rate. Days before today come from subgraph records,
        /// today comes from live pool and balance data, and later days carry only their APY. A
        /// final pass derives each day's locked-by-previous-day figure.
        /// </summary>
        private async Task<IEnumerable<PoolGlobalStatisticsByDay>> GetGlobalStatistic()
        {
            // Subgraph records for this account, pool and round, holding global, claim and stake
            // statistics keyed by RoundDay.
            var poolStatistics = await SubgraphQueryService.GetRewardsStatisticsByUser(AppState.CurrentAccountAddress, PoolId, (int)AppState.RoundNumber);
            Logger.LogDebug($"Pools statistics length: {poolStatistics.PoolsStatistics.Count()}");
            Logger.LogDebug($"Pools claim length: {poolStatistics.ClaimRewardsStatistics.Count()}");
            Logger.LogDebug($"Pools stake length: {poolStatistics.PoolsUserStakeStatistics.Count()}");
            

            var defaultApyRates = CurrentPoolInfo.PoolInfoRaw.DefaultApyRates;

            foreach (var rate in defaultApyRates)
            {
                Logger.LogDebug($"rate: {rate}");
            }

            // Pre-filled with empty entries so every index holds an object, even for days the
            // later loops do not reach.
            var tempDataStatistics = new PoolGlobalStatisticsByDay[defaultApyRates.Count];
            for (var i = 0; i < tempDataStatistics.Length; i ++)
                tempDataStatistics[i] = new();
                
            Logger.LogDebug($"Statistics by days length: {tempDataStatistics.Length}");

            // Covers indices 0 to CurrentRoundDay - 2, that is every finished day. Record lookups
            // use i + 1 because RoundDay is 1-based.
            for (int i = 0; i < AppState.CurrentRoundDay - 1; i ++)
            {
                Logger.LogDebug($"I : {i}");
                // SingleOrDefault allows at most one record per RoundDay in each collection. A
                // duplicate throws, and the load fails into the Error handler.
                var claimStatistics =
                    poolStatistics.ClaimRewardsStatistics.SingleOrDefault(v => v.RoundDay == i + 1);
                var stakeStatistics =
                    poolStatistics.PoolsUserStakeStatistics.SingleOrDefault(v => v.RoundDay == i + 1);
                var globalStatistics = poolStatistics.PoolsStatistics.SingleOrDefault(v => v.RoundDay == i + 1);

                // Amount fields arrive as hex strings and are parsed into integers through
                // HexBigInteger. A missing record leaves that field at 0. Members and
                // LockedMembersFromPreviousDay get the same value for past days.
                tempDataStatistics[i] = new PoolGlobalStatisticsByDay
                    {
                        Apy = defaultApyRates[i],
                        Members = globalStatistics?.Members ?? 0,
                        TotalLocked = globalStatistics == null ? 0 : 
                            new HexBigInteger(Convert.ToString(globalStatistics.TotalLocked)).Value, 
                        ClaimedByUser = claimStatistics == null ? 0 : new HexBigInteger(Convert.ToString(claimStatistics.Amount)).Value,
                        PayoutModeByDay = claimStatistics?.PayoutMode ?? 0,
                        TotalStakedByDay =  stakeStatistics == null ? 0 : new HexBigInteger(Convert.ToString(stakeStatistics.TotalLockedByDay)).Value,
                        TotalUnStakedByDay = stakeStatistics == null ? 0 : new HexBigInteger(Convert.ToString(stakeStatistics.TotalUnlockedByDay)).Value,
                        LockedMembersFromPreviousDay = globalStatistics?.Members ?? 0
                    };

                // TotalMoney is the user's running stake: that day's staked minus unstaked, plus
                // the previous day's total. Day 1 staking 100 gives 100, and day 2 staking 50 and
                // unstaking 30 gives 120.
                var dayTotalMoney = tempDataStatistics[i].TotalStakedByDay - tempDataStatistics[i].TotalUnStakedByDay;
                tempDataStatistics[i].TotalMoney = dayTotalMoney + (i > 0 ? tempDataStatistics[i - 1].TotalMoney : 0);
            }

            // Today's records use FirstOrDefault, so a duplicate RoundDay takes the first record
            // instead of throwing.
            var claimStatisticsCur = poolStatistics.ClaimRewardsStatistics.FirstOrDefault(v => v.RoundDay == AppState.CurrentRoundDay);
            var stakeStatisticsCur = poolStatistics.PoolsUserStakeStatistics.FirstOrDefault(v => v.RoundDay == AppState.CurrentRoundDay);

            // Today's members and pool total come from the live pool info rather than the
            // subgraph. Missing claim or stake records fall back to "0x00", which parses to zero.
            tempDataStatistics[AppState.CurrentRoundDay - 1] = new PoolGlobalStatisticsByDay
            {
                Apy = defaultApyRates[AppState.CurrentRoundDay - 1],
                Members = CurrentPoolInfo?.PoolInfoRaw?.Stakers ?? 0,
                TotalLocked = CurrentPoolInfo?.PoolInfoRaw?.TotalStaked ?? 0,
                ClaimedByUser = new HexBigInteger(claimStatisticsCur?.Amount ?? "0x00").Value,
                PayoutModeByDay = claimStatisticsCur?.PayoutMode ?? 0,
                TotalStakedByDay = new HexBigInteger(stakeStatisticsCur?.TotalLockedByDay ?? "0x00").Value,
                TotalUnStakedByDay = new HexBigInteger(stakeStatisticsCur?.TotalUnlockedByDay ?? "0x00").Value,
            };
            
            // Today's running stake is replaced by the live staker balance, so it matches the "You
            // Locked So Far" figure.
            tempDataStatistics[AppState.CurrentRoundDay - 1].TotalMoney = CurrentPoolInfo.LockedByUser;
            
            Logger.LogDebug($"CUR DAY TOTAL MONEY: {tempDataStatistics[AppState.CurrentRoundDay - 1].TotalMoney}");
            
            // On day 1 there is no previous entry and this is 0. Otherwise it is the member count
            // of the entry before today.
            tempDataStatistics[AppState.CurrentRoundDay - 1].LockedMembersFromPreviousDay = AppState.CurrentRoundDay - 2 < 0 ? 0 : tempDataStatistics[AppState.CurrentRoundDay - 2]?.Members ?? 0;
            

            // Future days get only their APY, leaving every amount at zero.
            for (var i = AppState.CurrentRoundDay; i < tempDataStatistics.Length; i ++)
                tempDataStatistics[i] = new PoolGlobalStatisticsByDay
                {
                    Apy = defaultApyRates[i]
                };
            
            Logger.LogDebug("Stats info");
            foreach (var stat in tempDataStatistics)
            {
                Logger.LogDebug($"{stat.Apy}, {stat.TotalLocked}, {stat.ClaimedByUser}, {stat.Members}, {stat.TotalStakedByDay}, {stat.TotalUnStakedByDay}, {stat.TotalMoney}\n");
            }
            
            // Day 1 uses its own staked amount. A later day with no new stake carries the previous
            // running stake minus the previous day's unstaked amount, floored at 0, so 120 minus
            // 30 gives 90. A day with new stake uses its own running stake.
            for (var i = 0; i < AppState.CurrentRoundDay; i ++)
            {
                if (i == 0)
                {
                    tempDataStatistics[i].TotalLockedByPreviousDay = tempDataStatistics[i].TotalStakedByDay;
                    continue;
                }
            
                if (tempDataStatistics[i].TotalStakedByDay.IsZero)
                {
                    BigInteger acc = tempDataStatistics[i - 1].TotalMoney - tempDataStatistics[i - 1].TotalUnStakedByDay;
                    tempDataStatistics[i].TotalLockedByPreviousDay = acc < 0 ? 0 : acc;
                    continue;
                }

                tempDataStatistics[i].TotalLockedByPreviousDay = tempDataStatistics[i].TotalMoney;
            }
            
            return tempDataStatistics;
        }
        
        /// <summary>
        /// Reads the pool entry for the current round and PoolId and rejects pools that do not
        /// exist. It then finds the token whose symbol is shown, reads the user's staked balance
        /// and, for crimers, the claimable reward.
        /// </summary>
        private async Task<PoolBaseInfo> GetCurrentPoolBaseInfo()
        {
            var poolInfo = await ServiceManager.CrimeCashGamePoolsService.GetPoolInfoQueryAsync(AppState.RoundNumber, PoolId);
            var poolInfoRaw = poolInfo.ReturnValue1;
            if (!poolInfoRaw.Exists)
                throw new ArgumentException("Pool with this pool id is not exists");

            string address;
            // In CCASH pools the LpToken address is the CCASH token itself. Otherwise it is a
            // Uniswap V2 pair, and the symbol comes from the side that is not CCASH.
            if (poolInfoRaw.IsCrimeCash)
            {
                address = poolInfoRaw.LpToken;
            }
            else
            {
                var pair = new IUniswapV2PairService(_web3, poolInfoRaw.LpToken);
                var token0Address = await pair.Token0QueryAsync();
                
                // Compared case-insensitively because hex addresses can differ only in letter
                // case. If token0 is CCASH, token1 is used, and otherwise token0.
                if (string.Equals(token0Address, ServiceManager["CrimeCash"], StringComparison.OrdinalIgnoreCase))
                {
                    var token1Adr = await pair.Token1QueryAsync();
                    address = token1Adr;
                }
                else
                    address = token0Address;
            }

            var currentCrimer = AppState.CurrentCrimer;

            if (currentCrimer != null)
            {
                if (currentCrimer.Exist)
                {
                    _isCrimer = true;
                }
            }
            
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            // Staked balance of the current account in this pool for the current round, read as a
            // contract query.
            var lockedByUser = await ServiceManager.CrimeCashGamePoolsService.GetStakerBalanceQueryAsync(new GetStakerBalanceFunction
                    {Staker = AppState.CurrentAccountAddress, RoundNumber = AppState.RoundNumber, FromAddress = AppState.CurrentAccountAddress, PoolIndex = PoolId, GasPrice = gasPrice.Value});

            // A missing or non-existent crimer gets no boost. Otherwise the boost is the crimer's
            // base boost plus the NFT perk stake boost.
            var farmingBoost = currentCrimer is not {Exist: true} ? new BigInteger(0) : currentCrimer.Boost + currentCrimer.NftPerkStakeBoost;
            
            var availableCrimeCashToClaim = new BigInteger(0);
            // A failed claimable-amount query is only logged and leaves the reward at 0, so the
            // page still loads.
            if (_isCrimer)
            {
                try
                {
                    availableCrimeCashToClaim =
                        await ServiceManager.CrimeCashGamePoolsService.GetClaimAmountQueryAsync(PoolId,
                            AppState.CurrentAccountAddress);
                }
                catch (Exception ex)
                {
                    Logger.LogError("Error: " + ex.Message);
                }
            }
            
            var erc20 = new IERC20Service(_web3, address);
            
            var erc20Lp = new IERC20Service(_web3, poolInfoRaw.LpToken);
            Logger.LogDebug($"Lp decimals: {await erc20Lp.DecimalsQueryAsync()}");

            // CCASH pools use 2 decimals, and LP pools use the LP token's decimals. The symbol
            // gets an " LP" suffix for pairs, so a pair with a token whose symbol is X shows as "X
            // LP".
            return new PoolBaseInfo
            {
                TokenDecimals = poolInfoRaw.IsCrimeCash ? 2 : (int)await erc20Lp.DecimalsQueryAsync(),
                TokenSymbol = $"{await erc20.SymbolQueryAsync()}{(poolInfoRaw.IsCrimeCash ? "" : " LP")}",
                PoolInfoRaw = poolInfoRaw,
                Boost = farmingBoost,
                TotalLocked = poolInfoRaw.TotalStaked,
                AwailableReward = availableCrimeCashToClaim, 
                LockedByUser = lockedByUser,
            };
        }

        /// <summary>
        /// Detaches the account handler, so the provider no longer calls into this component after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MetamaskHostProvider.SelectedAccountChanged -= OnAccountChange;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the spinner, reloads pool info and then statistics in the same order as
        /// LoadComponent, and hides the spinner. The parameter is not read, because AppState
        /// supplies the account used by the queries.
        /// </summary>
        private async Task OnAccountChange(string newAccount)
        {
            Logger.LogWarning("Account changed");
            IsLoading = true;
            StateHasChanged();
            
            CurrentPoolInfo = await GetCurrentPoolBaseInfo();
            StatisticsByDays = (await GetGlobalStatistic()).ToList();
            
            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Turns a share ratio into a percent string. The value is multiplied by 100 and rounded
        /// down to four places, so 0.123456789 becomes "12.3456". The invariant culture always uses
        /// "." as the separator. Zero or negative input returns "0".
        /// </summary>
        private string LiquidityShareBeautify(decimal val)
        {
            if (val <= 0)
                return "0";
            
            const int numRoundToPercents = 100;
            var res = Math.Round((val * numRoundToPercents), 4, MidpointRounding.ToNegativeInfinity);
            
            Logger.LogDebug($"{res}");
            return res.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Which statistics columns are drawn. General is the default.
        /// </summary>
        private enum SelectedStatisticsTab
        {
            General,
            Personal
        }
        
        /// <summary>
        /// Numeric values match what the claim transaction and PayoutModeByDay store. 0 is left
        /// unnamed to mean that no claim was recorded.
        /// </summary>
        private enum PayoutMode
        {
            Bank = 1,
            Cash = 2
        }
    }
}
