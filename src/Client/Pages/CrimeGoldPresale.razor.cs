/*
 * Blazor page code-behind that reads a token presale contract's schedule, limits and sale figures,
 * shows countdowns to each presale phase, and sends buy, approve and claim transactions from the
 * connected wallet. Initialize captures the current Unix time and a Web3 instance, then calls
 * LoadInitialInfoData for the fixed schedule and limits and LoadUpdatedInfoData for the sold
 * supply and the account's bought tokens. From those values it derives phase dates and countdowns
 * and starts one-second timers. BuyOnClick checks the entered stable-coin amount against the
 * loaded limits, reads the allowance, requests an approval, pays and then refreshes the figures.
 * Each contract call runs only when the presale service exists and its ServiceManager address
 * entry is non-empty.
 */
using BlazorPagination;
using Blazored.Toast.Services;
using Client.Services;
using Client.Services.WalletService;
using Domain.CrimeGoldPresale.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Web3;
using System.Numerics;
using System.Timers;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Client.Shared.Layouts;
using Microsoft.AspNetCore.Components.Web;
using Polly;
using Timer = System.Timers.Timer;
using Domain.CrimeGoldPresale;
using Domain.Extensions;
using Domain.IERC20;
using Domain.IERC20.ContractDefinition;

namespace Client.Pages;

[Layout(typeof(AppLayoutWithNavbarInfo))]
public partial class CrimeGoldPresale : StateDataChangeableBase
{
    #region Constants

    /// <summary>
    /// Decimals passed when converting stable-coin values (pay limits, price, allowance, buy
    /// amount) between contract integers and decimals.
    /// </summary>
    private const int UsdtDecimals = 6;
    /// <summary>
    /// Decimals used for token quantities: sold supply, bought tokens, min and max token amounts,
    /// and total supply.
    /// </summary>
    private const int TokenDecimals = 18;

