/*
 * Renders a dashboard card that lets the player move in-game cash between hand and bank through
 * blockchain transactions, and shows both balances and the number of transactions left for the
 * day. When the component initializes, it seeds the balances from the current player record in
 * shared app state and keeps them as decimals in local fields. Typing an amount, or clicking the
 * 50%, 25% or MAX controls, goes through the two amount properties, whose setters recompute
 * whether each move button is disabled. A move button converts the amount to a contract integer,
 * fetches a gas price and sends the transaction while the cascading loader waits on it. After that
 * it updates both the shared player record and the local balances and re-renders. A tips button on
 * the same card toggles its display through a delegate that initialization subscribes to.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Numerics;
using System.Text.Json;
using System.Threading.Tasks;
using BlazorPagination;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Domain.CrimeBankInteraction.ContractDefinition;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Enums;
using Domain.Extensions;
using Domain.GraphQl;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Client.Shared.Dashboard.Balance;

/// <summary>
/// The AppState and EthereumHostProvider members used below are not declared here and come from
/// StateDataChangeableBase. The DOM is built by hand in BuildRenderTree rather than from markup.
/// </summary>
public class GameTransactionComponent : StateDataChangeableBase
{
    /// <summary>
    /// Added as a bare attribute to each element and also written inline in the static markup
    /// strings, so scoped styles match every element this card renders; the two copies must stay
    /// identical.
    /// </summary>
    private const string ScopeAttribute = "b-rl0nngxv5g";

    /// <summary>
    /// Cascaded from an ancestor. Both send methods await their transaction through it inside their
    /// try blocks, so the card must sit inside a Loader for a move to reach its balance updates.
    /// </summary>
    [CascadingParameter] public Loader Loader { get; set; }
    [Parameter] public string LinkName { get; set; }
    [Inject] private SubgraphQueryService _subgraphQueryService { get; set; }

    [Inject] private ServiceManager ServiceManager { get; set; }

    /// <summary>
    /// Number of decimal places used when converting between displayed decimals and contract
    /// integers; with 2, an amount of 12.34 becomes 1234 on the contract side.
    /// </summary>
    private byte _cashPrecision = 2;
    /// <summary>
    /// Both flags start disabled and change only in the setters of the two amount properties.
    /// </summary>
    private bool _isMoveToCashButtonDisabled = true;
    private bool _isMoveToBankButtonDisabled = true;
    /// <summary>
    /// Set in OnInitializedAsync and used only to read gas prices, so the send methods rely on
    /// initialization having completed.
    /// </summary>
    private Web3 _web3;
    /// <summary>
    /// Displayed balances in whole units, seeded from the player record and then adjusted locally
    /// after each successful move rather than reloaded.
    /// </summary>
    private decimal _userCashInBank;
    private decimal _userCashInBankChanged;

    /// <summary>
    /// Backs the bank-to-hand input, and every write re-evaluates the move-to-cash button. Example:
    /// with 100 in bank, 150 disables it because it exceeds the balance, 40 enables it, and 0 or a
    /// negative value disables it.
    /// </summary>
    private decimal UserSendCashFromBankToHand
    {
        get => _userSendCashFromBankToHand;
        set
        {
            _userSendCashFromBankToHand = value;
            _userCashInBankChanged = value;
            _isMoveToCashButtonDisabled = UserSendCashFromBankToHand <= decimal.Zero ||
                                          _userCashInBank <= decimal.Zero ||
                                          UserSendCashFromBankToHand > _userCashInBank;
        }
    }

    private decimal _userSendCashFromBankToHand;
    private decimal _userCashInHand;
    private decimal _userCashInHandChanged;

    /// <summary>
    /// Counterpart of the bank-to-hand property for the opposite direction, checked against the
    /// cash-in-hand balance.
    /// </summary>
    private decimal UserSendCashFromHandToBank
    {
        get => _userSendCashFromHandToBank;
        set
        {
            _userSendCashFromHandToBank = value;
            _userCashInHandChanged = value;
            _isMoveToBankButtonDisabled = UserSendCashFromHandToBank <= decimal.Zero ||
                                          _userCashInHand <= decimal.Zero ||
                                          UserSendCashFromHandToBank > _userCashInHand;
        }
    }

    private decimal _userSendCashFromHandToBank;

    [Inject] private IToastService ToastService { get; set; }

    /// <summary>
    /// Flipped by TipToggler each time the tips button fires the toggle delegate.
    /// </summary>
    private bool IsTipsDisplayed { get; set; }

    /// <summary>
    /// Each sequence number marks a fixed position in the tree that Blazor's diffing compares
    /// between renders, so numbers must stay unique and ascending when elements are added or moved.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-12 col-xl-6 for_content wrapper");
        builder.AddAttribute(2, ScopeAttribute);
        builder.AddMarkupContent(3, "<img src=\"/img/gangsters.svg\" alt class=\"bg_gangsters\" b-rl0nngxv5g>\n    ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex header-wrapper");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddMarkupContent(7,
            "<div class=\"col-sm-12\" b-rl0nngxv5g><p class=\"text-white-title text-saria-condensed\" b-rl0nngxv5g>bank & cash transactions</p>\n            <p class=\"text-white text-barlow-condensed\" b-rl0nngxv5g>Every 24 hours you recieve 15 new bank transactions.</p></div>\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex d-sm-none col-2 text-white tips-button-wrapper");
        builder.AddAttribute(10, ScopeAttribute);
        builder.OpenComponent<TipsButtonComponent>(11);
        // The lambda reads the delegate field at click time, so it sees the TipToggler
        // subscription added in OnInitializedAsync; invoking the field while it is still null
        // would throw.
        builder.AddAttribute(12, "TipsTogglerEventHandler",
            new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
        // This card shows only the Bank tips.
        builder.AddAttribute(13, "TipsArray", CurrentTipsForDashboardBalanceType(DashboardBalanceType.Bank));
        builder.AddAttribute(14, "OverlayClass", "overlay-wrapper-dashboard");
        builder.AddAttribute(15, "StyleTipsModal", "margin-top: 3em; height: 30%;");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n    ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "d-flex justify-content-between");
        builder.AddAttribute(19, ScopeAttribute);
        builder.AddMarkupContent(20,
            "<span class=\"text-white text-saria-condensed text-naming-fileds\" b-rl0nngxv5g>transactions left for today</span>\n        ");
        builder.OpenElement(21, "span");
        builder.AddAttribute(22, "class", "text-end text-white text-saria-condensed text-naming-fileds");
        builder.AddAttribute(23, ScopeAttribute);
        builder.AddContent(24, "(");
        // Shows the daily transaction counter from app state, or zero when AppState is null.
        builder.AddContent(25, AppState?.CurrentTransactions ?? BigInteger.Zero);
        builder.AddContent(26, ")");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n    \n    ");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "flex-row mt-mb-10 transaction-wrapper");
        builder.AddAttribute(30, ScopeAttribute);
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "amount-wrapper");
        builder.AddAttribute(33, "style", "z-index: 1");
        builder.AddAttribute(34, ScopeAttribute);
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "flex-row h-50");
        builder.AddAttribute(37, ScopeAttribute);
        builder.OpenElement(38, "span");
        builder.AddAttribute(39, "class", "hover-text-orange p-10 half-button-elem");
        builder.AddAttribute(40, "type", "button");
        // The percentage buttons fill the bank-to-hand input with a share of the current bank
        // balance; see SetPercentBank.
        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentBank(0.5m)));
        builder.AddAttribute(42, ScopeAttribute);
        builder.AddMarkupContent(43, "\n                    50%\n                ");
        builder.CloseElement();
        builder.AddMarkupContent(44, "\n                ");
        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "class", "hover-text-orange p-10 w-50");
        builder.AddAttribute(47, "type", "button");
        builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentBank(0.25m)));
        builder.AddAttribute(49, ScopeAttribute);
        builder.AddMarkupContent(50, "\n                    25%\n                ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(51, "\n            ");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "hover-text-orange flex-row p-10 max-button-elem");
        builder.AddAttribute(54, "type", "button");
        // The lambda reads the bank balance field when clicked, so MAX uses the value current at
        // that moment.
        builder.AddAttribute(55, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxCashAvailableInBank(_userCashInBank)));
        builder.AddAttribute(56, ScopeAttribute);
        builder.AddMarkupContent(57, "<span b-rl0nngxv5g>MAX</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(58, "\n        ");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "w-100 text-align-center vertical-align-middle");
        builder.AddAttribute(61, ScopeAttribute);
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "flex-row h-50 align-items-center");
        builder.AddAttribute(64, ScopeAttribute);
        builder.AddMarkupContent(65,
            "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-rl0nngxv5g>Bank</span>\n                ");
        builder.OpenElement(66, "span");
        builder.AddAttribute(67, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
        builder.AddAttribute(68, ScopeAttribute);
        // The format groups thousands and keeps at most two decimals using the current culture, so
        // 1234.5 shows as 1,234.5 and 1234.567 shows as 1,234.57; only the display is rounded.
        builder.AddContent(69, $"{_userCashInBank:#,##0.##} CCASH");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(70, "\n            ");
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "input-group h-50 vertical-align-middle align-items-center");
        builder.AddAttribute(73, ScopeAttribute);
        builder.OpenElement(74, "input");
        builder.AddAttribute(75, "type", "number");
        builder.AddAttribute(76, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
        builder.AddAttribute(77, "placeholder", "");
        builder.AddAttribute(78, "style", "z-index: 0;");
        builder.AddAttribute(79, "min", "0");
        // Formatting and parsing both use the invariant culture, so the input always takes a
        // period as the decimal separator whatever the browser locale.
        builder.AddAttribute(80, "value",
            BindConverter.FormatValue(UserSendCashFromBankToHand, CultureInfo.InvariantCulture));
        // Binding on oninput runs the property setter on every keystroke, so the button's enabled
        // state follows the text as it is typed; SetUpdatesAttributeName tells the renderer that
        // this handler updates value.
        builder.AddAttribute(81, "oninput",
            EventCallback.Factory.CreateBinder(this, (decimal value) => UserSendCashFromBankToHand = value,
                UserSendCashFromBankToHand, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(82, ScopeAttribute);
        builder.CloseElement();
        builder.AddMarkupContent(83, "\n                ");
        builder.OpenElement(84, "button");
        builder.AddAttribute(85, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
        builder.AddAttribute(86, "type", "button");
        builder.AddAttribute(87, "style", "z-index: 1;");
        // The amount is read from the property at click time, not when the tree was rendered.
        builder.AddAttribute(88, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this,
                async () => await SendBankCashToHand(UserSendCashFromBankToHand)));
        // Disabled when no transactions remain today or when the setter's checks failed; both
        // conditions must pass for the button to be enabled.
        builder.AddAttribute(89, "disabled",
            (AppState?.CurrentTransactions ?? BigInteger.Zero) <= 0 || _isMoveToCashButtonDisabled);
        builder.AddAttribute(90, ScopeAttribute);
        builder.AddMarkupContent(91,
            "\n                    move to cash\n                    <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-rl0nngxv5g>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(92, "\n    ");

        // The hand-to-bank half repeats the layout above, wired to the hand balance,
        // SetPercentHand, SetMaxCashAvailableInHand and SendCashToBank.
        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "flex-row mt-mb-10 transaction-wrapper");
        builder.AddAttribute(95, ScopeAttribute);
        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "class", "amount-wrapper");
        builder.AddAttribute(98, "style", "z-index: 1");
        builder.AddAttribute(99, ScopeAttribute);
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "flex-row h-50");
        builder.AddAttribute(102, ScopeAttribute);
        builder.OpenElement(103, "span");
        builder.AddAttribute(104, "class", "hover-text-orange p-10 half-button-elem");
        builder.AddAttribute(105, "type", "button");
        builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentHand(0.5m)));
        builder.AddAttribute(107, ScopeAttribute);
        builder.AddMarkupContent(108, "\n                    50%\n                ");
        builder.CloseElement();
        builder.AddMarkupContent(109, "\n                ");
        builder.OpenElement(110, "span");
        builder.AddAttribute(111, "class", "hover-text-orange p-10 w-50");
        builder.AddAttribute(112, "type", "button");
        builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPercentHand(0.25m)));
        builder.AddAttribute(114, ScopeAttribute);
        builder.AddMarkupContent(115, "\n                    25%\n                ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(116, "\n            ");
        builder.OpenElement(117, "div");
        builder.AddAttribute(118, "class", "hover-text-orange flex-row p-10 max-button-elem");
        builder.AddAttribute(119, "type", "button");
        builder.AddAttribute(120, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMaxCashAvailableInHand(_userCashInHand)));
        builder.AddAttribute(121, ScopeAttribute);
        builder.AddMarkupContent(122, "<span b-rl0nngxv5g>MAX</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(123, "\n        ");
        builder.OpenElement(124, "div");
        builder.AddAttribute(125, "class", "w-100 text-align-center vertical-align-middle");
        builder.AddAttribute(126, ScopeAttribute);
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "class", "flex-row h-50 align-items-center");
        builder.AddAttribute(129, ScopeAttribute);
        builder.AddMarkupContent(130,
            "<span class=\"flex-fill text-white text-saria-condensed text-naming-fileds\" b-rl0nngxv5g>Cash</span>\n                ");
        builder.OpenElement(131, "span");
        builder.AddAttribute(132, "class", "text-white text-saria-condensed text-naming-fileds amount-move");
        builder.AddAttribute(133, ScopeAttribute);
        builder.AddContent(134, $"{_userCashInHand:#,##0.##} CCASH");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(135, "\n            ");
        builder.OpenElement(136, "div");
        builder.AddAttribute(137, "class", "input-group h-50 vertical-align-middle align-items-center");
        builder.AddAttribute(138, ScopeAttribute);
        builder.OpenElement(139, "input");
        builder.AddAttribute(140, "type", "number");
        builder.AddAttribute(141, "class", "form-control input-interaction text-center h-100 margin-left-minus-15px");
        builder.AddAttribute(142, "placeholder", "");
        builder.AddAttribute(143, "style", "z-index: 0;");
        builder.AddAttribute(144, "min", "0");
        builder.AddAttribute(145, "value",
            BindConverter.FormatValue(UserSendCashFromHandToBank, CultureInfo.InvariantCulture));
        builder.AddAttribute(146, "oninput",
            EventCallback.Factory.CreateBinder(this, (decimal value) => UserSendCashFromHandToBank = value,
                UserSendCashFromHandToBank, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(147, ScopeAttribute);
        builder.CloseElement();
        builder.AddMarkupContent(148, "\n                ");
        builder.OpenElement(149, "button");
        builder.AddAttribute(150, "class", "btn btn-move btn-interaction text-barlow-condensed btn-text");
        builder.AddAttribute(151, "type", "button");
        builder.AddAttribute(152, "style", "z-index: 1;");
        builder.AddAttribute(153, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this,
                async () => await SendCashToBank(UserSendCashFromHandToBank)));
        builder.AddAttribute(154, "disabled",
            (AppState?.CurrentTransactions ?? BigInteger.Zero) <= 0 || _isMoveToBankButtonDisabled);
        builder.AddAttribute(155, ScopeAttribute);
        builder.AddMarkupContent(156,
            "\n                    move to bank\n                    <img alt=\"fingerprint\" class=\"finger-print\" src=\"/icons/fingerprint.svg\" b-rl0nngxv5g>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(157, "\n");
        // Decorative logo column, shown on extra-large screens by its classes.
        builder.AddMarkupContent(158,
            "<div class=\"col-xl-6 d-none d-xl-block text-center align-self-center\" b-rl0nngxv5g><img alt=\"union\" src=\"/logo/Union.svg\" b-rl0nngxv5g></div>");
    }

    /// <summary>
    /// The subgraph metadata query runs first, so if it throws, initialization stops before Web3 is
    /// obtained or any balances are seeded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var meta = await _subgraphQueryService.GetMeta();
        Console.WriteLine(meta.Block.Number);

        _web3 = await EthereumHostProvider.GetWeb3Async();

        // Without a current player record both balances stay at zero, so the percentage and MAX
        // controls only show the not-available toast.
        if (AppState.CurrentCrimer is not null)
        {
            _userCashInHand = AppState.CurrentCrimer.Cash.ToDecimal(_cashPrecision);
            _userCashInBank = AppState.CurrentCrimer.Bank.ToDecimal(_cashPrecision);
        }

        _userCashInHandChanged = _userCashInHand;
        _userCashInBankChanged = _userCashInBank;

        // Must happen before the tips button is used, because the render lambda invokes this
        // delegate directly.
        TipsTogglerEventHandler += TipToggler;

        // Requests a render with the seeded balances once the awaits above have completed.
        StateHasChanged();
    }

    /// <summary>
    /// Moves an amount from hand to bank. A zero or negative amount shows a toast and returns
    /// before any network call. Any exception thrown inside the try block, including one from the
    /// gas price request or the awaited transaction, ends in the rejection toast and skips the
    /// remaining updates.
    /// </summary>
    private async Task SendCashToBank(decimal amount)
    {
        if (IsAmountLowOrEqualZero(amount))
            return;

        // Computed before the try block with the card's precision; for example, 12.5 becomes 1250.
        BigInteger sendAmount = TransformAmountToValidForContract(amount);

        try
        {
            // A gas price is fetched from the node for each send and attached to the function
            // message.
            HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

            if (ServiceManager.CrimeBankInteractionService is not null)
            {
                // Awaiting the loader-wrapped call holds the steps below until a receipt is
                // returned, so the balance updates run only after the transaction call completes
                // without throwing.
                await Loader.WaitFor(ServiceManager.CrimeBankInteractionService.MoveToBankRequestAndWaitForReceiptAsync(
                    new MoveToBankFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        Amount = sendAmount,
                        GasPrice = gasPrice
                    }), true);
            }

            if (AppState.CurrentCrimer is not null)
            {
                // The shared player record holds contract-scale integers, so it is adjusted with
                // the same conversion as the sent amount; other components watching AppState are
                // told through InvokeStateUpdate below.
                AppState.CurrentCrimer.Bank += Web3.Convert.ToWei(amount,
                    _cashPrecision);
                AppState.CurrentCrimer.Cash -= Web3.Convert.ToWei(amount,
                    _cashPrecision);
            }

            // Assigning through the property also resets the input and disables the move-to-bank
            // button, since zero fails its check.
            UserSendCashFromHandToBank = decimal.Zero;
            // Decremented only while positive, so the local counter never drops below zero.
            if (AppState.CurrentTransactions > 0)
                AppState.CurrentTransactions--;

            AppState.InvokeStateUpdate();

            // Cash in hand is reduced only when it covers the amount, so the local value cannot
            // turn negative; the bank side is always increased.
            if (_userCashInHand >= amount)
            {
                _userCashInHand -= amount;
            }

            _userCashInBank += amount;

            UserSendCashFromHandToBank = decimal.Zero;

            StateHasChanged();
        }
        catch
        {
            // The same message is shown for every exception type caught here.
            ToastService.ShowError("Transaction was rejected");
        }
    }

    /// <summary>
    /// Counterpart of SendCashToBank for the bank-to-hand direction, with the same guard,
    /// conversion, waiting and error handling; the amount is added to cash and taken from bank.
    /// </summary>
    private async Task SendBankCashToHand(decimal amount)
    {
        if (IsAmountLowOrEqualZero(amount))
            return;

        BigInteger sendAmount = TransformAmountToValidForContract(amount);

        try
        {
            HexBigInteger gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

            if (ServiceManager.CrimeBankInteractionService is not null)
            {
                await Loader.WaitFor(ServiceManager.CrimeBankInteractionService.MoveToCashRequestAndWaitForReceiptAsync(
                    new MoveToCashFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        Amount = sendAmount,
                        GasPrice = gasPrice
                    }), true);
            }

            if (AppState.CurrentCrimer is not null)
            {
                AppState.CurrentCrimer.Cash += Web3.Convert.ToWei(amount,
                    _cashPrecision);
                AppState.CurrentCrimer.Bank -= Web3.Convert.ToWei(amount,
                    _cashPrecision);
            }

            // Same non-negative rule for the daily counter as in SendCashToBank.
            if (AppState.CurrentTransactions > 0)
                AppState.CurrentTransactions--;

            UserSendCashFromBankToHand = decimal.Zero;
            AppState.InvokeStateUpdate();

            _userCashInHand += amount;

            // Bank is reduced only when it covers the amount, the same rule SendCashToBank applies
            // to cash in hand.
            if (_userCashInBank >= amount)
            {
                _userCashInBank -= amount;
            }

            UserSendCashFromBankToHand = decimal.Zero;

            StateHasChanged();
        }
        catch
        {
            ToastService.ShowError("Transaction was rejected");
        }
    }

    /// <summary>
    /// Fills the bank-to-hand input with a fraction of the bank balance. With 200 in bank, 0.25
    /// gives 50, which passes the setter's checks and enables move-to-cash. With 0 in bank, the
    /// guard shows the toast and leaves the input unchanged.
    /// </summary>
    private void SetPercentBank(decimal percent)
    {
        if (IsAmountLowOrEqualZero(_userCashInBank)) return;

        _userCashInBankChanged = _userCashInBank * percent;
        UserSendCashFromBankToHand = _userCashInBankChanged;
        StateHasChanged();
    }

    /// <summary>
    /// Same as SetPercentBank, but for the hand balance and the hand-to-bank input.
    /// </summary>
    private void SetPercentHand(decimal percent)
    {
        if (IsAmountLowOrEqualZero(_userCashInHand)) return;

        _userCashInHandChanged = _userCashInHand * percent;
        UserSendCashFromHandToBank = _userCashInHandChanged;
        StateHasChanged();
    }

    /// <summary>
    /// Puts the whole bank balance into the input; the value equals the balance, so the setter's
    /// greater-than check passes and the button is enabled.
    /// </summary>
    private void SetMaxCashAvailableInBank(decimal cashInBank)
    {
        if (IsAmountLowOrEqualZero(cashInBank)) return;

        _userCashInBankChanged = cashInBank;
        UserSendCashFromBankToHand = cashInBank;
        StateHasChanged();
    }

    /// <summary>
    /// Same as SetMaxCashAvailableInBank, but for cash in hand and the hand-to-bank input.
    /// </summary>
    private void SetMaxCashAvailableInHand(decimal cashInHand)
    {
        if (IsAmountLowOrEqualZero(cashInHand)) return;

        _userCashInHandChanged = cashInHand;
        UserSendCashFromHandToBank = cashInHand;
        StateHasChanged();
    }

    /// <summary>
    /// Returns true for zero or negative amounts and shows an error toast as a side effect, so any
    /// caller that returns early on it has already notified the user.
    /// </summary>
    private bool IsAmountLowOrEqualZero(decimal amount)
    {
        if (amount <= decimal.Zero)
        {
            ToastService.ShowError("Not available amount.");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shifts a whole-unit decimal by _cashPrecision decimal places into the contract's integer, so
    /// 3.75 becomes 375.
    /// </summary>
    private BigInteger TransformAmountToValidForContract(decimal amount) =>
        Web3.Convert.ToWei(amount, _cashPrecision);

    /// <summary>
    /// Flips IsTipsDisplayed and returns the new value as an already completed task, matching the
    /// TipsToggled signature.
    /// </summary>
    private Task<bool> TipToggler(MouseEventArgs eventArg) =>
        Task.FromResult(this.IsTipsDisplayed = !this.IsTipsDisplayed);

    /// <summary>
    /// Returns the tip lines for a balance type; any value without its own arm falls to the last
    /// one. A new array is built on each call, and the render tree calls this on every render.
    /// </summary>
    private string[] CurrentTipsForDashboardBalanceType(DashboardBalanceType type) =>
        type switch
        {
            DashboardBalanceType.Bank =>
                new[]
                {
                    "Cash stored in a bank is protected by the bank.",
                    "Other players can not loot your bank.",
                    "You cannot loot other criminals’ bank."
                },
            DashboardBalanceType.CCashBalance =>
                new[]
                {
                    "You Cash Balance is the same as having money in your pocket. When another player attacks, he can potencially loot 10 - 50% of your current Cash Balance.",
                    "You always can increase your defense level with an armor that can be found at the store.",
                    "You can buy time-limited protection every day."
                },
            DashboardBalanceType.DailyRewards =>
                new[]
                {
                    "You can claim your rewards only once a day. Your reward will be BURNED, if you forget to claim it.",
                    "You cannot claim your reward the same day you staked your tokens.",
                },
            _ =>
                new[]
                {
                    "You can withdraw your LP tokens whenever you want, but CCASH tokens staked in the CCASH pool are NOT eligible for withdraw. They are locked forever.",
                }
        };

    /// <summary>
    /// Same shape as the Func passed to TipsButtonComponent, which wraps a call to this delegate.
    /// </summary>
    public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

    /// <summary>
    /// Public multicast field that OnInitializedAsync subscribes TipToggler to; with several
    /// handlers attached, invoking it would return only the last handler's result.
    /// </summary>
    public TipsToggled TipsTogglerEventHandler;
}
