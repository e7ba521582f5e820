/*
 * Shows a modal with the current player's crimer stats: a countdown to the next noon UTC, a day
 * counter, a protection countdown, boosts, attack and defense power, and bank and cash amounts.
 * UpdateStateBarData reads the crimer record for the current account from the storage service,
 * derives the displayed fields and publishes the record to AppState. It runs on initialization, on
 * parameter updates, on app state changes and on ticks of the shared AppState timer. Two private
 * one-second timers count down the round and protection times and re-render on each tick. Dispose
 * unhooks the shared timer and disposes both private timers.
 */
using System.Globalization;
using System.Numerics;
using System.Timers;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Services.WalletService;
using Domain.CrimerInfoStorage.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Nethereum.UI;
using Timer = System.Timers.Timer;
using Nethereum.Web3;
using Domain.Extensions;

namespace Client.Shared.Modals;

public class InfoModal : StateDataChangeableBase
{
    [Parameter] public EventCallback<MouseEventArgs> OnCloseModal { get; set; }
    [Parameter] public Crimer? Crimer { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public int DaysCount { get; set; }
    [Parameter] public int CurrentDay { get; set; }
    [Parameter] public BigInteger Criminals { get; set; }

	[Inject] private NavigationManager NavigationManager { get; set; }
	[Inject] private IToastService ToastService { get; set; }

	[Inject] private IEthereumHostProvider MetamaskProvider { get; set; }
	[Inject] private IWalletService WalletService { get; set; }
	
	[Inject] private ServiceManager ServiceManager { get; set; }

	[Inject] private ILogger Logger { get; set; }

	/// <summary>
	/// Base attack plus its attack-boost and power-boost percentages, filled in by
	/// UpdateStateBarData.
	/// </summary>
	private decimal _crimerAttack = 0;
	
	private decimal _crimerDefense = 0;

	/// <summary>
	/// Starts true so the protection timer is styled red until data says otherwise.
	/// </summary>
	private bool _protectionExpired = true;
	private decimal _crimerCash = 0;
	private decimal _crimerBankCash = 0;
	/// <summary>
	/// Set after the first successful load; the stat rows are rendered only once this is true.
	/// </summary>
	private bool _initialized = false;
	/// <summary>
	/// Holds a remaining duration as a DateTimeOffset counted from the Unix epoch, so formatting it
	/// as HH:mm:ss shows the time left.
	/// </summary>
	private DateTimeOffset _newRoundIn;
	private Timer? _newRoundInTimer;
	private Timer? _timer;
	/// <summary>
	/// Protection time left, encoded from the Unix epoch the same way as _newRoundIn.
	/// </summary>
	private DateTimeOffset _time;
	private BigInteger _boost;
	private decimal _power;

	/// <summary>
	/// Builds the markup by hand. The sequence numbers are fixed per call site so Blazor's diffing
	/// can match nodes between renders, including across the _initialized branch.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "overlay-wrapper");
		// Clicking the backdrop closes the modal the same way the OK button does.
		builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseModal));
		builder.AddAttribute(3, "style", "z-index: 3");
		builder.CloseElement();

		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "info-modal-wrapper");

		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "info-modal-row row-day");

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "info-modal-item");
		builder.OpenElement(10, "span");
		builder.AddContent(11, "Time Till The Day Ends ");
		builder.OpenElement(12, "span");
		builder.AddAttribute(13, "class", "text-numbers");
		builder.AddContent(14, _newRoundIn.ToString("HH:mm:ss"));
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		// The day is shown as two blocks: day 7 gives "0" and "7", and day 12 gives "1" and "2".
		var dayDigits = AppState.CurrentRoundDay.ToString().ToCharArray();
		builder.OpenElement(15, "div");
		builder.AddAttribute(16, "class", "info-modal-item day-counter");
		builder.AddMarkupContent(17, "<span>Day</span> ");
		builder.OpenElement(18, "div");
		builder.OpenElement(19, "span");
		builder.AddAttribute(20, "class", "day-counter-block");
		builder.AddContent(21, AppState.CurrentRoundDay < 10 ? "0" : dayDigits.First().ToString());
		builder.CloseElement();
		builder.AddMarkupContent(22, " ");
		builder.OpenElement(23, "span");
		builder.AddAttribute(24, "class", "day-counter-block");
		builder.AddContent(25, dayDigits.Last().ToString());
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();

		if (_initialized)
		{
			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "info-modal-row row-time");
			builder.OpenElement(28, "div");
			builder.AddAttribute(29, "class", "info-modal-item");
			builder.OpenElement(30, "div");
			builder.AddAttribute(31, "class", "info-modal-left-item");
			builder.AddMarkupContent(32, "<img class=\"info-modal-icon\" src=\"/img/timer.svg\" alt> ");
			builder.OpenElement(33, "span");
			// The class list always contains text-green, followed by text-red or text-green
			// depending on whether protection has expired.
			builder.AddAttribute(34, "class", "text text-green " + (_protectionExpired ? "text-red" : "text-green"));
			builder.AddContent(35, _time.ToString("HH:mm:ss"));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(36, "<div class=\"info-modal-item\"><span>Protection Time</span></div>");
			builder.CloseElement();

			builder.OpenElement(37, "div");
			builder.AddAttribute(38, "class", "info-modal-row row-boosts");
			builder.OpenElement(39, "div");
			builder.AddAttribute(40, "class", "info-modal-item");
			builder.OpenElement(41, "span");
			builder.AddAttribute(42, "class", "info-modal-left-item");
			builder.AddMarkupContent(43, "<img class=\"info-modal-icon\" src=\"/img/farm.svg\" alt> ");
			builder.OpenElement(44, "span");
			builder.AddContent(45, _boost);
			builder.AddContent(46, " %");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(47, "<div class=\"info-modal-item\"><span>Farming Boosts</span></div>");
			builder.CloseElement();

			builder.OpenElement(48, "div");
			builder.AddAttribute(49, "class", "info-modal-row row-power");
			builder.OpenElement(50, "div");
			builder.AddAttribute(51, "class", "info-modal-item");
			builder.OpenElement(52, "span");
			builder.AddAttribute(53, "class", "info-modal-left-item");
			builder.AddMarkupContent(54, "<img class=\"info-modal-icon\" src=\"/img/gun.svg\" alt> ");
			builder.OpenElement(55, "span");
			builder.AddContent(56, AddAbbreviations(_power));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(57, "div");
			builder.AddAttribute(58, "class", "info-modal-item");
			builder.OpenElement(59, "div");
			builder.AddAttribute(60, "class", "tooltip-show-block");
			builder.OpenElement(61, "span");
			builder.AddAttribute(62, "class", "tooltip1level");
			builder.AddMarkupContent(63, "Attack: ");
			builder.OpenElement(64, "span");
			builder.AddAttribute(65, "style", "font-family: 'Saira Condensed Semi Bold',serif;");
			builder.AddAttribute(66, "class", "text-success");
			builder.AddContent(67, $"{_crimerAttack:#,##0.##}");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(68, "<br>");
			builder.OpenElement(69, "span");
			builder.AddAttribute(70, "class", "tooltip2level");
			builder.AddMarkupContent(71, "Defense: ");
			builder.OpenElement(72, "span");
			builder.AddAttribute(73, "style", "font-family: 'Saira Condensed Semi Bold',serif;");
			builder.AddAttribute(74, "class", "text-warning");
			builder.AddContent(75, $"{_crimerDefense:#,##0.##}");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(76, "div");
			builder.AddAttribute(77, "class", "info-modal-row row-in-bank");
			builder.OpenElement(78, "div");
			builder.AddAttribute(79, "class", "info-modal-item");
			builder.OpenElement(80, "div");
			builder.AddAttribute(81, "class", "info-modal-left-item");
			builder.AddMarkupContent(82, "<img class=\"info-modal-icon\" src=\"/img/bank.svg\" alt> ");
			builder.OpenElement(83, "span");
			builder.AddContent(84, "$ ");
			builder.AddContent(85, AddAbbreviations(_crimerBankCash));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(86, "div");
			builder.AddAttribute(87, "class", "info-modal-item");
			builder.OpenElement(88, "span");
			// The abbreviated value is shown beside the icon, while this label shows the full
			// amount with thousands separators.
			builder.AddContent(89, $"In bank: ({(_crimerBankCash == 0 ? "0" : _crimerBankCash.ToString("#,##0.##"))})");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(90, "div");
			builder.AddAttribute(91, "class", "info-modal-row row-in-cash");
			builder.OpenElement(92, "div");
			builder.AddAttribute(93, "class", "info-modal-item");
			builder.OpenElement(94, "div");
			builder.AddAttribute(95, "class", "info-modal-left-item");
			builder.AddMarkupContent(96, "<img class=\"info-modal-icon\" src=\"/img/cash.svg\" alt> ");
			builder.OpenElement(97, "span");
			builder.AddContent(98, "$ ");
			builder.AddContent(99, AddAbbreviations(_crimerCash));
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(100, "div");
			builder.AddAttribute(101, "class", "info-modal-item");
			builder.OpenElement(102, "span");
			builder.AddContent(103, $"In cash: ({(_crimerCash == 0 ? "0" : _crimerCash.ToString("#,##0.##"))})");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(104, "button");
		builder.AddAttribute(105, "class", "info-modal-button btn");
		builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseModal));
		builder.AddContent(107, "OK");
		builder.CloseElement();

		builder.CloseElement();
	}
	
	/// <summary>
	/// Thin wrapper so the timer tick path and the lifecycle path share one loader.
	/// </summary>
	private async Task FetchBlockChainData()
    {
    	await UpdateStateBarData();
    }

	protected override void OnInitialized()
	{
		// Protection countdown. It is created here but started only by UpdateStateBarData when
		// protection time remains.
		_timer = new Timer(1000);
		_timer.Elapsed += (_, _) =>
		{
			// Counts down one second per tick; for example, _time holding 90 seconds becomes 89.
			var remaining = _time.ToUnixTimeSeconds() - 1;
	        // On reaching zero the timer stops itself and flips the display to the expired style.
	        if(remaining <= 0)
	        {
              _timer.Stop();
              _protectionExpired = true;
            }

		    _time = DateTimeOffset.FromUnixTimeSeconds(remaining);

		    StateHasChanged();
		};
		

		AppState.Timer.Elapsed += OnAppTimerElapsed;
		
		// Strips the hours, minutes and seconds from tomorrow to reach tomorrow 00:00 UTC, then
		// adds 12 hours. For example, 15:20:05 UTC on day D yields D+1 at 12:00:00. Milliseconds
		// are not stripped, but ToUnixTimeSeconds truncates them.
		var currentDate = DateTimeOffset.UtcNow;
		var tomorrow = currentDate.AddDays(1);
		var equalDate = tomorrow
			.AddHours(-currentDate.Hour)
			.AddMinutes(-currentDate.Minute)
			.AddSeconds(-currentDate.Second);
		var zeroTime = equalDate.AddHours(12);
		_newRoundInTimer = new Timer(1000);
		// zeroTime is captured once, so after the target passes the timer stops and the countdown
		// stays at zero until the component is recreated.
		_newRoundInTimer.Elapsed += (_, _) =>
		{
			var currentTime = DateTimeOffset.UtcNow;
			var targetSeconds = zeroTime.ToUnixTimeSeconds();
			var currentSeconds = currentTime.ToUnixTimeSeconds();
			if (currentSeconds >= targetSeconds)
			{
				_newRoundInTimer.Stop();
			}
			// For example, 100 seconds left gives 00:01:40.
			_newRoundIn = DateTimeOffset.FromUnixTimeSeconds(targetSeconds - currentSeconds);
			StateHasChanged();
		};
		_newRoundInTimer.Start();
	}
	
	protected override async Task OnInitializedAsync()
	{
		await UpdateStateBarData();
	}

	/// <summary>
	/// Reloads when the parent supplies new parameters, so the fetched Crimer replaces any
	/// passed-in value.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		await UpdateStateBarData();
	}
	
	/// <summary>
	/// Returns without loading anything when CrimerInfoService is missing. When the storage service
	/// exists, the Crimer parameter is overwritten with on-chain data for
	/// AppState.CurrentAccountAddress; otherwise the passed-in Crimer is used. Any exception is
	/// logged by message only and leaves the previously shown values in place.
	/// </summary>
	private async Task UpdateStateBarData()
    {
    	try
	    {
		    if (ServiceManager.CrimerInfoService == null)
		    {
			    return;
		    }

		    if (ServiceManager.CrimerInfoStorageService != null)
		    {
			    var getCrimerOutputDto =
				    await ServiceManager.CrimerInfoStorageService.GetCrimerQueryAsync(AppState
					    .CurrentAccountAddress);
			    var crimer = getCrimerOutputDto.Crimer;
			    Crimer = crimer;
		    }

		    // ProtectedUntil is compared with the current Unix seconds; for example,
		    // ProtectedUntil equal to now + 3600 gives 3600, shown as 01:00:00.
		    var remaining = (long)Crimer.ProtectedUntil - DateTimeOffset.Now.ToUnixTimeSeconds();
            
            if(remaining <= 0)
            {
	            _protectionExpired = true;
	            // MinValue is used for an expired protection time.
	            _time = DateTimeOffset.MinValue;
            }
            else
            {
                _protectionExpired = false;
	            _time = DateTimeOffset.FromUnixTimeSeconds(remaining);
	            // Starting the timer again while it is already running has no extra effect, so
	            // repeated loads do not stack countdowns.
	            _timer.Start();
            }
            
            // Both boost percentages are taken from the base value, not compounded. For example,
            // attack 100 with a 10% attack boost and a 5% power boost gives 100 + 10 + 5 = 115.
            _crimerAttack = Crimer.Attack.ToDecimal() + CalculatePercentageFrom(Crimer.Attack.ToDecimal(), Crimer.NftPerkAttackBoost.ToDecimal()) + CalculatePercentageFrom(Crimer.Attack.ToDecimal(), Crimer.NftPerkPowerBoost.ToDecimal());
            _crimerDefense = Crimer.Defense.ToDecimal() + CalculatePercentageFrom(Crimer.Defense.ToDecimal(), Crimer.NftPerkDefenseBoost.ToDecimal()) + CalculatePercentageFrom(Crimer.Defense.ToDecimal(), Crimer.NftPerkPowerBoost.ToDecimal());
            // The base boost and the NFT stake boost are summed and rendered as a percentage.
            _boost = Crimer.Boost + Crimer.NftPerkStakeBoost;
            _power = _crimerAttack + _crimerDefense;
            const int decimals = 2;
            _initialized = true;
            // The second argument is the unit's number of decimal places, so a raw value of 12345
            // becomes 123.45.
            _crimerCash = Web3.Convert.FromWei(Crimer.Cash, decimals);
            _crimerBankCash = Web3.Convert.FromWei(Crimer.Bank, decimals);
		    // Shares the freshly loaded record with other components through AppState.
		    AppState.CurrentCrimer = Crimer;
            StateHasChanged();
		}
	    catch (Exception e)
	    {
		    Logger.LogError(e.Message);
	    }
    }

	/// <summary>
	/// async void adapts the async tick to the Timer event signature; OnTimerTick catches its own
	/// errors.
	/// </summary>
	private async void OnAppTimerElapsed(object? sender, ElapsedEventArgs e) => await OnTimerTick();

	protected override void Dispose(bool disposing)
	{
		// Unsubscribing from the shared timer stops ticks from reaching this instance after it is
		// removed.
		AppState.Timer.Elapsed -= OnAppTimerElapsed;
		_timer?.Dispose();
		_newRoundInTimer?.Dispose();
		base.Dispose(disposing);
	}

	private async Task OnTimerTick()
	{
		// Fetches only when contracts are deployed, a round is open and the wallet is on the
		// expected network.
		if (AppState is { IsEverythingDeployed: true, IsRoundOpened: true, RightNetworkUsing: true })
		{
			try
			{
				Logger.LogDebug("Fetching info in UserStateBar component");
				// ContinueWith runs whether or not the fetch faulted, so a re-render and the debug
				// log follow every attempt.
				await FetchBlockChainData().ContinueWith(_ =>
					{
						StateHasChanged();
						Logger.LogDebug("Data fetched");
					});
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
		}
	}

	/// <summary>
	/// Returns the percentage share of a value; for example, 200 at 15 gives 30.
	/// </summary>
	private decimal CalculatePercentageFrom(decimal from, decimal percentage)
	{
	    return (from * percentage) / 100;
	}
	
	/// <summary>
	/// Values under 1,000, including negatives, are printed in full with the invariant culture.
	/// Larger values are divided by the largest matching power of a thousand and rounded to one
	/// decimal place using the default to-even rounding. For example, 1,234,567 gives "1.2 M".
	/// </summary>
	private static string AddAbbreviations(decimal money)
	{
		if (money == 0)
		{
			return "0";
		}
		
		if (money < 1_000)
		{
			return money.ToString(CultureInfo.InvariantCulture);
		}

        // Every value reaching this point is at least 1,000, so one branch below always replaces
        // the zero divider.
        long divider = 0;
        char abbreviation = ' ';

        if (money >= 1_000_000)
        {
            if (money >= 1_000_000_000_000)
            {
                divider = 1_000_000_000_000;
                abbreviation = 'T';
            }
            else if (money >= 1_000_000_000)
            {
                divider = 1_000_000_000;
                abbreviation = 'B';
            }
            else
            {
                divider = 1_000_000;
                abbreviation = 'M';
            }
        }
        else if (money >= 1_000)
        {
            divider = 1_000;
            abbreviation = 'K';
        }

        // K, M, B and T are not special format characters, so they appear as literal suffixes
        // after a space.
        return Math.Round(money / (decimal)divider, 1).ToString($"#,##0.# {abbreviation}");
	}

	/// <summary>
	/// Re-renders immediately for the new state, then again after the reload so the updated stats
	/// appear.
	/// </summary>
	protected override async Task OnAppStateChange(object sender, AppState newAccount)
	{
		StateHasChanged();
		await UpdateStateBarData();
		StateHasChanged();
	}
}