    /// <summary>
    /// The Unix epoch. Countdowns are stored as FromUnixTimeSeconds(remaining seconds), so any
    /// value above this one means time remains. For example, 90 remaining seconds give 1970-01-01
    /// 00:01:30.
    /// </summary>
    private readonly DateTimeOffset _defaultDateTimeOffset = new(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

    #endregion

    #region UI Variables

    private bool _showUserInvestment;
    private bool _isComponentLoaded;

    #endregion

    #region Presale Variables

    private Web3? _web3;

    /// <summary>
    /// Captured once per Initialize run from the UTC clock. The timers do not advance it, so every
    /// phase check uses the time of the last Initialize.
    /// </summary>
    private ulong _currentTimeStamp;

    /// <summary>
    /// Unix Timestamp 
    /// </summary>
    private ulong _presaleTimeStart;

    private ulong _presaleWhitelistedDuration;

    private ulong _presaleDuration;

    private ulong _presalePauseDuration;

    private bool _userIsWhitelisted;

    /// <summary>
    /// Absolute phase dates: presale start, public start (start plus whitelist period), presale
    /// end, and end of the pause after the presale.
    /// </summary>
    private DateTimeOffset _presaleStartDateTimeOffset;
    private DateTimeOffset _presalePublicDateTimeOffset;
    private DateTimeOffset _presaleEndDateTimeOffset;
    private DateTimeOffset _presalePauseDateTimeOffset;

    /// <summary>
    /// Countdown counterparts of the dates above. They hold epoch-based remaining time while a
    /// phase is ahead and are replaced by the absolute date once it has passed.
    /// </summary>
    private DateTimeOffset _startDateTimeOffset;
    private DateTimeOffset _publicDateTimeOffset;
    private DateTimeOffset _endDateTimeOffset;
    private DateTimeOffset _pauseDateTimeOffset;


    /// <summary>
    /// One timer per countdown. Each fires every 1000 ms and removes one second from its countdown.
    /// </summary>
    private readonly Timer _timerStart = new(1000);
    private readonly Timer _timerPublicStart = new(1000);
    private readonly Timer _timerEnd = new(1000);
    private readonly Timer _timerPause = new(1000);

    /// <summary>
    /// Default buy amount shown before the user edits it.
    /// </summary>
    private decimal _stableCoinAmount = 100M;
    private decimal _pricePerTokenInStable;
    private decimal _minStableAmount;

    private decimal _maxStableAmount;

    private decimal _minTokenAmount;

    private decimal _maxTokenAmount;

    private decimal _totalSupply;

    private decimal _soldSupply;
    private decimal _percentageSoldSupply;

    private decimal _totalUserAmount;

    #endregion

    /// <summary>
    /// Every assignment recomputes TokenAmount as amount divided by price. A zero price divides by
    /// one, so before the price loads TokenAmount equals the stable amount. With a price of 0.05,
    /// 100 gives 2000 tokens.
    /// </summary>
    private decimal StableCoinAmount
    {
        get => _stableCoinAmount;
        set
        {
            _stableCoinAmount = value;
            TokenAmount = _stableCoinAmount / (_pricePerTokenInStable == decimal.Zero
                ? decimal.One
                : _pricePerTokenInStable);
        }
    }

    private decimal TokenAmount { get; set; }

    #region Components

    [CascadingParameter] public Loader Loader { get; set; } = null!;

    [Inject] private IWalletService WalletService { get; set; } = null!;

    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IToastService ToastService { get; set; } = null!;
    [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; } = null!;
    [Inject] private ILogger Logger { get; set; } = null!;

    [Inject] private ServiceManager ServiceManager { get; set; } = null!;

    #endregion

    private void ShowProjectDetails() => _showUserInvestment = false;

    private void ShowUserInvestments() => _showUserInvestment = true;

    /// <summary>
    /// Refreshes the figures that change as people buy: total sold and the tokens bought by the
    /// current account. The percentage is sold over total times 100, so 250000 of 1000000 gives 25.
    /// This relies on _totalSupply having been loaded by LoadInitialInfoData first; decimal.Divide
    /// throws DivideByZeroException if it is zero.
    /// </summary>
    private async Task LoadUpdatedInfoData()
    {
        if (ServiceManager.CrimeGoldPresaleService != null &&
            !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
        {
            _soldSupply = (await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeGoldPresaleService.SoldSupplyQueryAsync())).ToDecimal(TokenDecimals);
            _percentageSoldSupply = decimal.Divide(_soldSupply, _totalSupply) * 100M;
            _totalUserAmount = (await ServiceManager.ContinueWithException(async () =>
                        await ServiceManager.CrimeGoldPresaleService.TokensBoughtQueryAsync(
                            AppState.CurrentAccountAddress)))
                    .ToDecimal(TokenDecimals);
        }

        // Re-renders even when the presale service is unavailable and nothing was loaded.
        StateHasChanged();
    }

    /// <summary>
    /// Loads values that stay fixed during the presale: the schedule, whether the current account
    /// is whitelisted, the pay and token limits, the token price and the total supply.
    /// </summary>
    private async Task LoadInitialInfoData()
    {
        if (ServiceManager.CrimeGoldPresaleService != null &&
            !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
        {
            // The start is a Unix timestamp and the three durations are in seconds. Together they
            // define the sequence: whitelist window, then public sale, then pause.
            _presaleTimeStart = await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeGoldPresaleService.TimestampStartQueryAsync());
            _presaleWhitelistedDuration = await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeGoldPresaleService.WhitelistDurationPeriodQueryAsync());
            _presaleDuration = await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeGoldPresaleService.PresaleDurationQueryAsync());
            _presalePauseDuration = await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeGoldPresaleService.PauseAfterEndingDurationQueryAsync());

            Logger.LogWarning($"Presale: {_presaleTimeStart + _presaleWhitelistedDuration + _presaleDuration}");

