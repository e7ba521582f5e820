/*
 * A Blazor dashboard card that shows a CrimeCash staking pool's figures and lets the current
 * account stake CCASH into it. On initialisation it loads the pool through FarmService and reads
 * the account's staked amount from the pools contract, but only once everything is deployed and a
 * round is open. The amount box, the 25%/50% buttons and MAX all write through one property that
 * also decides whether the stake button is disabled. A click on stake sends a StakeCash
 * transaction, waits for the receipt, decodes the emitted event, lowers the cached crimer bank,
 * then reloads the pool and both balances so the figures match the chain again.
 */
using Blazored.Toast.Services;
using Client.Models;
using Client.Pages;
using Client.Services.FarmService;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.Enums;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nethereum.Web3;
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace Client.Shared.Dashboard.Balance;

public class StakingCrimeCashTransactionComponent : StateDataChangeableBase
{
    /// <summary>
    /// Scoped-CSS identifier, added as an attribute to each element opened in BuildRenderTree so
    /// isolated styles match; the literal markup strings embed the same value and must stay in step
    /// with it.
    /// </summary>
    private const string ScopeId = "b-4ug7ls0q3b";

    [CascadingParameter]
    public Loader Loader { get; set; }

    [CascadingParameter]
    public Error Error { get; set; }

    [Parameter]
    public string LinkName { get; set; }

    [Inject]
    private IEthereumHostProvider MetamaskProvider { get; set; }

    [Parameter]
    public FarmService FarmService { get; set; }

    [Inject]
    private ServiceManager ServiceManager { get; set; }

    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private ILogger Logger { get; set; }

    /// <summary>
    /// Invoked by the tips button through a lambda; Initialize subscribes TipToggler, and the
    /// button is rendered only once the pool is loaded, which happens in that same method.
    /// </summary>
    public TipsToggled TipsTogglerEventHandler;

    private Web3 _web3;
    private int _ccashPrecision;
    private bool _isCrimer;
    /// <summary>
    /// Bound to the stake button's "disabled" attribute, so true disables the button and false
    /// enables it.
    /// </summary>
    private bool _isBtnStakeAvailable = true;
    private decimal _userSendCashToPool;

    /// <summary>
    /// Stays null when Initialize returns early, and BuildRenderTree then shows only the "No pools
    /// here" message.
    /// </summary>
    private FarmStakingBlockInfo CrimeCashPoolInfo { get; set; }
    /// <summary>
    /// The pool-reported Balance in decimal units; it is the base for the percentage and MAX
    /// buttons and the "cash to stake" figure.
    /// </summary>
    private decimal _userStake;
    private decimal _userStakeChanged;
    /// <summary>
    /// Staked amount for this account, round and pool 0, as read by UserStakedCCash and shown as
    /// "personal locked".
    /// </summary>
    private decimal _userStakedCCash;

