/*
 * Renders the balance dashboard page and keeps its tab and liquidity-pool selection in step with
 * the current URL. Four guard checks on AppState show a single message until the wallet is
 * connected, contracts are deployed, a round is open and the current crimer exists. Otherwise it
 * draws tab buttons for the fixed balance types, plus one button per farming pool loaded through
 * FarmService. It then renders the child component matching the route. Tab clicks navigate to a
 * new URL, and OnParametersSet reads the path back into ActiveTab and the pool index. A shared
 * AppState timer refreshes the crimer record until the component is disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Client.Services.FarmService;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Client.Models;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Client.Shared.Dashboard.Balance;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Enums;

namespace Client.Pages
{
    /// <summary>
    /// The first route fills ActiveTabName from the last path segment; the second fills IndexPool
    /// from an integer segment, so one page serves both the fixed tabs and each pool tab.
    /// </summary>
    [Layout(typeof(Dashboard))]
    [Route("/dashboard/balance/{ActiveTabName}")]
    [Route("/dashboard/balance/pool/{IndexPool:int}")]
    public class Balance : StateDataChangeableBase
    {
        /// <summary>
        /// Kept in a field so Dispose can remove the exact delegate instance that
        /// OnInitializedAsync attached to the timer.
        /// </summary>
        private System.Timers.ElapsedEventHandler _timerElapsedHandler;
        [CascadingParameter] public Loader Loader { get; set; }

        [CascadingParameter] public Shared.Error Error { get; set; }

        [Parameter]
        public string ActiveTabName { get; set; }

        [Parameter]
        public int? IndexPool { get; set; }

        private DashboardBalanceType _activeType = default;
        private int _currentPoolIndex = default;
        private FarmService FarmService { get; set; }
        private List<FarmStakingBlockInfo> FarmStakingBlockInfos { get; set; }
        /// <summary>
        /// Pool buttons and the pool component need a created FarmService and a non-empty pool
        /// list; the list stays null if loading failed.
        /// </summary>
        private bool IsAvailableLiquidityPoolToken => FarmService != null && FarmStakingBlockInfos != null &&
                                                      FarmStakingBlockInfos.Count > 0;

        /// <summary>
        /// Assigning either this property or CurrentLiquidityPoolIndexActive calls StateHasChanged,
        /// so each assignment asks for a re-render.
        /// </summary>
        private DashboardBalanceType ActiveTab
        {
            get => _activeType;
            set
            {
                _activeType = value;
                if (_currentPoolIndex == 0)
                {
                    _currentPoolIndex = 0;
                }

                StateHasChanged();
            }
        }

        private int CurrentLiquidityPoolIndexActive
        {
            get => _currentPoolIndex;
            set
            {
                _currentPoolIndex = value;
                if (_activeType == DashboardBalanceType.None)
                {
                    _activeType = DashboardBalanceType.None;
                }

                StateHasChanged();
            }
        }

        #region Render

        /// <summary>
        /// Added as a valueless attribute on every element this class builds, including the raw
        /// markup in RenderMessage, so its stylesheet selectors match elements built in code.
        /// </summary>
        private const string ScopeAttribute = "b-8lmki26x8q";

        /// <summary>
        /// The guards run in order and return after one message, so only the first unmet condition
        /// is shown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!AppState.IsMetamaskConnected)
            {
                RenderMessage(builder, "Connect Metamask before using this page");
                return;
            }

            if (!AppState.IsEverythingDeployed)
            {
                RenderMessage(builder, "Deploy everything before using this page");
                return;
            }

            if (!AppState.IsRoundOpened)
            {
                RenderMessage(builder, "Round is not opened yet");
                return;
            }

            if (AppState.CurrentCrimer == null || AppState.CurrentCrimer.Exist == false)
            {
                RenderMessage(builder, "Please Join the Game.");
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "buttons-wrapper justify-content-between mb-4 top-buttons");
            builder.AddAttribute(3, ScopeAttribute);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row for_tabs");
            builder.AddAttribute(6, ScopeAttribute);

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-12 col-sm-10 wd-menu");
            builder.AddAttribute(9, ScopeAttribute);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "btn-group adap-xs");
            builder.AddAttribute(12, ScopeAttribute);

            RenderTabButton(builder, DashboardBalanceType.Bank, "Bank");
            RenderTabButton(builder, DashboardBalanceType.Wallet, "Wallet Transactions");
            RenderTabButton(builder, DashboardBalanceType.StakingCrime, "Staking Crime");
            RenderTabButton(builder, DashboardBalanceType.StakingCrimeCash, "Staking DorteVik");

            // Each foreach iteration has its own pool variable, so every click lambda captures
            // that button's PoolIndex and not the last one.
            if (IsAvailableLiquidityPoolToken)
            {
                foreach (var pool in FarmStakingBlockInfos)
                {
                    builder.OpenElement(30, "button");
                    builder.AddAttribute(31, "type", "button");
                    // A pool button is marked active when the current pool index equals its
                    // PoolIndex; on the fixed tabs the index is 0, so no pool button is
                    // highlighted.
                    builder.AddAttribute(32, "class",
                        "btn btn-border-orange " + (CurrentLiquidityPoolIndexActive == pool.PoolIndex ? "active" : ""));
                    builder.AddAttribute(33, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateCurrentPoolTab(pool.PoolIndex)));
                    builder.AddAttribute(34, ScopeAttribute);
                    builder.AddContent(35, pool.TokenName);
                    builder.AddContent(36, " LP");
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "d-none tips-small-flex col-sm-2");
            builder.AddAttribute(42, ScopeAttribute);
            builder.OpenComponent<TipsButtonComponent>(43);
            // The wrapper reads TipsTogglerEventHandler at click time, so it calls whatever
            // handlers are attached then, which includes TipToggler added in OnInitializedAsync.
            builder.AddAttribute(44, "TipsTogglerEventHandler",
                new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
            // The tips follow ActiveTab; on a pool tab ActiveTab is None, which takes the default
            // branch holding the LP tip.
            builder.AddAttribute(45, "TipsArray", CurrentTipsForDashboardBalanceType(ActiveTab));
            builder.AddAttribute(46, "StyleTipsModal", "margin-top: 3em; height: 35%");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "row border-orange");
            builder.AddAttribute(52, ScopeAttribute);

            // The body is chosen by comparing the ActiveTabName route value with the enum names,
            // so a path like /dashboard/balance/Wallet renders the wallet component. A pool URL
            // matches none of the names and falls through to the pool branch.
            if (ActiveTabName == DashboardBalanceType.Bank.ToString())
            {
                builder.OpenComponent<GameTransactionComponent>(53);
                builder.AddAttribute(54, "LinkName", DashboardBalanceType.Bank.ToString());
                builder.CloseComponent();
            }
            else if (ActiveTabName == DashboardBalanceType.Wallet.ToString())
            {
                builder.OpenComponent<MetaMaskTransactionComponent>(55);
                builder.AddAttribute(56, "LinkName", DashboardBalanceType.Wallet.ToString());
                builder.CloseComponent();
            }
            else if (ActiveTabName == DashboardBalanceType.StakingCrime.ToString())
            {
                builder.OpenComponent<StakingCrimeTransactionComponent>(57);
                builder.AddAttribute(58, "FarmService", FarmService);
                builder.AddAttribute(59, "LinkName", DashboardBalanceType.StakingCrime.ToString());
                builder.CloseComponent();
            }
            else if (ActiveTabName == DashboardBalanceType.StakingCrimeCash.ToString())
            {
                builder.OpenComponent<StakingCrimeCashTransactionComponent>(60);
                builder.AddAttribute(61, "FarmService", FarmService);
                builder.AddAttribute(62, "LinkName", DashboardBalanceType.StakingCrimeCash.ToString());
                builder.CloseComponent();
            }
            else if (CurrentLiquidityPoolIndexActive > 0 && IsAvailableLiquidityPoolToken)
            {
                // Only reached when no fixed tab name matched, the pool index is positive and
                // pools are loaded; index 0 renders an empty bordered row.
                builder.OpenComponent<TokenLPStakingFarmComponent>(63);
                builder.AddAttribute(64, "FarmService", FarmService);
                // Pool indexes are used 1-based: for /dashboard/balance/pool/2 the index is 2 and
                // element 1 of FarmStakingBlockInfos is passed.
                builder.AddAttribute(65, "PoolLiquidityInfo", FarmStakingBlockInfos[CurrentLiquidityPoolIndexActive - 1]);
                builder.AddAttribute(66, "LinkPoolIndex", CurrentLiquidityPoolIndexActive);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Emits one markup block at sequence 0, used only when BuildRenderTree returns straight
        /// after it.
        /// </summary>
        private static void RenderMessage(RenderTreeBuilder builder, string message)
        {
            builder.AddMarkupContent(0,
                $"<div class=\"row justify-content-around\" {ScopeAttribute}><h2 class=\"text-white\" {ScopeAttribute}>{message}</h2></div>");
        }

        /// <summary>
        /// Every tab button uses the same sequence numbers 20 to 25, because each call builds the
        /// same element shape.
        /// </summary>
        private void RenderTabButton(RenderTreeBuilder builder, DashboardBalanceType type, string text)
        {
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "type", "button");
            builder.AddAttribute(22, "class", "btn btn-border-orange btn-new-size " + (ActiveTab == type ? "active" : ""));
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateCurrentTab(type)));
            builder.AddAttribute(24, ScopeAttribute);
            builder.AddContent(25, text);
            builder.CloseElement();
        }

        #endregion

        #region Balance Tips

        /// <summary>
        /// Flipped by TipToggler and returned to the tips button as the new visibility.
        /// </summary>
        private bool IsTipsDisplayed { get; set; }
        public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);
        public TipsToggled TipsTogglerEventHandler;
        /// <summary>
        /// The assignment expression yields the new value, so after a first click the task result
        /// is true.
        /// </summary>
        private Task<bool> TipToggler(MouseEventArgs eventArg) => Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);

        /// <summary>
        /// Returns a new tips array for each call; Bank, Wallet and the two staking types have
        /// their own tips, and None or any other value gets the LP message.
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
                DashboardBalanceType.Wallet => new[]
                {
                    "You Cash Balance is the same as having money in your pocket. When another player attacks, he can potencially loot 10 - 50% of your current Cash Balance.",
                    "You always can increase your defense level with an armor that can be found at the store.",
                    "You can buy time-limited protection every day."
                },
                DashboardBalanceType.StakingCrime => new[]
                {
                    "Withdrawal without tax is available in 48 hours.",
                    "If you want to withdraw sooner than 48 hours - the fee will be 2%."
                },
                DashboardBalanceType.StakingCrimeCash => new[]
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

        #endregion

        #region Injects

        [Inject]
        private IHttpService Http { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        #endregion

        #region Init

        /// <summary>
        /// Runs on every parameter change, including after each NavigateTo from a tab click, so the
        /// URL path decides the selected state.
        /// </summary>
        protected override void OnParametersSet()
        {
            // For /dashboard/balance/Wallet the split gives "", "dashboard", "balance", "Wallet",
            // so element 3 is the tab name or the literal "pool".
            var arrStr = new Uri(NavigationManager.Uri).AbsolutePath.Split('/');
            var arrLinkName = arrStr.Length > 3 ? arrStr[3] : string.Empty;
            if ("pool" != arrLinkName)
            {
                // Enum.TryParse without ignoreCase matches the enum names exactly; an unparsed or
                // missing segment falls back to Bank.
                ActiveTab = Enum.TryParse<DashboardBalanceType>(arrLinkName, out var pool) ? pool : DashboardBalanceType.Bank;
                CurrentLiquidityPoolIndexActive = 0;
            }
            else
            {
                ActiveTab = DashboardBalanceType.None;
                // A pool path without a usable index leaves the pool index at 0, which renders no
                // pool component.
                CurrentLiquidityPoolIndexActive = IndexPool ?? 0;
            }
        }

        /// <summary>
        /// FarmService is built once per component with the round number read at this moment, so
        /// later round changes do not rebuild it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var round = AppState.RoundNumber;
            FarmService = new FarmService(ServiceManager, AppState.CurrentAccountAddress, Logger, ToastService,
                Configuration, round, Http, EthereumHostProvider);
            _timerElapsedHandler = async (_, _) => await OnTimerTick();
            AppState.Timer.Elapsed += _timerElapsedHandler;
            TipsTogglerEventHandler += TipToggler;
            InitCrimer();
            // Pool data loads after the timer and tips handler are attached; the cascaded Loader
            // wraps the fetch task.
            await Loader.WaitForAll(GetFarmingInfo());
        }

        /// <summary>
        /// Only requests a re-render when a crimer that exists is present in AppState; otherwise it
        /// does nothing.
        /// </summary>
        private void InitCrimer()
        {
            if (AppState.CurrentCrimer == null || AppState.CurrentCrimer.Exist == false) return;
            StateHasChanged();
        }
        /// <summary>
        /// Each timer tick skips the refresh unless contracts are deployed, a round is open and the
        /// expected network is in use.
        /// </summary>
        private async Task OnTimerTick()
        {
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened || !AppState.RightNetworkUsing)
                return;

            Logger.LogDebug("Fetching info from balances page");

            await FetchBlockChainData();
        }

        /// <summary>
        /// Does nothing when the storage service is not yet created, so early ticks are harmless.
        /// </summary>
        private async Task FetchBlockChainData()
        {
            if (ServiceManager.CrimerInfoStorageService != null)
            {
                var crimer = (await ServiceManager.CrimerInfoStorageService.GetCrimerQueryAsync(AppState
                    .CurrentAccountAddress)).Crimer;
                // Replaces AppState.CurrentCrimer only when one was already set and the chain
                // reports the account as existing; otherwise the stored crimer is kept and only a
                // log line is written.
                if (AppState.CurrentCrimer != null && crimer.Exist)
                {
                    AppState.CurrentCrimer = crimer;
                    InitCrimer();
                    Logger.LogDebug("init crimer fetched");
                    StateHasChanged();
                }
                else
                {
                    Logger.LogInformation("crimer is not found");
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the shared timer so ticks stop reaching this page after it is removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            AppState.Timer.Elapsed -= _timerElapsedHandler;
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Loads every pool except the CrimeCash one; any exception is logged at information level
        /// and leaves FarmStakingBlockInfos unchanged, usually null, which hides pool buttons.
        /// </summary>
        private async Task GetFarmingInfo()
        {
            try
            {
                if (FarmService != null)
                {
                    FarmStakingBlockInfos = await FarmService.GetAllPoolsExceptCrimeCashPool();
                }
            }
            catch (Exception e)
            {
                Logger.LogInformation(e.Message);
            }
        }

        #region Navigation

        /// <summary>
        /// The switch keeps the four fixed tab types and maps any other value to None.
        /// </summary>
        private void UpdateCurrentTab(DashboardBalanceType type)
        {
            ActiveTab = type switch
            {
                DashboardBalanceType.Bank => DashboardBalanceType.Bank,
                DashboardBalanceType.Wallet => DashboardBalanceType.Wallet,
                DashboardBalanceType.StakingCrime => DashboardBalanceType.StakingCrime,
                DashboardBalanceType.StakingCrimeCash => DashboardBalanceType.StakingCrimeCash,
                _ => DashboardBalanceType.None
            };
            // Resetting the pool index to 0 takes the page off any pool tab, so the fixed tab body
            // is rendered.
            CurrentLiquidityPoolIndexActive = 0;
            NavigateTo(ActiveTab);
            StateHasChanged();
        }

        /// <summary>
        /// Sets ActiveTab to None and the pool index before navigating, so the highlight changes at
        /// once; OnParametersSet then sets the same values from the new URL.
        /// </summary>
        private void UpdateCurrentPoolTab(int indexPool)
        {
            ActiveTab = DashboardBalanceType.None;
            CurrentLiquidityPoolIndexActive = indexPool;
            NavigationManager.NavigateTo($"/dashboard/balance/pool/{indexPool}", false);
        }

        /// <summary>
        /// With forceLoad false the navigation stays inside the running app and updates the route
        /// parameters instead of reloading the page.
        /// </summary>
        private void NavigateTo(DashboardBalanceType type)
        {
            NavigationManager.NavigateTo($"/dashboard/balance/{type}", false);
        }

        #endregion
    }
}