            var currentAccount = AppState.CurrentAccountAddress;
            // Queried for the account active at load time. OnAppStateChange does not reload it, so
            // it follows the account only after another Initialize.
            _userIsWhitelisted =
                await ServiceManager.CrimeGoldPresaleService.WhitelistedUsersQueryAsync(currentAccount);
            Logger.LogWarning($"_userIsWhitelisted: {_userIsWhitelisted}");
            Logger.LogWarning($"whitelisted: {IsWhitelisted()}");


            // Diagnostic logs of the time-window conditions that IsWhitelisted combines.
            Logger.LogWarning(
                $"1: {_currentTimeStamp <= _presaleTimeStart + _presaleWhitelistedDuration + _presaleDuration}");
            Logger.LogWarning(
                $"2: {(_currentTimeStamp <= _presaleTimeStart + _presaleWhitelistedDuration + _presaleDuration)}");
            Logger.LogWarning($"3: {_currentTimeStamp > _presaleTimeStart + _presaleWhitelistedDuration}");
            Logger.LogWarning(
                $"4: {_currentTimeStamp <= _presaleTimeStart + _presaleWhitelistedDuration + _presaleDuration}");

            // The pay limits and price are converted with stable-coin decimals, while the token
            // limits and supply below use token decimals.
            _minStableAmount = (await ServiceManager.ContinueWithException(async () =>
                await ServiceManager.CrimeGoldPresaleService
                    .MinPayWithTokenAmountQueryAsync())).ToDecimal(
                UsdtDecimals);
            _maxStableAmount = (await ServiceManager.ContinueWithException(async () =>
                    await ServiceManager.CrimeGoldPresaleService
                        .MaxPayWithTokenAmountQueryAsync())).ToDecimal(
                UsdtDecimals);
            _pricePerTokenInStable = (await ServiceManager.ContinueWithException(async () =>
                    await ServiceManager.CrimeGoldPresaleService
                        .PricePerTokenInStableQueryAsync())).ToDecimal(
                UsdtDecimals);

            _minTokenAmount = (await ServiceManager.ContinueWithException(async () =>
                    await ServiceManager.CrimeGoldPresaleService
                        .MinCGoldAmountQueryAsync()))
                .ToDecimal(TokenDecimals);
            _maxTokenAmount = (await ServiceManager.ContinueWithException(async () =>
                    await ServiceManager.CrimeGoldPresaleService
                        .MaxCGoldAmountQueryAsync()))
                .ToDecimal(TokenDecimals);

            _totalSupply = (await ServiceManager.ContinueWithException(async () =>
                    await ServiceManager.CrimeGoldPresaleService
                        .TotalSuppplyAmountQueryAsync()))
                .ToDecimal(TokenDecimals);