    /// <summary>
    /// Every path that changes the amount to stake goes through this setter, so the button state
    /// always matches the value. It needs CrimeCashPoolInfo to be loaded, which holds whenever the
    /// input is rendered.
    /// </summary>
    private decimal UserSendCashToPool
    {
        get => _userSendCashToPool;
        set
        {
            _userSendCashToPool = value;
            _userStakeChanged = value;

            // Disables on a non-positive amount, an empty balance, or an amount above the balance.
            // With a balance of 100 CCASH, typing 150 disables the button, and 40 enables it.
            _isBtnStakeAvailable = _userSendCashToPool <= decimal.Zero ||
                                   CrimeCashPoolInfo.Balance <= 0 ||
                                   _userSendCashToPool > CrimeCashPoolInfo.Balance.ToDecimal(CrimeCashPoolInfo.Decimals);
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor's diff can match frames between renders;
    /// reusing or reordering them would mis-patch the DOM.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (CrimeCashPoolInfo == null)
        {
            builder.AddMarkupContent(0, "<span class=\"text-white\" b-4ug7ls0q3b>No pools here</span>");
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "col-12 col-xl-6 for_content");
        builder.AddAttribute(3, ScopeId);
        builder.AddMarkupContent(4, "<img src=\"/img/gangsters.svg\" alt class=\"bg_gangsters\" b-4ug7ls0q3b>\n        ");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex for_tips");
        builder.AddAttribute(7, ScopeId);
        builder.AddMarkupContent(8, "<p class=\"text-white-title text-saria-condense col-10 col-sm-12\" b-4ug7ls0q3b>Crime transactions</p>\n            ");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex d-sm-none col-2 text-white tips tips-button-wrapper");
        builder.AddAttribute(11, ScopeId);
        builder.OpenComponent<TipsButtonComponent>(12);
        // The tips button receives a lambda rather than the field itself, so it always calls
        // whatever handlers are subscribed to the field when it is clicked.
        builder.AddAttribute(13, "TipsTogglerEventHandler",
            new Func<MouseEventArgs, Task<bool>>(async eventArg => await TipsTogglerEventHandler.Invoke(eventArg)));
        // Staking matches none of the named cases in CurrentTipsForDashboardBalanceType, so this
        // button gets the default tip.
        builder.AddAttribute(14, "TipsArray", CurrentTipsForDashboardBalanceType(DashboardBalanceType.Staking));
        builder.AddAttribute(15, "OverlayClass", "overlay-wrapper-dashboard");
        builder.AddAttribute(16, "StyleTipsModal", "margin-top: 3em; height: 25%");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n        ");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "d-flex justify-content-between border_bottom");
        builder.AddAttribute(20, ScopeId);
        builder.AddMarkupContent(21, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-4ug7ls0q3b>CCASH</p>\n            ");
        builder.OpenElement(22, "p");
        builder.AddAttribute(23, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
        builder.AddAttribute(24, ScopeId);
        builder.AddContent(25, CrimeCashPoolInfo.TokenPriceInUsdWithPrecision.NormalizeDecimal());
        builder.AddContent(26, " USD");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n        ");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "d-flex justify-content-between border_bottom");
        builder.AddAttribute(30, ScopeId);
        builder.AddMarkupContent(31, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-4ug7ls0q3b>APY</p>\n            ");
        builder.OpenElement(32, "p");
        builder.AddAttribute(33, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
        builder.AddAttribute(34, ScopeId);
        builder.AddContent(35, CrimeCashPoolInfo.Apy);
        builder.AddContent(36, " %");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n        ");

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "d-flex justify-content-between border_bottom");
        builder.AddAttribute(40, ScopeId);
        builder.AddMarkupContent(41, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-4ug7ls0q3b>total locked</p>\n            ");
        builder.OpenElement(42, "p");
        builder.AddAttribute(43, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
        builder.AddAttribute(44, ScopeId);
        // TotalLocked is a raw integer amount; converting it with the pool's Decimals yields token
        // units, shown with thousands separators and at most two decimals.
        builder.AddContent(45, $"{CrimeCashPoolInfo.TotalLocked.ToDecimal(CrimeCashPoolInfo.Decimals):#,##0.##}");
        builder.AddContent(46, " ");
        builder.AddContent(47, CrimeCashPoolInfo.TokenSymbol);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n        ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "d-flex justify-content-between border_bottom");
        builder.AddAttribute(51, ScopeId);
        builder.AddMarkupContent(52, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-4ug7ls0q3b>personal locked</p>\n            ");
        builder.OpenElement(53, "p");
        builder.AddAttribute(54, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
        builder.AddAttribute(55, ScopeId);
        builder.AddContent(56, $"{_userStakedCCash:#,##0.##}");
        builder.AddContent(57, " ");
        builder.AddContent(58, CrimeCashPoolInfo.TokenSymbol);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n        ");

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "d-flex justify-content-between border_bottom");
        builder.AddAttribute(62, ScopeId);
        builder.AddMarkupContent(63, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-4ug7ls0q3b>total supply</p>\n            ");
        builder.OpenElement(64, "p");
        builder.AddAttribute(65, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
        builder.AddAttribute(66, ScopeId);
        builder.AddContent(67, $"{CrimeCashPoolInfo.MarketCap.ToDecimal(CrimeCashPoolInfo.Decimals):#,##0.##}");
        builder.AddContent(68, " ");
        builder.AddContent(69, CrimeCashPoolInfo.TokenSymbol);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(70, "\n        ");

        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "d-flex justify-content-between border_bottom");
        builder.AddAttribute(73, ScopeId);
        builder.AddMarkupContent(74, "<p class=\"text-white text-barlow-condensed text-staking-crimecash\" b-4ug7ls0q3b>staking users</p>\n            ");
        builder.OpenElement(75, "p");
        builder.AddAttribute(76, "class", "text-white text-saria-condensed text-staking-crimecash-numbers");
        builder.AddAttribute(77, ScopeId);
        builder.AddContent(78, CrimeCashPoolInfo.StakingUsers);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(79, "\n        ");

        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "flex-row mt-mb-10 transaction-wrapper");
        builder.AddAttribute(82, ScopeId);

        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "amount-wrapper");
        builder.AddAttribute(85, "style", "z-index: 1");
        builder.AddAttribute(86, ScopeId);
        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "flex-row h-50");
        builder.AddAttribute(89, ScopeId);
        builder.OpenElement(90, "span");
        builder.AddAttribute(91, "class", "hover-text-orange p-10 half-button-elem");
        builder.AddAttribute(92, "type", "button");
        // Each shortcut button passes a fraction of _userStake, so the result depends on the
        // balance loaded at initialisation or after the last stake.
        builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentStake(0.5m)));
        builder.AddAttribute(94, ScopeId);
        builder.AddMarkupContent(95, "\n                        50%\n                    ");
        builder.CloseElement();
        builder.AddMarkupContent(96, "\n                    ");
        builder.OpenElement(97, "span");
        builder.AddAttribute(98, "class", "hover-text-orange p-10 w-50");
        builder.AddAttribute(99, "type", "button");
        builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentStake(0.25m)));
        builder.AddAttribute(101, ScopeId);
        builder.AddMarkupContent(102, "\n                        25%\n                    ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(103, "\n                ");
        builder.OpenElement(104, "div");
        builder.AddAttribute(105, "class", "hover-text-orange flex-row p-10 max-button-elem");
        builder.AddAttribute(106, "type", "button");
        builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxCashStake(_userStake)));
        builder.AddAttribute(108, ScopeId);
        builder.AddMarkupContent(109, "<span b-4ug7ls0q3b>MAX</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(110, "\n            ");

        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "w-100 text-align-center vertical-align-middle");
        builder.AddAttribute(113, ScopeId);
        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "flex-row h-50 align-items-center");
        builder.AddAttribute(116, ScopeId);
        builder.AddMarkupContent(117, "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-4ug7ls0q3b>\n                        cash to stake\n                    </span>\n                    ");
        builder.OpenElement(118, "span");
        builder.AddAttribute(119, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
        builder.AddAttribute(120, ScopeId);
        builder.AddContent(121, $"{_userStake:#,##0.##} CCASH");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(122, "\n                ");
        builder.OpenElement(123, "div");
        builder.AddAttribute(124, "class", "input-group h-50 vertical-align-middle align-items-center");
        builder.AddAttribute(125, ScopeId);
        builder.OpenElement(126, "input");
        builder.AddAttribute(127, "type", "number");
        builder.AddAttribute(128, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
        builder.AddAttribute(129, "placeholder", "");
        builder.AddAttribute(130, "style", "z-index: 0;");
        builder.AddAttribute(131, "min", "0");
        // Formats with the invariant culture so the number input always gets a dot as decimal
        // separator, whatever the browser locale.
        builder.AddAttribute(132, "value", BindConverter.FormatValue(UserSendCashToPool, CultureInfo.InvariantCulture));
        // Two-way binding by hand: each keystroke is parsed as a decimal and goes through the
        // UserSendCashToPool setter, which recomputes the button state.
        builder.AddAttribute(133, "oninput", EventCallback.Factory.CreateBinder(this,
            (decimal value) => UserSendCashToPool = value, UserSendCashToPool, CultureInfo.InvariantCulture));
        // Tells the renderer that the browser itself updates "value", so the diff does not
        // overwrite what the user is typing.
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(134, ScopeId);
        builder.CloseElement();
        builder.AddMarkupContent(135, "\n                    ");
        builder.OpenElement(136, "button");
        builder.AddAttribute(137, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
        builder.AddAttribute(138, "type", "button");
        builder.AddAttribute(139, "style", "z-index: 1;");
        // The amount is read when the button is clicked, not when the tree is built, so it is
        // whatever value is current at that moment.
        builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnStakeBtnClicked(UserSendCashToPool)));
        builder.AddAttribute(141, "disabled", _isBtnStakeAvailable);
        builder.AddAttribute(142, ScopeId);
        builder.AddMarkupContent(143, "\n                        stake ccash\n                        <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-4ug7ls0q3b>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(144, "\n    ");
        builder.AddMarkupContent(145, "<div class=\"d-none d-xl-block col-xl-6 text-center align-self-center\" b-4ug7ls0q3b><img alt=\"union\" src=\"/logo/Union.svg\" b-4ug7ls0q3b></div>");
    }

    /// <summary>
    /// Set percent to stake of a decimal percent.
    /// </summary>
    /// <param name="percent">A certain part of a whole number between 0 and 1.</param>
    private void SetPercentStake(decimal percent)
    {
        // With no balance the shortcuts do nothing and show no message, unlike MAX, which shows a
        // toast.
        if (_userStake <= decimal.Zero)
        {
            return;
        }

        // Example: _userStake 200 and percent 0.5 give 100, which the setter then checks against
        // the pool balance.
        _userStakeChanged = _userStake * percent;
        UserSendCashToPool = _userStakeChanged;
        StateHasChanged();
    }

    /// <summary>
    /// Set to stake a user's whole amount of CCash cash.
    /// </summary>
    /// <param name="userCCashStake">A user's whole amount of CCash currency.</param>
    private void SetMaxCashStake(decimal userCCashStake)
    {
        // A zero or negative balance shows an error toast and leaves the current amount unchanged.
        if (userCCashStake <= decimal.Zero)
        {
            ToastService.ShowError("Your Bank hasn't CCash currency.");
            return;
        }

        _userStakeChanged = userCCashStake;
        UserSendCashToPool = userCCashStake;
        StateHasChanged();
    }

    protected override async Task OnInitializedAsync()
    {
        // The loader stays shown until Initialize finishes.
        await Loader.WaitFor(Initialize(), true);
    }

    /// <summary>
    /// Reads the staked balance as a raw BigInteger; callers convert it with _ccashPrecision. It
    /// returns zero without a query when ServiceManager.CrimeCashGameService is null.
    /// </summary>
    private async Task<BigInteger> UserStakedCCash()
    {
        var userStakedCCash = BigInteger.Zero;
        // The gas price is fetched before the service check, so this node request happens even
        // when zero is returned.
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        if (ServiceManager.CrimeCashGameService is not null)
        {
            userStakedCCash = await ServiceManager.CrimeCashGamePoolsService.GetStakerBalanceQueryAsync(
                new GetStakerBalanceFunction
                {
                    Staker = AppState.CurrentAccountAddress,
                    FromAddress = AppState.CurrentAccountAddress,
                    RoundNumber = AppState.RoundNumber,
                    PoolIndex = 0,
                    GasPrice = gasPrice,
                });
        }

        return userStakedCCash;
    }

    private async Task Initialize()
    {
        // Leaving early keeps CrimeCashPoolInfo null, so the card renders only its placeholder and
        // never subscribes the tips handler.
        if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened)
        {
            return;
        }

        // StakeCrimeCashAmount and UserStakedCCash both use this instance, so they depend on
        // initialisation having reached this point.
        _web3 = await EthereumHostProvider.GetWeb3Async();

        CrimeCashPoolInfo = await FarmService.GetCrimeCashPool();
        TipsTogglerEventHandler += TipToggler;

        // Precision must be set before the staked amount below is converted, and OnStakeBtnClicked
        // uses it to turn decimal input back into a BigInteger.
        _ccashPrecision = CrimeCashPoolInfo.Decimals;
        _userStakedCCash = (await UserStakedCCash()).ToDecimal(_ccashPrecision);
        _userStake = CrimeCashPoolInfo.Balance.ToDecimal(CrimeCashPoolInfo.Decimals);
        _userStakeChanged = _userStake;
    }

    /// <summary>
    /// Validates the amount, runs the stake under the loader, then refreshes the pool and both
    /// balances so the card reflects the new on-chain state.
    /// </summary>
    private async Task OnStakeBtnClicked(decimal stakeAmount)
    {
        // Covers both an empty box and a negative entry, since the input's min attribute does not
        // stop typed values.
        if (stakeAmount <= decimal.Zero)
        {
            ToastService.ShowError("Not enough balance to do this.");
            return;
        }

        try
        {
            // Disables the button while the transaction is in flight, so repeated clicks do not
            // send a second stake.
            _isBtnStakeAvailable = true;
            // Converts the amount from token units into the contract's integer units using the
            // pool's precision.
            var amountInBigInt = stakeAmount.ToBigInteger(_ccashPrecision);
            await Loader.WaitFor(StakeCrimeCashAmount(CrimeCashPoolInfo, amountInBigInt), true);
            // Reloaded before the setter on the next lines runs, so the button check uses the
            // post-stake balance.
            CrimeCashPoolInfo = await FarmService.GetCrimeCashPool();
            _userStake = CrimeCashPoolInfo.Balance.ToDecimal(CrimeCashPoolInfo.Decimals);
            _userStakedCCash = (await UserStakedCCash()).ToDecimal(_ccashPrecision);
            
            // Resetting through the setter clears the box and re-evaluates the button against the
            // refreshed balance.
            UserSendCashToPool = decimal.Zero;
            StateHasChanged();
        }
        catch (Exception exception)
        {
            // Any failure in staking or refreshing is passed to the cascading Error component
            // instead of escaping the click handler.
            Error.ProcessError(exception);
        }
        finally
        {
            // Runs after success and failure alike and re-enables the button, overwriting the
            // value the setter computed during the reset.
            _isBtnStakeAvailable = false;
        }
    }

    /// <summary>
    /// Sends StakeCash with a freshly fetched gas price, waits for the mined receipt, and takes the
    /// staked amount from the decoded event rather than from the requested amount.
    /// </summary>
    private async Task StakeCrimeCashAmount(FarmStakingBlockInfo info, BigInteger amount)
    {
        Logger.LogInformation($"STAKING CRIME CASH: {amount}, {info.PoolIndex}");
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        
        // First() throws if the receipt holds no StakeCash event; that exception reaches
        // OnStakeBtnClicked through the awaited call.
        var stakeEvent = (await ServiceManager.CrimeCashGamePoolsService.StakeCashRequestAndWaitForReceiptAsync(
            new StakeCashFunction
            {
                Amount = amount,
                FromAddress = AppState.CurrentAccountAddress,
                PoolIndex = info.PoolIndex,
                GasPrice = gasPrice,
            })).DecodeAllEvents<StakeCashEventDTO>().First().Event;

        // update AppState for shop actions
        if (AppState.CurrentCrimer is not null && AppState.CurrentCrimer.Bank >= stakeEvent.Amount)
        {
            // The subtraction only happens when the bank covers the amount, so the cached value
            // never goes below zero; otherwise it is left as it was.
            AppState.CurrentCrimer.Bank -= stakeEvent.Amount;
        }

        Logger.Log(LogLevel.Debug, "Decoded stake event: ", stakeEvent.Amount, stakeEvent.Staker, stakeEvent.PoolIndex);
    }

    private bool IsTipsDisplayed { get; set; }

    public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

    /// <summary>
    /// Flips the flag and returns the new state; the assignment expression supplies the value
    /// passed to Task.FromResult.
    /// </summary>
    private Task<bool> TipToggler(MouseEventArgs eventArg) => Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);

    private string[] CurrentTipsForDashboardBalanceType(DashboardBalanceType type)
    {
        // Bank, Cash and GroupBalance each get their own tips, and any other value, including
        // Staking as used here, gets the single default tip about locked CCASH.
        string[] tipsForDashboardBalanceType = type switch
        {
            DashboardBalanceType.Bank => new[]
            {
                "Cash stored in a bank is protected by the bank.",
                "Other players can not loot your bank.",
                "You cannot loot other criminals’ bank.",
            },
            DashboardBalanceType.Cash => new[]
            {
                "You Cash Balance is the same as having money in your pocket. When another player attacks, he can potencially loot 10 - 50% of your current Cash Balance.",
                "You always can increase your defense level with an armor that can be found at the store.",
                "You can buy time-limited protection every day.",
            },
            DashboardBalanceType.GroupBalance => new[]
            {
                "You can claim your rewards only once a day. Your reward will be BURNED, if you forget to claim it.",
                "You cannot claim your reward the same day you staked your tokens.",
            },
            _ => new[]
            {
                "You can withdraw your LP tokens whenever you want, but CCASH tokens staked in the CCASH pool are NOT eligible for withdraw. They are locked forever.",
            },
        };

        // A new array is built on each call, so callers can change it without affecting later
        // renders.
        return tipsForDashboardBalanceType;
    }
}
