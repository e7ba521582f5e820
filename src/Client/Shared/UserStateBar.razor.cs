/*
 * Renders a status bar for the current crimer: remaining protection time, farming boost, combined
 * attack and defense power, gold balance, and bank and cash amounts. On initialization the
 * component creates a one-second local countdown timer, subscribes to the shared AppState.Timer
 * and shows a protection toast. Each shared tick, and each app-state change, runs
 * UpdateStateBarData. That method queries the crimer record, farm boost and gold balance through
 * ServiceManager into private fields and then re-renders. Nothing is drawn until the first update
 * reaches its end, and Dispose detaches from the shared timer and disposes the local one.
 */
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.WalletService;
using Client.Shared.Components.Tooltip;
using Domain.Extensions;
using Domain.CrimerInfoStorage.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Nethereum.Web3;
using System.Globalization;
using System.Timers;
using Timer = System.Timers.Timer;
using Client.Services.NethereumServiceManager;
using System.Numerics;

namespace Client.Shared;

public class UserStateBar : StateDataChangeableBase
{
    [Inject]
    IWalletService WalletService { get; set; }
    [Inject]
    private IToastService ToastService { get; set; }
    [Inject]
    private ILogger Logger { get; set; }
    [Inject]
    private ServiceManager ServiceManager { get; set; }
    [Parameter]
    public Domain.CrimerInfoStorage.ContractDefinition.Crimer Crimer { get; set; }

    /// <summary>
    /// Used both to scale the raw gold balance into a decimal and as the decimals value when the
    /// gold token is added to the wallet.
    /// </summary>
    private const int CrimeGoldDecimals = 18;

    /// <summary>
    /// Added as a bare attribute to each element and inline markup tag so that stylesheet selectors
    /// keyed on this attribute match the generated markup.
    /// </summary>
    private const string CssScope = "b-iqgmsenr0s";

    /// <summary>
    /// Starts true. FetchTime clears it when ProtectedUntil is still in the future, and the
    /// countdown sets it again when it reaches zero; it selects the red text class on the timer.
    /// </summary>
    private bool _protectionExpired = true;

    private decimal _crimerAttack;
    private decimal _crimerDefense;
    private decimal _crimerCash;
    private decimal _crimerBankCash;

    /// <summary>
    /// Set only after UpdateStateBarData gets past its service checks and queries; until then
    /// BuildRenderTree produces no output.
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// Local per-second countdown for the protection display, separate from the shared
    /// AppState.Timer that drives data refreshes.
    /// </summary>
    private Timer _timer;

    /// <summary>
    /// Remaining protection time stored as an offset whose Unix seconds equal the seconds left, so
    /// formatting it as a clock shows the remainder; 3725 seconds displays as 01:02:05.
    /// </summary>
    private DateTimeOffset _time;

    private BigInteger _boost;
    private decimal _power;
    private decimal _cash;
    private decimal _gold;

    #region Layout

    /// <summary>
    /// Hand-written render tree: each sequence number identifies a fixed position for diffing, so
    /// numbers must stay unique and constant when markup is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_initialized)
        {
            return;
        }