            Logger.LogDebug($"_totalUserAmount: {_totalUserAmount}");
        }

        StateHasChanged();
    }

    /// <summary>
    /// Validates in order and stops at the first failed check with a toast. Checks are: positive
    /// amount, per-purchase maximum, overall spending cap, minimum. If all pass, it reads the
    /// allowance, requests approval, then pays. Any exception is only logged, with no toast.
    /// </summary>
    private async Task BuyOnClick()
    {
        try
        {
            if (ServiceManager.CrimeGoldPresaleService != null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
            {
                if (StableCoinAmount <= 0)
                {
                    ToastService.ShowError($"Your amount [{StableCoinAmount}] <= 0");
                    return;
                }

                if (StableCoinAmount > _maxStableAmount)
                {
                    ToastService.ShowError(
                        $"Your amount [{StableCoinAmount}] is higher than maximal buying amount [{_maxStableAmount}]");
                    return;
                }

                // Applies only once the account holds at least the max token amount. Example: with
                // max token 20000, 20000 bought at 0.05 counts as 1000 spent, and adding 100 gives
                // 1100. That exceeds a 1000 cap, so the buy is refused. Below max token the check
                // is skipped.
                if (_totalUserAmount >= _maxTokenAmount &&
                    (_totalUserAmount * _pricePerTokenInStable) + StableCoinAmount > _maxStableAmount)
                {
                    ToastService.ShowError(
                        $"You spent more than [{_maxStableAmount}]; Your expected amount: [{_totalUserAmount * _pricePerTokenInStable + StableCoinAmount}]");
                    return;
                }

                // The minimum applies only while the account holds fewer tokens than the token
                // minimum. After that, smaller top-up purchases pass.
                if (_totalUserAmount < _minTokenAmount && _minStableAmount > StableCoinAmount)
                {
                    ToastService.ShowError(
                        $"Your amount [{StableCoinAmount}] is lower than minimal buying amount [{_minStableAmount}]");
                    return;
                }

                // Contract-side integer amount, built with stable-coin decimals.
                var amount = StableCoinAmount.ToBigInteger(UsdtDecimals);

                // The allowance is read first, then IsApproveUserStableMetamask always sends a
                // fresh approval.
                var approvedAmount = await GetApprovedAmount();
                var isAlreadyApproved = await IsApproveUserStableMetamask();

                Logger.LogDebug($"approvedAmount: {approvedAmount}");
                Logger.LogDebug($"isAlreadyApproved: {isAlreadyApproved}");

                // Aborts only when there is no allowance and the approval failed. With an existing
                // allowance, a rejected approval still lets the payment go ahead.
                if (approvedAmount == decimal.Zero && !isAlreadyApproved)
                {
                    return;
                }

                Logger.LogWarning($"Amount: {amount}");

                // _web3 is set in Initialize, so this assumes Initialize has run. Gas price is
                // fetched fresh for each transaction.
                var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync(null);
                // Loader.WaitFor keeps the loader shown until the payment receipt arrives, and the
                // figures are refreshed only afterwards.
                await Loader.WaitFor(ServiceManager.CrimeGoldPresaleService.PayWithTokenRequestAndWaitForReceiptAsync(
                    new PayWithTokenFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress, StableCoinAmount = amount, GasPrice = gasPrice
                    }));
                await LoadUpdatedInfoData();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError($"Error message: {ex.Message}\n Error: {ex}");
        }
    }

    /// <summary>
    /// Sends an ERC-20 approve on the presale's pay token, with the presale contract as spender,
    /// and waits for the receipt. It returns true when the approval succeeds and also when the
    /// service is unavailable and nothing is sent. Any exception, including a rejection in the
    /// wallet, shows a toast and returns false.
    /// </summary>
    private async Task<bool> IsApproveUserStableMetamask()
    {
        try
        {
            if (ServiceManager.CrimeGoldPresaleService != null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
            {
                var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync(null);
                var tokenAddress =
                    await ServiceManager.CrimeGoldPresaleService.PayWithTokenAddressQueryAsync();

                var iErc20Service = new IERC20Service(_web3, tokenAddress);

                // The approved value is long.MaxValue, 9223372036854775807 raw units. At 6
                // decimals that is about 9.22 trillion stable units, so later buys need no new
                // approval.
                await Loader.WaitFor(iErc20Service.ApproveRequestAndWaitForReceiptAsync(new ApproveFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    Spender = ServiceManager.CrimeGoldPresaleService.ContractHandler.ContractAddress,
                    Value = new BigInteger(long.MaxValue),
                    GasPrice = gasPrice
                }));
            }

            StateHasChanged();

            return true;
        }
        catch
        {
            ToastService.ShowError("Approve Transaction was rejected");
            return false;
        }
    }

    /// <summary>
    /// Returns the current allowance the account has given the presale contract on the pay token,
    /// in stable-coin units. It returns 0 when the presale service is unavailable.
    /// </summary>
    private async Task<decimal> GetApprovedAmount()
    {
        if (ServiceManager.CrimeGoldPresaleService != null &&
            !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
        {
            var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync(null);
            var tokenAddress =
                await ServiceManager.CrimeGoldPresaleService.PayWithTokenAddressQueryAsync();

            var iErc20Service = new IERC20Service(_web3, tokenAddress);

            return (await iErc20Service.AllowanceQueryAsync(new AllowanceFunction
            {
                Spender = ServiceManager.CrimeGoldPresaleService.ContractHandler.ContractAddress,
                Owner = AppState.CurrentAccountAddress,
                GasPrice = gasPrice
            })).ToDecimal(
                UsdtDecimals);
        }

        return default;
    }

    /// <summary>
    /// Needs both the presale and token address entries. It sends the claim and awaits its
    /// submission, not a receipt. It then refreshes figures and asks the wallet to add the token
    /// with 18 decimals. Exceptions are only logged.
    /// </summary>
    private async Task ClaimOnClick()
    {
        try
        {
            if (ServiceManager.CrimeGoldPresaleService != null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]))
            {
                var gasPrice = await _web3!.Eth.GasPrice.SendRequestAsync(null);
                var amount = _totalUserAmount.ToBigInteger(UsdtDecimals);

                Logger.LogWarning($"Amount: {amount}");

                if (ServiceManager.CrimeGoldService != null && !string.IsNullOrEmpty(ServiceManager["CrimeGold"]))
                {
                    await Loader.WaitFor(
                        ServiceManager.CrimeGoldPresaleService.ClaimAmountRequestAsync(new ClaimAmountFunction
                        {
                            FromAddress = AppState.CurrentAccountAddress,
                            GasPrice = gasPrice
                        }));
                    await LoadUpdatedInfoData();

                    // Registers the token by its ServiceManager address so it appears in the
                    // user's wallet.
                    await WalletService.AddToWallet(ServiceManager["CrimeGold"], "CRIME", TokenDecimals,
                        "https://tokens.example/icons/crime.svg");
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError($"Error message: {ex.Message}\n Error: {ex}");
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true in two cases: a whitelisted user before
    /// the whitelist window ends, or anyone during the public window. Example with start 1000,
    /// whitelist 3600 and duration 86400: at 2000 only whitelisted users pass. From 4601 through
    /// 91000 everyone passes. The first branch has no lower bound, so a whitelisted user passes
    /// even before 1000.
    /// </summary>
    private bool IsWhitelisted()
    {
        return _currentTimeStamp <= _presaleTimeStart + _presaleWhitelistedDuration &&
                   _userIsWhitelisted &&
                   _currentTimeStamp <= _presaleTimeStart + _presaleWhitelistedDuration + _presaleDuration
               || _currentTimeStamp > _presaleTimeStart + _presaleWhitelistedDuration &&
               _currentTimeStamp <= _presaleTimeStart + _presaleWhitelistedDuration + _presaleDuration;
    }

    /// <summary>
    /// With neither a back-wallet client nor MetaMask available, nothing loads and
    /// _isComponentLoaded stays false.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!AppState.IsBackWalletClient && !AppState.IsMetamaskAvailable)
        {
            return;
        }

        await Loader.WaitFor(Initialize());
    }

    private async Task Initialize()
    {
        // Current time in Unix seconds, used for every countdown below.
        var unixTimestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        _currentTimeStamp = (ulong)unixTimestamp;

        Logger.LogWarning($"Time: {_currentTimeStamp}");

        _web3 = await EthereumHostProvider.GetWeb3Async();
        // Order matters: LoadInitialInfoData sets _totalSupply, which LoadUpdatedInfoData divides
        // by.
        await LoadInitialInfoData();
        await LoadUpdatedInfoData();

        // Example: start 1000, whitelist 3600, duration 86400 and pause 600 give public 4600, end
        // 91000 and pause end 91600.
        _presaleStartDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds((long)_presaleTimeStart);
        var presaleTimeStart = (long)(_presaleTimeStart + _presaleWhitelistedDuration);
        _presalePublicDateTimeOffset =
            DateTimeOffset.FromUnixTimeSeconds(presaleTimeStart);
        _presaleEndDateTimeOffset =
            DateTimeOffset.FromUnixTimeSeconds(presaleTimeStart + (long)_presaleDuration);

        var presaleDuration = (long)_presaleDuration + (long)_presalePauseDuration;

        _presalePauseDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(presaleTimeStart + presaleDuration);

        _startDateTimeOffset =
            DateTimeOffset.FromUnixTimeSeconds((long)(_presaleTimeStart - _currentTimeStamp));
        // Remaining seconds wrapped as epoch offsets. A phase already passed gives a negative
        // value, a date before the epoch, which sends it to the else branch below.
        _publicDateTimeOffset =
            DateTimeOffset.FromUnixTimeSeconds(presaleTimeStart - (long)_currentTimeStamp);
        _endDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(presaleTimeStart + (long)_presaleDuration -
                                                                (long)_currentTimeStamp);
        _pauseDateTimeOffset =
            DateTimeOffset.FromUnixTimeSeconds(
                presaleTimeStart + presaleDuration - (long)_currentTimeStamp);

        Logger.LogWarning($"Kek: {DateTimeOffset.MinValue.ToUnixTimeSeconds()}");

        // While time remains, the countdown is shown and ticked. Otherwise the absolute start date
        // is shown. The Enabled check keeps a repeat Initialize from starting a running timer
        // again.
        if (_startDateTimeOffset > _defaultDateTimeOffset)
        {
            if (!_timerStart.Enabled)
            {
                _timerStart.Start();
                // Each tick subtracts one second. When the countdown reaches the epoch, the timer
                // is stopped and disposed and Initialize runs again with a fresh clock to
                // recompute every phase.
                _timerStart.Elapsed += async (_, _) =>
                {
                    var timestamp = _startDateTimeOffset.ToUnixTimeSeconds() - 1;

                    if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                    {
                        _timerStart.Stop();
                        _timerStart.Dispose();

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

        // Same countdown pattern for the start of the public sale.
        if (_publicDateTimeOffset > _defaultDateTimeOffset)
        {
            if (!_timerPublicStart.Enabled)
            {
                _timerPublicStart.Start();
                _timerPublicStart.Elapsed += async (_, _) =>
                {
                    var timestamp = _publicDateTimeOffset.ToUnixTimeSeconds() - 1;

                    if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                    {
                        _timerPublicStart.Stop();
                        _timerPublicStart.Dispose();
                        StateHasChanged();
                        await Initialize();
                    }

                    _publicDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                    StateHasChanged();
                };
            }
        }
        else
        {
            _publicDateTimeOffset = _presalePublicDateTimeOffset;
        }

        // Same countdown pattern for the end of the presale.
        if (_endDateTimeOffset > _defaultDateTimeOffset)
        {
            if (!_timerEnd.Enabled)
            {
                _timerEnd.Start();
                _timerEnd.Elapsed += async (_, _) =>
                {
                    var timestamp = _endDateTimeOffset.ToUnixTimeSeconds() - 1;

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

        // Same countdown pattern for the end of the pause that follows the presale.
        if (_pauseDateTimeOffset > _defaultDateTimeOffset)
        {
            if (!_timerPause.Enabled)
            {
                _timerPause.Start();
                _timerPause.Elapsed += async (_, _) =>
                {
                    var timestamp = _pauseDateTimeOffset.ToUnixTimeSeconds() - 1;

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

        // Reassigning runs the setter so TokenAmount is recomputed with the now-loaded price, for
        // example 100 at 0.05 gives 2000.
        StableCoinAmount = _stableCoinAmount;

        // Tells the markup that loading has finished.
        _isComponentLoaded = true;

        StateHasChanged();
    }

    /// <summary>
    /// An account change refreshes only the sold supply and the new account's bought tokens. The
    /// whitelist status, limits and schedule keep the values from the last Initialize.
    /// </summary>
    protected override async Task OnAppStateChange(object sender, AppState newAccount)
    {
        await LoadUpdatedInfoData();

        StateHasChanged();
    }
}
