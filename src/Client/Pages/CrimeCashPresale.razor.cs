/*
 * Renders a token presale page and drives its purchase and claim flow against an on-chain presale
 * contract through the injected ServiceManager. Initialize runs once after first load: it
 * snapshots the current Unix time, reads the fixed sale parameters and then the per-user figures,
 * derives the sale dates and remaining-time countdowns, and starts one-second timers that tick
 * those countdowns down. BuildRenderTree reads only the fields that Initialize and the two Load
 * methods fill, so nothing but the wallet prompt is drawn until _isComponentLoaded is set. The buy
 * and claim handlers send transactions and then reload the per-user figures. An account change
 * does the same reload through OnAppStateChange.
 */
using Blazored.Toast.Services;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Domain.CrimeCashPresale.ContractDefinition;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Web3;
using System.Globalization;
using Blazored.Modal.Services;
using Client.Services.WalletService;
using Nethereum.Web3.Accounts;
namespace Client.Pages;

[Layout(typeof(AppLayoutWithNavbarInfo))]
[Route("/crimecashpresale")]
public class CrimeCashPresale : StateDataChangeableBase
{
    [Inject]
    private IWalletService WalletService { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private IToastService ToastService { get; set; } = null!;

    [Inject]
    private IEthereumHostProvider MetamaskHostProvider { get; set; } = null!;
    [Inject]
    private ILogger Logger { get; set; } = null!;
    [Inject]
    private ServiceManager ServiceManager { get; set; } = null!;
    private const int UsdtDecimals = 6;
    private const int TokenDecimals = 2;
    /// <summary>
    /// Scoping attribute added to every element and markup fragment so that the page's scoped
    /// stylesheet selectors match the hand-built render tree.
    /// </summary>
    private const string CssScope = "b-szstqycz3l";
    /// <summary>
    /// Unix epoch, used as the zero point of each countdown. A remaining duration of N seconds is
    /// stored as the date N seconds after this instant, so "later than this" means time is still
    /// left.
    /// </summary>
    private readonly DateTimeOffset _defaultDateTimeOffset = new(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Each timer fires every 1000 ms and moves one countdown down by one second. They are started
    /// and subscribed only in Initialize.
    /// </summary>
    private readonly System.Timers.Timer _timerStart = new(1000);
    private readonly System.Timers.Timer _timerEnd = new(1000);
    private readonly System.Timers.Timer _timerPause = new(1000);
    private bool _showUserInvestment;
    private bool _isComponentLoaded;
    /// <summary>
    /// Unix-seconds snapshot taken in Initialize and not advanced by the timers. The button and tab
    /// choices in BuildRenderTree therefore reflect the time of the last Initialize run.
    /// </summary>
    private ulong _currentTimeStamp;
    /// <summary>
    /// Sale start in Unix seconds. The sale duration and the pause before claiming follow it, both
    /// in seconds, so the sale ends at start+duration and claiming opens at start+duration+pause.
    /// </summary>
    private ulong _presaleTimeStart;
    private ulong _presaleDuration;
    private ulong _presalePauseDuration;
    /// <summary>
    /// The stablecoin amount typed by the user, starting at 100. It is set through StableCoinAmount
    /// so that TokenAmount stays in step.
    /// </summary>
    private decimal _stableCoinAmount = 100;
    /// <summary>
    /// Absolute sale dates. The three fields below hold the remaining time to each date, encoded as
    /// offsets from the epoch, or a copy of the absolute date once that moment has passed.
    /// </summary>
    private DateTimeOffset _presaleStartDateTimeOffset;
    private DateTimeOffset _presaleEndDateTimeOffset;
    private DateTimeOffset _presalePauseDateTimeOffset;
    private DateTimeOffset _startDateTimeOffset;
    private DateTimeOffset _endDateTimeOffset;
    private DateTimeOffset _pauseDateTimeOffset;
    private Web3 _web3 = null!;
    /// <summary>
    /// Per-purchase limits and the unit price, read once in LoadInitialInfoData. Token amounts use
    /// TokenDecimals and stablecoin amounts use UsdtDecimals.
    /// </summary>
    private decimal _minTokenAmount;
    private decimal _maxTokenAmount;
    private decimal _pricePerTokenInStable;
    private decimal _minStableAmount;
    private decimal _maxStableAmount;
    /// <summary>
    /// Sold supply, the sold percentage and the user's bought token total are refreshed by
    /// LoadUpdatedInfoData after every buy, claim or account change. The total supply is read only
    /// once.
    /// </summary>
    private decimal _totalSupply;
    private decimal _soldSupply;
    private decimal _percentageSoldSupply;
    private decimal _totalUserAmount;
    private decimal StableCoinAmount
    {
        get => _stableCoinAmount;
        // Each assignment recomputes the token quote, for example 100 stablecoin at a price of 0.5
        // gives 200 tokens. While the price is still zero, before loading, it divides by 1
        // instead, so the quote equals the stablecoin amount.
        set
        {
            _stableCoinAmount = value;
            TokenAmount = _stableCoinAmount / (_pricePerTokenInStable == default ? 1 : _pricePerTokenInStable);
        }
    }

    private decimal TokenAmount { get; set; }

    [CascadingParameter] public Loader Loader { get; set; } = null!;

    /// <summary>
    /// Builds the page by hand. Every helper call is wrapped in OpenRegion/CloseRegion so the
    /// helper can restart its sequence numbers at 0 without clashing with the numbers used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With neither the back-wallet client nor a browser wallet available, only the wallet
        // prompt component is drawn. OnInitializedAsync skips loading in the same case.
        if (!AppState.IsBackWalletClient && !AppState.IsMetamaskAvailable)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-center");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<Client.Shared.Metamask>(3);
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // Nothing is drawn until Initialize has finished, which keeps zeroed fields and default
        // dates off the screen.
        if (!_isComponentLoaded)
            return;

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "ido");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "container pb-5");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "ido-wrapper row");
        builder.AddAttribute(12, CssScope);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-lg-5 col-md-12");
        builder.AddAttribute(15, "style", "position: relative;");
        builder.AddAttribute(16, CssScope);
        builder.AddMarkupContent(17, $"<h2 class=\"ido-title\" {CssScope}>PRESALE</h2>\n<img alt=\"blood\" class=\"ido-title-background\" src=\"/img/red-spot.svg\" {CssScope}>\n");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "ido-text-wrapper");
        builder.AddAttribute(20, CssScope);
        builder.AddMarkupContent(21, $"<div class=\"ido-text-header\" {CssScope}><span {CssScope}>announced</span>\n<span {CssScope}>USDC</span></div>\n");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "ido-text-main");
        builder.AddAttribute(24, CssScope);
        builder.OpenElement(25, "p");
        builder.AddAttribute(26, CssScope);
        builder.AddMarkupContent(27, "\nWelcome to the Crime Cash Presale!\nIt is a dangerous place for all visitors!\n");
        builder.OpenRegion(28);
        BuildAmountLine(builder, "Min", _minStableAmount, _minTokenAmount, "white-space:nowrap;");
        builder.CloseRegion();
        builder.AddMarkupContent(29, $"\n<br {CssScope}>\n");
        builder.OpenRegion(30);
        BuildAmountLine(builder, "Max", _maxStableAmount, _maxTokenAmount, null);
        builder.CloseRegion();
        builder.CloseElement();
        builder.CloseElement();

        // The start countdown is shown only while both the start and end offsets still hold
        // remaining time. Once Initialize or the timers replace an offset with its absolute date,
        // the status line shows that date instead.
        if (_startDateTimeOffset != _presaleStartDateTimeOffset && _endDateTimeOffset != _presaleEndDateTimeOffset)
        {
            builder.OpenRegion(31);
            BuildCountdown(builder, "PRESALE STARTS IN", _startDateTimeOffset);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(32);
            BuildStatus(builder, "All users are able to buy", _startDateTimeOffset);
            builder.CloseRegion();
        }

        if (_endDateTimeOffset != _presaleEndDateTimeOffset)
        {
            builder.OpenRegion(33);
            BuildCountdown(builder, "ENDS IN", _endDateTimeOffset);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(34);
            BuildStatus(builder, "Presale is finished", _endDateTimeOffset);
            builder.CloseRegion();
        }

        // Same pattern for the claim opening: a countdown while time remains, otherwise the
        // absolute claim date with a "Claim is available" label.
        if (_pauseDateTimeOffset != _presalePauseDateTimeOffset)
        {
            builder.OpenRegion(35);
            BuildCountdown(builder, "CLAIM AVAILABLE IN", _pauseDateTimeOffset);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(36);
            BuildStatus(builder, "Claim is available", _pauseDateTimeOffset);
            builder.CloseRegion();
        }

        builder.AddMarkupContent(37, $"<p class=\"ido-starts-in\" {CssScope}>Enter your <b {CssScope}>USDC</b> value:</p>\n");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "ido-input-area");
        builder.AddAttribute(40, CssScope);
        builder.OpenElement(41, "input");
        builder.AddAttribute(42, "class", "crime-input");
        builder.AddAttribute(43, "type", "number");
        builder.AddAttribute(44, "min", "0.001");
        builder.AddAttribute(45, "max", "50");
        builder.AddAttribute(46, "step", "0.001");
        builder.AddAttribute(47, "placeholder", "Your preferred investment (USDC)");
        // Two-way binding written out by hand: the value is formatted with the invariant culture,
        // each input event parses back into StableCoinAmount through its setter, and
        // SetUpdatesAttributeName lets the renderer treat "value" as changed by the browser.
        builder.AddAttribute(48, "value", BindConverter.FormatValue(StableCoinAmount, CultureInfo.InvariantCulture));
        builder.AddAttribute(49, "oninput", EventCallback.Factory.CreateBinder(this, new Action<decimal>(value => StableCoinAmount = value), StableCoinAmount, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(50, CssScope);
        builder.CloseElement();

        // Chooses the action from the snapshot time. Before the start a "not started" label shows,
        // and during the sale window a buy button shows. After the claim pause, users who bought
        // anything get a claim button. Anything else gets the finished label, which includes the
        // pause between end and claim opening.
        if (_currentTimeStamp < _presaleTimeStart)
        {
            builder.AddMarkupContent(51, $"<span class=\"btn ido-btn-didnt-whitelisted\" {CssScope}>PRESALE IS NOT STARTED</span>");
        }
        else if (_currentTimeStamp > _presaleTimeStart && _currentTimeStamp <= _presaleTimeStart + _presaleDuration)
        {
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "btn ido-btn");
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BuyOnClick));
            builder.AddAttribute(55, CssScope);
            builder.AddMarkupContent(56, "\nBUY\n");
            builder.CloseElement();
        }
        else if (_currentTimeStamp > _presaleTimeStart + _presaleDuration + _presalePauseDuration && _totalUserAmount > 0)
        {
            builder.OpenElement(57, "button");
            builder.AddAttribute(58, "class", "btn ido-btn");
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClaimOnClick));
            builder.AddAttribute(60, CssScope);
            builder.AddMarkupContent(61, "\nCLAIM EVERYTHING\n");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(62, $"<span class=\"btn ido-btn-didnt-whitelisted\" {CssScope}>\nPRESALE IS FINISHED\n</span>");
        }
        builder.CloseElement();

        builder.AddMarkupContent(63, "\n");
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "ido-input-area");
        builder.AddAttribute(66, CssScope);
        builder.OpenElement(67, "span");
        builder.AddAttribute(68, "class", "crime-receive-span");
        builder.AddAttribute(69, "value", BindConverter.FormatValue(TokenAmount));
        builder.AddAttribute(70, "oninput", EventCallback.Factory.CreateBinder(this, new Action<decimal>(value => TokenAmount = value), TokenAmount));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(71, CssScope);
        builder.OpenElement(72, "b");
        builder.AddAttribute(73, "class", "text-orange");
        builder.AddAttribute(74, CssScope);
        builder.AddContent(75, string.IsNullOrEmpty(StableCoinAmount.ToString(CultureInfo.InvariantCulture)) ? "0" : $"{StableCoinAmount:0.000}");
        builder.CloseElement();
        builder.AddMarkupContent(76, " USDC =\n");
        builder.OpenElement(77, "b");
        builder.AddAttribute(78, "class", "text-orange");
        builder.AddAttribute(79, CssScope);
        builder.AddContent(80, string.IsNullOrEmpty(TokenAmount.ToString(CultureInfo.InvariantCulture)) ? "0" : $"{TokenAmount:0.000}");
        builder.CloseElement();
        builder.AddMarkupContent(81, " CCASH\n");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(82, "\n");
        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "col-lg-7 col-md-12");
        builder.AddAttribute(85, CssScope);
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "ido-crimebank-account");
        builder.AddAttribute(88, CssScope);
        builder.OpenRegion(89);
        BuildDateInfo(builder, "Starts", " starts at ", _presaleStartDateTimeOffset);
        builder.CloseRegion();
        builder.AddMarkupContent(90, $"\n<hr class=\"ido-line\" {CssScope}>\n");
        builder.OpenRegion(91);
        BuildDateInfo(builder, "Ends", " at ", _presaleEndDateTimeOffset);
        builder.CloseRegion();
        builder.AddMarkupContent(92, $"\n<hr class=\"ido-line\" {CssScope}>\n");
        builder.OpenRegion(93);
        BuildDateInfo(builder, "Claim", " available at ", _presalePauseDateTimeOffset);
        builder.CloseRegion();
        builder.AddMarkupContent(94, $"\n<hr class=\"ido-line\" {CssScope}>\n");
        builder.AddMarkupContent(95, $"<span {CssScope}>Progress</span>\n<br {CssScope}>\n");
        builder.OpenElement(96, "progress");
        builder.AddAttribute(97, "class", "ido-progress");
        builder.AddAttribute(98, "max", "100");
        // The progress bar's value is the percentage computed in LoadUpdatedInfoData. The
        // right-hand figures convert sold and total token supply into stablecoin using the unit
        // price.
        builder.AddAttribute(99, "value", _percentageSoldSupply.ToString(CultureInfo.InvariantCulture));
        builder.AddAttribute(100, CssScope);
        builder.AddContent(101, _percentageSoldSupply.ToString(CultureInfo.InvariantCulture));
        builder.CloseElement();
        builder.AddMarkupContent(102, "\n");
        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "ido-progress-bar d-flex justify-content-between");
        builder.AddAttribute(105, CssScope);
        builder.OpenElement(106, "span");
        builder.AddAttribute(107, CssScope);
        builder.AddContent(108, $"{_percentageSoldSupply:0.00}");
        builder.AddContent(109, "%");
        builder.CloseElement();
        builder.AddMarkupContent(110, "\n");
        builder.OpenElement(111, "span");
        builder.AddAttribute(112, CssScope);
        builder.AddContent(113, $"{_soldSupply * _pricePerTokenInStable:0.00}");
        builder.AddContent(114, "/");
        builder.AddContent(115, _totalSupply * _pricePerTokenInStable);
        builder.AddContent(116, " USDC");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(117, "\n");
        builder.OpenElement(118, "div");
        builder.AddAttribute(119, "class", "row d-flex flex-column");
        builder.AddAttribute(120, CssScope);
        builder.OpenElement(121, "div");
        builder.AddAttribute(122, "class", "btn-group");
        builder.AddAttribute(123, CssScope);
        builder.OpenElement(124, "button");
        builder.AddAttribute(125, "type", "button");
        builder.AddAttribute(126, "class", "btn btn-border-orange " + (!_showUserInvestment ? "active" : string.Empty));
        builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowProjectDetails));
        builder.AddAttribute(128, CssScope);
        builder.AddMarkupContent(129, "\nProject Details\n");
        builder.CloseElement();
        // The user-investment tab appears while the claim window has not yet opened, or at any
        // time for a user who holds bought tokens.
        if (_totalUserAmount > 0 || _currentTimeStamp < _presaleTimeStart + _presaleDuration + _presalePauseDuration)
        {
            builder.OpenElement(130, "button");
            builder.AddAttribute(131, "type", "button");
            builder.AddAttribute(132, "class", "btn btn-border-orange " + (!_showUserInvestment ? string.Empty : "active"));
            builder.AddAttribute(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowUserInvestments));
            builder.AddAttribute(134, CssScope);
            builder.AddMarkupContent(135, "\nYour investment\n");
            builder.CloseElement();
        }
        builder.CloseElement();

        // The first branch draws the project details as a wide table and a pair of narrow tables
        // for mobile. The second draws the user's deposit and expected claim, where the deposit is
        // bought tokens times the unit price, for example 200 tokens at 0.5 gives 100.
        if (!_showUserInvestment)
        {
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "ido-table-wrapper");
            builder.AddAttribute(138, CssScope);
            builder.OpenElement(139, "table");
            builder.AddAttribute(140, "class", "ido-table");
            builder.AddAttribute(141, CssScope);
            builder.AddMarkupContent(142, $"<tr class=\"ido-table-row\" {CssScope}><th colspan=\"2\" {CssScope}>Pool Information</th>\n<th colspan=\"2\" {CssScope}>Token Information </th></tr>\n");
            builder.OpenRegion(143);
            // The wide table packs the token-information cells into the same row through
            // extraCells, so pool and token data sit side by side.
            BuildTableRow(builder, "Round Opens", _presaleStartDateTimeOffset.UtcDateTime.ToString(),
                $"\n\n<td {CssScope}>Name</td>\n<td {CssScope}>CRIME CASH</td>");
            builder.CloseRegion();
            builder.AddMarkupContent(144, "\n");
            builder.OpenRegion(145);
            BuildTableRow(builder, "Round Closes", _presaleEndDateTimeOffset.UtcDateTime.ToString(),
                $"\n\n<td {CssScope}>Token Symbol</td>\n<td {CssScope}>CCASH</td>");
            builder.CloseRegion();
            builder.AddMarkupContent(146, "\n");
            builder.OpenRegion(147);
            BuildTableRow(builder, "Swap Rate", $"{_minStableAmount} USDC = {_minTokenAmount} CCASH",
                $"\n\n<td {CssScope}>Vesting Information </td>\n<td {CssScope}>100% TGE</td>");
            builder.CloseRegion();
            builder.AddMarkupContent(148, "\n");
            builder.OpenRegion(149);
            BuildTableRow(builder, "Alocation Rate", $"Min. {_minStableAmount} USDC - Max {_maxStableAmount} USDC", null, true);
            builder.CloseRegion();
            builder.CloseElement();
            builder.AddMarkupContent(150, $"\n<img alt=\"earth\" class=\"ido-table-img\" src=\"img/earth-illustration.svg\" {CssScope}>");
            builder.CloseElement();

            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "ido-table-mobile-wrapper");
            builder.AddAttribute(153, CssScope);
            builder.OpenElement(154, "table");
            builder.AddAttribute(155, "class", "ido-table-mobile");
            builder.AddAttribute(156, CssScope);
            builder.AddMarkupContent(157, $"<tr class=\"ido-table-row\" {CssScope}><th colspan=\"2\" {CssScope}>Pool Information</th></tr>\n");
            builder.OpenRegion(158);
            BuildTableRow(builder, "Round Opens", _presaleStartDateTimeOffset.UtcDateTime.ToString(), null);
            builder.CloseRegion();
            builder.AddMarkupContent(159, "\n");
            builder.OpenRegion(160);
            BuildTableRow(builder, "Round Closes", _presaleEndDateTimeOffset.UtcDateTime.ToString(), null);
            builder.CloseRegion();
            builder.AddMarkupContent(161, "\n");
            builder.OpenRegion(162);
            BuildTableRow(builder, "Swap Rate", $"{_minStableAmount} USDC = {_minTokenAmount} CCASH", null);
            builder.CloseRegion();
            builder.AddMarkupContent(163, "\n");
            builder.OpenRegion(164);
            BuildTableRow(builder, "Alocation Rate", $"Min. {_minStableAmount} USDC - Max {_maxStableAmount} USDC", null, true);
            builder.CloseRegion();
            builder.CloseElement();
            // On mobile the token information is a separate static table written as one markup
            // block, because none of it depends on loaded data.
            builder.AddMarkupContent(165,
                $"\n\n<table class=\"ido-table-mobile\" {CssScope}><tr class=\"ido-table-row\" {CssScope}><th colspan=\"2\" {CssScope}>Token Information </th></tr>\n" +
                $"<tr class=\"ido-table-row\" {CssScope}><td {CssScope}>Name</td>\n<td {CssScope}>CRIME CASH</td></tr>\n" +
                $"<tr class=\"ido-table-row\" {CssScope}><td {CssScope}>Token Symbol</td>\n<td {CssScope}>CCASH</td></tr>\n" +
                $"<tr class=\"ido-table-row\" {CssScope}><td {CssScope}>Vesting Information </td>\n<td {CssScope}>100% TGE</td></tr></table>");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(166, "div");
            builder.AddAttribute(167, "class", "ido-table-wrapper");
            builder.AddAttribute(168, CssScope);
            builder.OpenElement(169, "table");
            builder.AddAttribute(170, "class", "ido-table");
            builder.AddAttribute(171, CssScope);
            builder.AddMarkupContent(172, $"<tr class=\"ido-table-row\" {CssScope}><th colspan=\"2\" {CssScope}>Total deposited amount </th>\n<th colspan=\"2\" {CssScope}>Expected claim amount </th></tr>\n");
            builder.OpenElement(173, "tr");
            builder.AddAttribute(174, "class", "ido-table-row");
            builder.AddAttribute(175, CssScope);
            builder.AddMarkupContent(176, $"<td {CssScope}>USDC</td>\n");
            builder.OpenElement(177, "td");
            builder.AddAttribute(178, CssScope);
            builder.AddContent(179, _totalUserAmount * _pricePerTokenInStable);
            builder.CloseElement();
            builder.AddMarkupContent(180, $"\n\n<td {CssScope}>CCASH</td>\n");
            builder.OpenElement(181, "td");
            builder.AddAttribute(182, CssScope);
            builder.AddContent(183, _totalUserAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(184, $"\n<img alt=\"earth\" class=\"ido-table-img\" src=\"img/earth-illustration.svg\" {CssScope}>");
            builder.CloseElement();

            builder.OpenElement(185, "div");
            builder.AddAttribute(186, "class", "ido-table-mobile-wrapper");
            builder.AddAttribute(187, CssScope);
            builder.OpenElement(188, "table");
            builder.AddAttribute(189, "class", "ido-table-mobile");
            builder.AddAttribute(190, CssScope);
            builder.AddMarkupContent(191, $"<tr class=\"ido-table-row\" {CssScope}><th colspan=\"2\" {CssScope}>Total deposited amount </th></tr>\n");
            builder.OpenRegion(192);
            BuildTableRow(builder, "USDC", (_totalUserAmount * _pricePerTokenInStable).ToString(), null);
            builder.CloseRegion();
            builder.CloseElement();
            builder.AddMarkupContent(193, "\n");
            builder.OpenElement(194, "table");
            builder.AddAttribute(195, "class", "ido-table-mobile");
            builder.AddAttribute(196, CssScope);
            builder.AddMarkupContent(197, $"<tr class=\"ido-table-row\" {CssScope}><th colspan=\"2\" {CssScope}>Expected claim amount </th></tr>\n");
            builder.OpenRegion(198);
            BuildTableRow(builder, "CCASH", _totalUserAmount.ToString(), null);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one "label amount - X stablecoin = Y tokens" line. The style attribute is emitted
    /// only when one is given, and sequence numbers stay fixed either way.
    /// </summary>
    private static void BuildAmountLine(RenderTreeBuilder builder, string label, decimal stableAmount, decimal tokenAmount, string? style)
    {
        builder.OpenElement(0, "span");
        if (style is not null)
            builder.AddAttribute(1, "style", style);
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<b class=\"text-orange\" {CssScope}> {label}</b> amount - ");
        builder.OpenElement(4, "b");
        builder.AddAttribute(5, "class", "text-orange");
        builder.AddAttribute(6, CssScope);
        builder.AddContent(7, stableAmount);
        builder.AddContent(8, " USDC");
        builder.CloseElement();
        builder.AddContent(9, " = ");
        builder.OpenElement(10, "b");
        builder.AddAttribute(11, "class", "text-orange");
        builder.AddAttribute(12, CssScope);
        builder.AddContent(13, tokenAmount);
        builder.AddContent(14, " CCASH");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows a remaining duration stored as an epoch-based date. Its day of the month minus one
    /// gives the whole days, because the epoch itself is day 1. For example, 90061 seconds is
    /// 1970-01-02 01:01:01, which shows 1 / 1 / 1 / 1.
    /// </summary>
    private static void BuildCountdown(RenderTreeBuilder builder, string title, DateTimeOffset remaining)
    {
        builder.AddMarkupContent(0, $"<span class=\"ido-starts-in\" {CssScope}>{title}</span>\n");
        builder.AddMarkupContent(1, $"<span class=\"ido-timer\" {CssScope}>DAY / HOUR / MINUTE / SECOND</span>\n");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "ido-private-round");
        builder.AddAttribute(4, CssScope);

        var parts = new (string CssClass, int Value)[]
        {
            ("ido-day", remaining.Day - 1),
            ("ido-hour", remaining.Hour),
            ("ido-minute", remaining.Minute),
            ("ido-second", remaining.Second)
        };
        // The loop reuses sequence numbers 5 to 9 on each pass, which the renderer permits for
        // repeated content. The separator is placed only between spans.
        for (var i = 0; i < parts.Length; i++)
        {
            if (i > 0)
                builder.AddMarkupContent(5, "\n");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", parts[i].CssClass);
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, parts[i].Value);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Shows an absolute date, in UTC, under a status title. It is used once the matching moment
    /// has passed.
    /// </summary>
    private static void BuildStatus(RenderTreeBuilder builder, string title, DateTimeOffset date)
    {
        builder.AddMarkupContent(0, $"<span class=\"ido-starts-in\" {CssScope}>{title}</span>\n");
        builder.OpenElement(1, "span");
        builder.AddAttribute(2, "class", "ido-day");
        builder.AddAttribute(3, CssScope);
        builder.AddContent(4, date.UtcDateTime);
        builder.CloseElement();
    }

    /// <summary>
    /// One line of the sidebar: an orange label, literal connecting text, then the UTC date.
    /// </summary>
    private static void BuildDateInfo(RenderTreeBuilder builder, string label, string text, DateTimeOffset date)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "ido-starts-at");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<span class=\"text-orange\" {CssScope}>{label}</span>{text}");
        builder.AddContent(4, date.UtcDateTime);
        builder.CloseElement();
    }

    /// <summary>
    /// Writes a label cell and a value cell, followed by any extra raw markup cells. The last row
    /// drops the row class and pads its label cell instead.
    /// </summary>
    private static void BuildTableRow(RenderTreeBuilder builder, string label, string value, string? extraCells, bool isLastRow = false)
    {
        builder.OpenElement(0, "tr");
        if (!isLastRow)
            builder.AddAttribute(1, "class", "ido-table-row");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, isLastRow
            ? $"<td style=\"padding: 8px 0;\" {CssScope}>{label}</td>\n"
            : $"<td {CssScope}>{label}</td>\n");
        builder.OpenElement(4, "td");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, value);
        builder.CloseElement();
        if (extraCells is not null)
            builder.AddMarkupContent(7, extraCells);
        builder.CloseElement();
    }

    /// <summary>
    /// Tab switches. The render that the event callback triggers swaps between the details and
    /// investment tables.
    /// </summary>
    private void ShowProjectDetails()
    {
        _showUserInvestment = false;
    }

    private void ShowUserInvestments()
    {
        _showUserInvestment = true;
    }

    /// <summary>
    /// Grants the presale contract an allowance of long.MaxValue on the stablecoin that the presale
    /// contract reports as its payment token, and waits for the receipt behind the loader. Any
    /// failure, including a rejection in the wallet, shows a toast and returns false, and
    /// BuyOnClick then stops without paying.
    /// </summary>
    private async Task<bool> IsApproveUserStableMetamask()
    {
        try
        {

            if (ServiceManager.CrimeCashPresaleService is not null
                && !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
            {
                // The current network gas price is fetched and passed with the approval.
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
                var stableCoinContractAddress = await ServiceManager.CrimeCashPresaleService.PayWithTokenAddressQueryAsync();
                var stableCoinService = new Domain.IERC20.IERC20Service(_web3, stableCoinContractAddress);
                await Loader.WaitFor(
                    stableCoinService.ApproveRequestAndWaitForReceiptAsync(new Domain.IERC20.ContractDefinition.ApproveFunction()
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        Spender = ServiceManager.CrimeCashPresaleService.ContractHandler.ContractAddress,
                        Value = long.MaxValue,
                        GasPrice = gasPrice.Value
                    }), 
                    true);
            }
            StateHasChanged();
            return true;
        }
        catch
        {
            ToastService.ShowError($"Approve Transaction was rejected");
            return false;
        }
    }

    /// <summary>
    /// Reads how much stablecoin the user has already allowed the presale contract to spend, scaled
    /// by UsdtDecimals into the same units as StableCoinAmount. It returns 0 when the presale
    /// service or its address is absent.
    /// </summary>
    private async Task<decimal> GetApprovedAmount()
    {
        if (ServiceManager.CrimeCashPresaleService is not null
            && !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
        {
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            var stableCoinContractAddress = await ServiceManager.CrimeCashPresaleService.PayWithTokenAddressQueryAsync();
            var stableCoinService = new Domain.IERC20.IERC20Service(_web3, stableCoinContractAddress);

            var allowanceFunction = new Domain.IERC20.ContractDefinition.AllowanceFunction()
            {
                Spender = ServiceManager.CrimeCashPresaleService.ContractHandler.ContractAddress,
                Owner = AppState.CurrentAccountAddress,
                GasPrice = gasPrice.Value
            };

            // The allowance comes back as an integer in the token's smallest units and is turned
            // into a decimal with 6 places so it can be compared against the typed amount.
            return (await stableCoinService.AllowanceQueryAsync(allowanceFunction)).ToDecimal(UsdtDecimals);
        }

        return default;
    }

    /// <summary>
    /// Buy flow: check the amount against the limits, make sure the allowance covers it (approving
    /// if not), pay, then refresh the sold and bought figures. Errors after validation are only
    /// logged.
    /// </summary>
    private async Task BuyOnClick()
    {
        try
        {

            if (ServiceManager.CrimeCashPresaleService is not null
                && !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
            {
                if (StableCoinAmount <= 0)
                {
                    ToastService.ShowError($"Your amount [{StableCoinAmount}] <= 0");
                    return;
                }
                // A single purchase may not exceed the maximum stablecoin amount.
                if (StableCoinAmount > _maxStableAmount)
                {
                    ToastService.ShowError($"Your amount [{StableCoinAmount}] is higher than maximal buying amount [{_maxStableAmount}]");
                    return;
                }
                // This cap applies only once the user already holds at least the maximum token
                // amount. It then rejects any buy that would push the total spend (bought tokens
                // times price, plus this amount) past the stablecoin maximum.
                if (_totalUserAmount >= _maxTokenAmount && _totalUserAmount * _pricePerTokenInStable + StableCoinAmount > _maxStableAmount)
                {
                    ToastService.ShowError($"You spent more than [{_maxStableAmount}]; Your expected amount: [{_totalUserAmount * _pricePerTokenInStable + StableCoinAmount}]");
                    return;
                }

                // The minimum applies only while the user holds fewer tokens than the token
                // minimum. For example, with a minimum of 10 stablecoin a first buy of 5 is
                // rejected, but once the holding reaches the token minimum a top-up of 5 passes
                // this check.
                if (_totalUserAmount < _minTokenAmount && _minStableAmount > StableCoinAmount)
                {
                    ToastService.ShowError($"Your amount [{StableCoinAmount}] is lower than minimal buying amount [{_minStableAmount}]");
                    return;
                }

                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

                // The contract takes the stablecoin amount as an integer, so the decimal is
                // converted using the stablecoin's 6 decimals.
                var amount = StableCoinAmount.ToBigInteger(UsdtDecimals);

                Logger.LogWarning($"Amount: {amount}");

                var approvedAmount = await GetApprovedAmount();
                // The approval runs only when the existing allowance is smaller than the typed
                // amount, because || skips IsApproveUserStableMetamask otherwise. Because that
                // allowance is for long.MaxValue, later buys normally skip it.
                var isAlreadyApproved = approvedAmount >= StableCoinAmount || await IsApproveUserStableMetamask();

                Logger.LogDebug($"approvedAmount: {approvedAmount}");
                Logger.LogDebug($"isAlreadyApproved: {isAlreadyApproved}");

                if (!isAlreadyApproved)
                {
                    return;
                }

                // Waits for the payment receipt, so the refresh below sees the new sold supply and
                // the user's new bought total.
                await ServiceManager.CrimeCashPresaleService.PayWithTokenRequestAndWaitForReceiptAsync(new PayWithTokenFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    StableCoinAmount = amount,
                    GasPrice = gasPrice.Value
                });

                await LoadUpdatedInfoData();
            }
        }
        catch (Exception e)
        {
            Logger.LogError($"Error message: {e.Message}\n Error: {e}");
        }
    }

    /// <summary>
    /// Claim flow: both the presale and the token service must be configured, since the token's
    /// address is needed to add it to the user's wallet after claiming.
    /// </summary>
    private async Task ClaimOnClick()
    {
        try
        {
            if (ServiceManager.CrimeCashPresaleService is not null
                && !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
            {
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
                // The converted amount is only logged. The claim call itself carries no amount.
                var amount = _totalUserAmount.ToBigInteger(TokenDecimals);
                Logger.LogWarning($"Amount: {amount}");


                if (ServiceManager.CrimeCashService is not null
                    && !string.IsNullOrEmpty(ServiceManager["CrimeCash"]))
                {
                    // The claim request runs behind the loader, the per-user figures are then
                    // reloaded, and finally the token is registered in the wallet with its symbol
                    // and 2 decimals.
                    await Loader.WaitFor(
                        ServiceManager.CrimeCashPresaleService.ClaimAmountRequestAsync(new ClaimAmountFunction
                        {
                            FromAddress = AppState.CurrentAccountAddress,
                            GasPrice = gasPrice.Value,
                        }),
                        true);
                    await LoadUpdatedInfoData();

                    await WalletService.AddToWallet(ServiceManager["CrimeCash"],
                        "CCASH", 
                        2, 
                        "https://assets.example/ccash/token-logo.png");
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError($"Error message: {e.Message}\n Error: {e}");
        }
    }

    /// <summary>
    /// Loading runs behind the loader and only when a wallet is available, matching the first check
    /// in BuildRenderTree.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!AppState.IsBackWalletClient && !AppState.IsMetamaskAvailable)
            return;
        await Loader.WaitFor(Initialize(), true);
    }

    /// <summary>
    /// Refreshes the figures that change with purchases or the current account. Read ahead of this,
    /// the total supply sets the percentage; for example, 2500 sold of 10000 gives 25.
    /// </summary>
    private async Task LoadUpdatedInfoData()
    {
        if (ServiceManager.CrimeCashPresaleService is not null
            && !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
        {
            _soldSupply = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.SoldSupplyQueryAsync())).ToDecimal(TokenDecimals);
            // A zero total supply, for example before LoadInitialInfoData has run, is replaced by
            // 1, so the division cannot throw.
            _percentageSoldSupply = decimal.Divide(_soldSupply, _totalSupply == 0 ? 1 : _totalSupply) * 100;

            // The user's bought tokens are read for the current account, so switching accounts
            // requires this method to run again.
            _totalUserAmount = (await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeCashPresaleService.TokensBoughtQueryAsync(AppState.CurrentAccountAddress))).ToDecimal(2);
            Logger.LogDebug($"_totalUserAmount: {_totalUserAmount}");
        }

        StateHasChanged();
    }


    /// <summary>
    /// Reads the sale parameters that stay fixed for the sale's lifetime. Stablecoin-denominated
    /// values use 6 decimals and token-denominated values use 2.
    /// </summary>
    private async Task LoadInitialInfoData()
    {
        if (ServiceManager.CrimeCashPresaleService is not null
            && !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
        {

            _presaleTimeStart = await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.TimestampStartQueryAsync());
            _presaleDuration = await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.PresaleDurationQueryAsync());
            _presalePauseDuration = await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.PauseAfterEndingDurationQueryAsync());

            Logger.LogWarning($"Presale: {_presaleTimeStart + _presaleDuration}");

            _minStableAmount = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.MinPayWithTokenAmountQueryAsync())).ToDecimal(UsdtDecimals);
            _maxStableAmount = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.MaxPayWithTokenAmountQueryAsync())).ToDecimal(UsdtDecimals);
            _pricePerTokenInStable = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.PricePerTokenInStableQueryAsync())).ToDecimal(UsdtDecimals);
            _minTokenAmount = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.MinCCashAmountQueryAsync())).ToDecimal(TokenDecimals);
            _maxTokenAmount = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.MaxCCashAmountQueryAsync())).ToDecimal(TokenDecimals);
            _totalSupply = (await ServiceManager.ContinueWithException(async () => await ServiceManager.CrimeCashPresaleService.TotalSupplyAmountQueryAsync())).ToDecimal(TokenDecimals);
        }
        StateHasChanged();
    }

    /// <summary>
    /// Sets up all time-dependent state. It is called once on load and again from each timer when
    /// its countdown reaches zero, which refreshes the snapshot time and the button choice.
    /// </summary>
    private async Task Initialize()
    {
        var utcNewNow = DateTime.UtcNow;

        long unixTimestamp = new DateTimeOffset(utcNewNow).ToUnixTimeSeconds();
        _currentTimeStamp = (ulong)unixTimestamp;
        // The Web3 instance comes from the host provider and must exist before any gas-price query
        // or ERC-20 service made by the handlers.
        _web3 = await EthereumHostProvider.GetWeb3Async();

        Logger.LogWarning($"Time: {_currentTimeStamp}");

        // Parameters are loaded before the per-user data so that the sold percentage divides by
        // the real total supply.
        await LoadInitialInfoData();
        await LoadUpdatedInfoData();
        _presaleStartDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)_presaleTimeStart);
        _presaleEndDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)(_presaleTimeStart + _presaleDuration));
        _presalePauseDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)(_presaleTimeStart + _presaleDuration) + (long)_presalePauseDuration);
        // Remaining times are stored as epoch-based dates. For example, with start 1000, duration
        // 500, pause 200 and now 1200, the start value is -200 seconds (already passed), the end
        // value 300 seconds (5 minutes) and the claim value 500 seconds (8 minutes 20 seconds).
        _startDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)_presaleTimeStart - (long)_currentTimeStamp);
        _endDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)(_presaleTimeStart + _presaleDuration) - (long)_currentTimeStamp);
        _pauseDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)(_presaleTimeStart + _presaleDuration) + (long)_presalePauseDuration - (long)_currentTimeStamp);

        // A start offset later than the epoch means the sale has not begun, so the countdown timer
        // runs. Otherwise the absolute start date is stored, which BuildRenderTree reads as
        // "already started".
        if (_startDateTimeOffset > _defaultDateTimeOffset)
        {
            // The Enabled check keeps a later Initialize call from subscribing a second handler
            // while this timer is still running.
            if (!_timerStart.Enabled)
            {
                _timerStart.Start();

                _timerStart.Elapsed += async (_, _) =>
                {
                    // Each tick moves the remaining time back one second. At or below zero the
                    // timer is stopped and disposed, and Initialize runs again to recompute all
                    // state from a fresh clock reading.
                    long timestamp = _startDateTimeOffset.ToUnixTimeSeconds() - 1;

                    if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                    {
                        _timerStart.Stop();
                        _timerStart.Dispose();
                        StateHasChanged();
                        await Initialize();
                    }
                    _startDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                    StateHasChanged();
                };
            }
        }
        else
        {
            _startDateTimeOffset = _presaleStartDateTimeOffset;
        }

        // Same countdown logic for the sale end. Once passed, the absolute end date is stored.
        if (_endDateTimeOffset > _defaultDateTimeOffset)
        {
            if (!_timerEnd.Enabled)
            {
                _timerEnd.Start();

                _timerEnd.Elapsed += async (_, _) =>
                {
                    long timestamp = _endDateTimeOffset.ToUnixTimeSeconds() - 1;

                    if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                    {
                        _timerEnd.Stop();
                        _timerEnd.Dispose();
                        StateHasChanged();
                        await Initialize();
                    }
                    _endDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                    StateHasChanged();
                };
            }
        }
        else
        {
            _endDateTimeOffset = _presaleEndDateTimeOffset;
        }


        // Same countdown logic for the moment claiming opens, which is the sale end plus the
        // pause.
        if (_pauseDateTimeOffset > _defaultDateTimeOffset)
        {
            if (!_timerPause.Enabled)
            {
                _timerPause.Start();

                _timerPause.Elapsed += async (_, _) =>
                {
                    long timestamp = _pauseDateTimeOffset.ToUnixTimeSeconds() - 1;

                    if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                    {
                        _timerPause.Stop();
                        _timerPause.Dispose();
                        StateHasChanged();
                        await Initialize();
                    }
                    _pauseDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                    StateHasChanged();
                };
            }
        }
        else
        {
            _pauseDateTimeOffset = _presalePauseDateTimeOffset;
        }


        // Re-assigning the stored amount through the setter recomputes TokenAmount with the price
        // loaded above, replacing the quote made while the price was still zero.
        StableCoinAmount = _stableCoinAmount;

        // Setting this flag lets BuildRenderTree draw the full page on the render requested next.
        _isComponentLoaded = true;
        StateHasChanged();
    }

    /// <summary>
    /// An account or app-state change reloads only the per-user and sold-supply figures. The sale
    /// parameters and countdowns do not depend on the account.
    /// </summary>
    protected override async Task OnAppStateChange(object? sender, AppState newAccount)
    {
        await LoadUpdatedInfoData();
        StateHasChanged();
    }
}