        builder.OpenComponent<Tooltip>(0);
        builder.AddAttribute(1, "Class", "modal-window");
        builder.AddAttribute(2, "Text", "Protection Time");
        builder.AddAttribute(3, "Style", "top: 2em; right: 0.4em; width: 110px;");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(5, "div");
            content.AddAttribute(6, "class", "user-state-bar-item");
            content.AddAttribute(7, CssScope);
            content.AddMarkupContent(8, "<img class=\"mb-1\" src=\"/img/timer.svg\" style=\"width: 16px;\" alt " + CssScope + ">\n            ");
            content.OpenElement(9, "span");
            content.AddAttribute(10, "class", "text text-numbers text-green " + (_protectionExpired ? "text-red" : "text-green"));
            content.AddAttribute(11, "style", "width: 45px;");
            content.AddAttribute(12, CssScope);
            content.AddContent(13, _time.ToString("HH:mm:ss"));
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Tooltip>(14);
        builder.AddAttribute(15, "Class", "modal-window");
        builder.AddAttribute(16, "Text", "Farming Boosts");
        builder.AddAttribute(17, "Style", "top: 2em; right: -0.3em; width: 110px;");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(19, "span");
            content.AddAttribute(20, "class", "user-state-bar-item");
            content.AddAttribute(21, CssScope);
            content.AddMarkupContent(22, "<img class=\"me-1 mb-1\" src=\"/img/farm.svg\" alt " + CssScope + ">\n            ");
            content.OpenElement(23, "span");
            content.AddAttribute(24, "class", "text text-numbers pt-1");
            content.AddAttribute(25, CssScope);
            // The boost is rendered as the raw integer returned by the contract query, followed by
            // a percent sign.
            content.AddContent(26, _boost);
            content.AddContent(27, " %");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TooltipParameterValue>(28);
        builder.AddAttribute(29, "ParamDescription1", "Attack");
        builder.AddAttribute(30, "ParamValue1", _crimerAttack.ToString("#,##0.##"));
        builder.AddAttribute(31, "ParamDescription2", "Defense");
        builder.AddAttribute(32, "ParamValue2", _crimerDefense.ToString("#,##0.##"));
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(34, "span");
            content.AddAttribute(35, "class", "user-state-bar-item");
            content.AddAttribute(36, CssScope);
            content.AddMarkupContent(37, "<img class=\"me-1 mb-1\" src=\"/img/gun.svg\" alt " + CssScope + ">\n            ");
            content.OpenElement(38, "span");
            content.AddAttribute(39, "class", "text text-numbers");
            content.AddAttribute(40, CssScope);
            content.AddContent(41, AddAbbreviations(_power));
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "middle-state-bar");
        builder.AddAttribute(44, CssScope);

        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "class", "user-state-bar-item");
        builder.AddAttribute(47, CssScope);
        builder.OpenElement(48, "span");
        builder.AddAttribute(49, "class", "text");
        builder.AddAttribute(50, CssScope);
        builder.AddMarkupContent(51, "<span class=\"text-orange me-1\" " + CssScope + ">Crime</span>");
        builder.OpenElement(52, "span");
        builder.AddAttribute(53, "class", "text-numbers");
        builder.AddAttribute(54, CssScope);
        builder.AddContent(55, _gold.ToString("0.##"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(56, "\n\n    ");

        builder.OpenComponent<Tooltip>(57);
        builder.AddAttribute(58, "Class", "modal-window");
        // The tooltip shows the full amount while the button shows the abbreviated form from
        // AddAbbreviations.
        builder.AddAttribute(59, "Text", $"In bank: ({FormatAmount(_crimerBankCash)})");
        builder.AddAttribute(60, "Style", "top: 2.6em; right: 1em;");
        builder.AddAttribute(61, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(62, "button");
            content.AddAttribute(63, "class", "btn rectangle");
            content.AddAttribute(64, CssScope);
            content.AddMarkupContent(65, "<img class=\"me-1 mb-1\" src=\"/img/bank.svg\" alt " + CssScope + ">\n            ");
            content.OpenElement(66, "span");
            content.AddAttribute(67, "class", "text text-numbers pt-1");
            content.AddAttribute(68, CssScope);
            content.AddContent(69, "$ ");
            content.AddContent(70, AddAbbreviations(_crimerBankCash));
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(71, "\n\n    ");

        builder.OpenComponent<Tooltip>(72);
        builder.AddAttribute(73, "Class", "modal-window");
        builder.AddAttribute(74, "Text", $"In cash: ({FormatAmount(_crimerCash)})");
        builder.AddAttribute(75, "Style", "top: 2.6em; left: -1em;");
        builder.AddAttribute(76, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(77, "button");
            content.AddAttribute(78, "class", "btn rectangle");
            content.AddAttribute(79, CssScope);
            content.AddMarkupContent(80, "<img class=\"me-1 mb-1\" src=\"/img/cash.svg\" alt " + CssScope + ">\n            ");
            content.OpenElement(81, "span");
            content.AddAttribute(82, "class", "text text-numbers pt-1");
            content.AddAttribute(83, CssScope);
            content.AddContent(84, "$ ");
            content.AddContent(85, AddAbbreviations(_crimerCash));
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Uses the current culture's separators with up to two decimals, e.g. 1234.567 becomes
    /// 1,234.57.
    /// </summary>
    private static string FormatAmount(decimal amount)
    {
        return amount == decimal.Zero ? "0" : amount.ToString("#,##0.##");
    }

    #endregion

    /// <summary>
    /// Must run before any FetchTime call, because FetchTime starts _timer. ShowPopUpProtection
    /// dereferences AppState.CurrentCrimer, so that must already be set.
    /// </summary>
    protected override void OnInitialized()
    {
        _timer = new Timer(1000);
        _timer.Elapsed += (object _, ElapsedEventArgs _) =>
        {
            // Each tick removes one second; from 2 seconds the next ticks give 1, then 0, which
            // stops the timer, marks protection expired and leaves 00:00:00 on screen.
            var seconds = _time.ToUnixTimeSeconds() - 1;
            if (seconds <= 0)
            {
                _timer.Stop();
                _protectionExpired = true;
            }
            _time = DateTimeOffset.FromUnixTimeSeconds(seconds);
            StateHasChanged();
        };

        // The shared timer drives periodic blockchain refreshes through OnTimerTick.
        AppState.Timer.Elapsed += OnAppTimerElapsed;

        ShowPopUpProtection();
    }

    /// <summary>
    /// Elapsed handlers must return void, so this adapter awaits the task-returning tick method.
    /// </summary>
    private async void OnAppTimerElapsed(object s, ElapsedEventArgs e) => await OnTimerTick(s, e);

    protected override void Dispose(bool disposing)
    {
        // Unsubscribing keeps the long-lived shared timer from calling into this component after
        // disposal.
        AppState.Timer.Elapsed -= OnAppTimerElapsed;
        _timer?.Dispose();
        base.Dispose(disposing);
    }

    private async Task OnTimerTick(object sender, ElapsedEventArgs e)
    {
        // Skips the fetch until contracts are deployed, a round is open, the right network is in
        // use, an account is connected and a current crimer exists.
        if (!AppState.IsEverythingDeployed ||
            !AppState.IsRoundOpened ||
            !AppState.RightNetworkUsing ||
            string.IsNullOrEmpty(AppState.CurrentAccountAddress) ||
            AppState.CurrentCrimer is null)
        {
            return;
        }

        Logger.LogDebug("Fetching info in UserStateBar component");
        // The continuation re-renders once the fetch task finishes; UpdateStateBarData catches its
        // own exceptions, so the task does not fault from them.
        await FetchBlockChainData().ContinueWith(_ =>
        {
            StateHasChanged();
            Logger.LogDebug("Data fetched");
        });
    }

    private async Task FetchBlockChainData()
    {
        await UpdateStateBarData();
    }

    protected override async Task OnInitializedAsync()
    {
        await UpdateStateBarData();
    }

    /// <summary>
    /// Recomputes the countdown each time the parent supplies parameters, so a new Crimer value
    /// restarts it.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await FetchTime();
    }

    /// <summary>
    /// Reads the Crimer parameter, not AppState.CurrentCrimer. With ProtectedUntil 1000 seconds
    /// ahead, _time becomes 00:16:40 and the countdown starts; a non-positive remainder marks
    /// protection expired.
    /// </summary>
    private async Task FetchTime()
    {
        var now = DateTimeOffset.Now.ToUnixTimeSeconds();
        var datetime = (long)Crimer.ProtectedUntil - now;
        if (datetime <= 0)
        {
            _protectionExpired = true;
            _time = DateTimeOffset.MinValue;
        }
        else
        {
            _protectionExpired = false;
            _time = DateTimeOffset.FromUnixTimeSeconds(datetime);
            // Starting an already running timer just keeps it enabled, so repeated calls from
            // updates are harmless.
            _timer.Start();
        }
    }

    private async Task UpdateStateBarData()
    {
        try
        {
            // Without this service the method returns before setting _initialized, so the bar
            // stays empty.
            if (ServiceManager.CrimerInfoService is null)
            {
                return;
            }

            if (ServiceManager.CrimerInfoStorageService is not null)
            {
                // Refreshes the shared crimer record from the storage contract before any derived
                // values are computed.
                AppState.CurrentCrimer = (await ServiceManager.CrimerInfoStorageService.GetCrimerQueryAsync(AppState.CurrentAccountAddress)).Crimer;
            }

            await FetchTime();

            // Attack and defense are each raised by their own perk percentage and by the shared
            // power perk.
            var attack = CalculateBoost(AppState.CurrentCrimer.Attack, AppState.CurrentCrimer.NftPerkAttackBoost, AppState.CurrentCrimer.NftPerkPowerBoost);
            var defense = CalculateBoost(AppState.CurrentCrimer.Defense, AppState.CurrentCrimer.NftPerkDefenseBoost, AppState.CurrentCrimer.NftPerkPowerBoost);

            _crimerAttack = attack.ToDecimal();
            _crimerDefense = defense.ToDecimal();

            if (ServiceManager.CrimerInfoStorageService is not null)
            {
                _boost = await ServiceManager.CrimerInfoStorageService.GetCrimerFarmBoostQueryAsync(AppState.CurrentAccountAddress);
            }

            // The power figure shown next to the gun icon is the sum of boosted attack and
            // defense.
            _power = _crimerAttack + _crimerDefense;

            var cashPrecision = 2;
            _cash = (AppState.CurrentCrimer.Cash + AppState.CurrentCrimer.Bank).ToDecimal(cashPrecision);

            if (ServiceManager.CrimeGoldService is not null)
            {
                var balance = await ServiceManager.CrimeGoldService.BalanceOfQueryAsync(AppState.CurrentAccountAddress);
                _gold = balance.ToDecimal(CrimeGoldDecimals);
            }

            _initialized = true;

            // Converts the raw amounts with two decimals, so a Cash value of 12345 becomes 123.45.
            _crimerCash = Web3.Convert.FromWei(AppState.CurrentCrimer.Cash, cashPrecision);
            _crimerBankCash = Web3.Convert.FromWei(AppState.CurrentCrimer.Bank, cashPrecision);

            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Only the message is logged; fields keep whatever values they held before the
            // failure.
            Logger.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Reloads all bar data whenever the shared app state reports a change.
    /// </summary>
    protected override async Task OnAppStateChange(object sender, AppState newAccount)
    {
        Logger.LogDebug("State updated");
        await UpdateStateBarData();
        StateHasChanged();
    }

    /// <summary>
    /// Shows a warning toast when protection has run out, otherwise a success toast with the
    /// remainder. Only the minutes and seconds components are printed, so 125 seconds reads "02min
    /// : 05sec".
    /// </summary>
    private void ShowPopUpProtection()
    {
        var now = DateTimeOffset.Now.ToUnixTimeSeconds();
        var datetime = (long)AppState.CurrentCrimer.ProtectedUntil - now;

        if (datetime <= 0)
        {
            ToastService.ShowWarning("Protection has been disabled. You aren't now protected from players.");
        }
        else
        {
            var timeSpan = TimeSpan.FromSeconds(datetime);
            var timeStr = $"{timeSpan.Minutes:D2}min : {timeSpan.Seconds:D2}sec";
            ToastService.ShowSuccess($"Protection has been enabled. You are now protected from loots for {timeStr}.");
        }
    }

    #region Calculation

    /// <summary>
    /// Both percentages apply to the unboosted base: 200 with boosts 10 and 5 gives 200 + 20 + 10 =
    /// 230.
    /// </summary>
    private BigInteger CalculateBoost(BigInteger mainCharacteristic, BigInteger boost_1, BigInteger boost_2)
    {
        return mainCharacteristic + CalculatePercentageFrom(mainCharacteristic, boost_1) + CalculatePercentageFrom(mainCharacteristic, boost_2);
    }

    private BigInteger CalculatePercentageFrom(BigInteger from, BigInteger percentage)
    {
        // Integer division truncates, so 15 at 10 percent gives 1, not 1.5.
        return from * percentage / 100;
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Values below 1000 are returned in full with invariant formatting, e.g. 999.5 stays "999.5".
    /// Larger values are divided by the matching power of a thousand, rounded to one decimal and
    /// suffixed. For example, 1,260,000 becomes 1.26, then "1.3 M". Math.Round rounds midpoints to
    /// even, so 1,250,000 shows as "1.2 M".
    /// </summary>
    static string AddAbbreviations(decimal money)
    {
        long divider;
        char suffix;
        if (money >= 1000000)
        {
            if (money >= 1000000000000)
            {
                divider = 1000000000000;
                suffix = 'T';
            }
            else if (money >= 1000000000)
            {
                divider = 1000000000;
                suffix = 'B';
            }
            else
            {
                divider = 1000000;
                suffix = 'M';
            }
        }
        else if (money >= 1000)
        {
            divider = 1000;
            suffix = 'K';
        }
        else
        {
            return money.ToString(CultureInfo.InvariantCulture);
        }
        return Math.Round(money / divider, 1).ToString($"#,##0.# {suffix}");
    }

    private async Task AddCcashToMetamask()
    {
        // Registers the cash token in the wallet using the contract address from ServiceManager,
        // with two decimals to match the cash conversion above.
        await WalletService.AddToWallet(ServiceManager["CrimeCash"], "CCASH", 2, "https://tokens.example/icons/crime_cash.svg");
    }

    private async Task AddCgoldToMetamask()
    {
        // Registers the gold token with the same decimals used to scale the gold balance.
        await WalletService.AddToWallet(ServiceManager["CrimeGold"], "CRIME", CrimeGoldDecimals, "https://tokens.example/icons/crime.svg");
    }

    #endregion
}
