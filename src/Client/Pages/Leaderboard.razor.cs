/*
 * Code-behind for the leaderboard page at "/leaderboard". On initialization it loads the current
 * game round, works out the previous round and, for a wallet-connected user, the staked CRIME
 * balance and whether a season reward can be claimed for that previous round. The tab and filter
 * fields pick which LeaderboardService query FetchLeaderboard runs, and each handler updates a
 * field, refetches and re-renders. The other handlers send on-chain transactions through Nethereum
 * services: unstaking CRIME, claiming the season reward, and moving cash and LP stakes out of the
 * previous round.
 */
using System.Numerics;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Services.CrimeCashGameRounds;
using Client.Services.Http;
using Client.Services.Leaderboard;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimeBankInteraction;
using Domain.CrimeBankInteraction.ContractDefinition;
using Domain.CrimeCashGame;
using Domain.CrimeCashGame.ContractDefinition;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.CrimeGoldStaking;
using Domain.CrimeGoldStaking.ContractDefinition;
using Domain.CrimerInfoStorage;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Extensions;
using Domain.GraphQl;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.Hex.HexTypes;
using Nethereum.Web3;

namespace Client.Pages;

[Route("/leaderboard")]
public partial class Leaderboard : StateDataChangeableBase
{
    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private ILogger _logger { get; set; }

    [Inject]
    private SubgraphQueryService _subgraphQueryService { get; set; }

    [Inject]
    private IToastService _toastService { get; set; }

    [Inject]
    private ServiceManager _serviceManager { get; set; }

    [Inject]
    private IHttpService _httpService { get; set; }

    /// <summary>
    /// Each long-running call in this page is awaited through this cascaded loader's WaitFor, which
    /// hands back the wrapped task's result, as with the Web3 instance at initialization.
    /// </summary>
    [CascadingParameter]
    public Loader _loader { get; set; }

    /// <summary>
    /// The top-level tab; FetchLeaderboard reads only the sub-type field that matches it, so the
    /// other two sub-type fields keep their last value while unused.
    /// </summary>
    private enum LeaderboardType
    {
        Overall,
        Monthly,
        Weekly
    }

    private enum MonthlyLeaderboardTypes
    {
        Power,
        Cash,
        Referrals,
        Weapons,
        Perks
    }

    private enum OverallLeaderboardTypes
    {
        Crime,
        Weapons,
        Perks
    }

    private enum WeeklyLeaderboardTypes
    {
        Power,
        Cash
    }
    
    private LeaderboardType _leaderboardType;
    private OverallLeaderboardTypes _overallLeaderboardType;
    private MonthlyLeaderboardTypes _monthlyLeaderboardType;
    private WeeklyLeaderboardTypes _weeklyLeaderboardType;
    private int _actualRoundNumber;
    private int _previousRoundNumber;
    private int _round;
    private int _week;
    private LeaderboardService _leaderboardService;
    private CrimeCashGameRoundsService _crimeCashGameRoundsService;
    /// <summary>
    /// Raw result of the last query; _leaderboardList holds the same rows as a list so IsPlayer can
    /// index into them by position.
    /// </summary>
    private IEnumerable<NameWithValueAndReward> _leaderboard;
    private List<NameWithValueAndReward> _leaderboardList = new List<NameWithValueAndReward>();
    /// <summary>
    /// Proof and season reward for the current account in the previous round; null when the HTTP
    /// call returns nothing, and the claim button handler depends on it being set.
    /// </summary>
    private CrimerMerkleProof _crimerMerkleTreeProofs;
    private bool _crimerCanClaimReward;
    private string _columnStatName;
    /// <summary>
    /// Equal to DateTimeOffset.FromUnixTimeSeconds(0); UnstakeCrimeAmount compares its cooldown
    /// timestamp against it to choose the unstake path.
    /// </summary>
    private readonly DateTimeOffset _defaultDateTimeOffset = new DateTimeOffset(1970, 1, 1, 0, 0, 0,
        TimeSpan.Zero);
    private Web3 _web3;
    /// <summary>
    /// Token amounts are scaled by 10^18 between on-chain BigInteger units and the decimal shown on
    /// the page.
    /// </summary>
    private const int CrimeDecimals = 18;
    private decimal _stakeCrime;
    private const string _previousRoundCrimeCashGameAddress = "0x17F1EA652785F6C66EEAA03B5F1D46B54C9ABDD2";
    private CrimeCashGameService _previousRoundCrimeCashGameService;

    /// <summary>
    /// Order matters: the rounds service must be created and the current round read before the
    /// previous round number, the previous-round contract service and the reward check, and the
    /// leaderboard is fetched last. When no wallet is connected, _web3 and _stakeCrime keep their
    /// defaults.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (AppState.IsMetamaskConnected)
        {
            _web3 = await _loader.WaitFor(EthereumHostProvider.GetWeb3Async(), disableBackground: true);
            _stakeCrime =
                (await _serviceManager.CrimeGoldStakingService.StakedQueryAsync(AppState.CurrentAccountAddress))
                .ToDecimal(CrimeDecimals);
        }
        
        // Created here instead of injected because it must exist before LeaderboardService, which
        // receives it as a constructor argument.
        _crimeCashGameRoundsService = new CrimeCashGameRoundsService( _httpService);
        var currentCrimeCashGameRound = await _crimeCashGameRoundsService.GetCurrent();
        _actualRoundNumber = currentCrimeCashGameRound.ActualRoundNumber;
        _leaderboardType = LeaderboardType.Monthly;
        _overallLeaderboardType = OverallLeaderboardTypes.Crime;
        _monthlyLeaderboardType = MonthlyLeaderboardTypes.Power;
        _weeklyLeaderboardType = WeeklyLeaderboardTypes.Power;
        _round = _actualRoundNumber;
        // Starts on the week that contains the current round day, for example day 16 gives week 3.
        _week = DayToWeek(AppState.CurrentRoundDay);
        _leaderboardService = new LeaderboardService(_subgraphQueryService, _serviceManager.CrimeCashGameService,
            _serviceManager.DefaultUserInfo, _httpService, _crimeCashGameRoundsService);
        _columnStatName = "Power";

        // When the current round has finished, the "previous" round for rewards is the current
        // one; otherwise it is the one before. Example: actual round 5 gives 5 if finished and 4
        // if not.
        _previousRoundNumber = AppState.IsRoundFinished ? _actualRoundNumber : _actualRoundNumber - 1;
        _previousRoundCrimeCashGameService = new CrimeCashGameService(_web3,
            (await _crimeCashGameRoundsService.GetByKey(_previousRoundNumber)).CrimeCashGameAddress);

        var crimerMerkleTreeProofs =
            await _httpService.GetAsync<CrimerMerkleProof>(
                $"Leaderboard/CrimerMerkleProofs/{AppState.CurrentAccountAddress}/{_previousRoundNumber}");

        _crimerMerkleTreeProofs = crimerMerkleTreeProofs;
        // The on-chain claim check runs only when a proof came back with a positive reward, so
        // _crimerCanClaimReward stays false otherwise.
        if (_crimerMerkleTreeProofs != null && _crimerMerkleTreeProofs.TotalRewardForSeason > 0)
        {
            var crimerCanClaimRewardForSeasonRequest = new CrimerCanClaimRewardForSeasonFunction()
            {
                Crimer = AppState.CurrentAccountAddress,
                CrimerReward = _crimerMerkleTreeProofs.TotalRewardForSeason,
                PreviousRoundNumber =
                    Convert.ToUInt16((await _crimeCashGameRoundsService.GetByKey(_previousRoundNumber))
                        .ContractRoundNumber),
                CrimerdMerkleTreeProofs = _crimerMerkleTreeProofs.CrimerMerkleTreeProofs.ToByteList()
            };

            _crimerCanClaimReward =
                await _previousRoundCrimeCashGameService.CrimerCanClaimRewardForSeasonQueryAsync(
                    crimerCanClaimRewardForSeasonRequest);
        }

        await _loader.WaitFor(FetchLeaderboard());
    }

    /// <summary>
    /// Unstakes the whole staked balance. The decimal is scaled back to token units, so 1.5 becomes
    /// 1500000000000000000. Failures are only logged, and the component re-renders only on success.
    /// </summary>
    private async Task OnUnstakeBtnClicked()
    {
        try
        {
            var amount = _stakeCrime.ToBigInteger(CrimeDecimals);
            await _loader.WaitFor(UnstakeCrimeAmount(amount));
            StateHasChanged();
        }
        catch (Exception ex)
        {
            _logger.LogError($"Error: {ex}");
        }
    }

    /// <summary>
    /// Chooses between the no-fee and with-fee unstake calls from the staking contract's last stake
    /// time and cooldown, then waits for the receipt and decodes the first matching event, which
    /// First throws on if none is present.
    /// </summary>
    private async Task UnstakeCrimeAmount(BigInteger amount)
    {
        _logger.LogInformation($"UNSTAKING CRIME: {amount}");
        
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var unstakeWithoutFeeCooldown = (await _serviceManager.CrimeGoldStakingService.UnstakeWithoutFeeCooldownQueryAsync(
            new UnstakeWithoutFeeCooldownFunction()
            {
                FromAddress = AppState.CurrentAccountAddress,
            })).ToDecimal();
        
        // Builds a timestamp from the seconds left in the cooldown: last stake plus cooldown minus
        // now. Example: last stake 1000, cooldown 500, now 1200 gives FromUnixTimeSeconds(300).
        var unstakeCooldownRemainingTimestamp = DateTimeOffset.FromUnixTimeSeconds(
            (long) (await _serviceManager.CrimeGoldStakingService.LastStakeTimestampQueryAsync(AppState.CurrentAccountAddress)).ToDecimal() +
            (long) unstakeWithoutFeeCooldown - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        
        _logger.LogWarning($"{unstakeCooldownRemainingTimestamp}");

        // The no-fee path runs when that timestamp is at or after the current time, or at or
        // before _defaultDateTimeOffset, which covers a zero or negative remainder; any value in
        // between takes the with-fee path.
        if (unstakeCooldownRemainingTimestamp.UtcDateTime >= DateTimeOffset.UtcNow ||
            unstakeCooldownRemainingTimestamp <= _defaultDateTimeOffset)
        {
            var unstakeWithoutFeeEvent = (await _serviceManager.CrimeGoldStakingService
                    .UnstakeWithoutFeeRequestAndWaitForReceiptAsync(new UnstakeWithoutFeeFunction()
                {
                    Amount = amount,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPrice
                }))
                .DecodeAllEvents<UnstakeWithoutFeeEventDTO>()
                .First();
            
            _logger.LogDebug($"Decoded unstake event: ", unstakeWithoutFeeEvent.Event.Amount, unstakeWithoutFeeEvent.Event.StakerAddress);
        }
        else
        {
            var unstakeWithFeeEvent = (await _serviceManager.CrimeGoldStakingService.UnstakeWithFeeRequestAndWaitForReceiptAsync(
                    new UnstakeWithFeeFunction
                    {
                        Amount = amount,
                        FromAddress = AppState.CurrentAccountAddress,
                        GasPrice = gasPrice
                    }))
                .DecodeAllEvents<UnstakeWithFeeEventDTO>()
                .First();
            
            _logger.LogDebug($"Decoded unstake event: ", unstakeWithFeeEvent.Event.SendedAmount,
                unstakeWithFeeEvent.Event.BurnedAmount,
                unstakeWithFeeEvent.Event.StakerAddress);
        }
    }

    /// <summary>
    /// Marks the row at position i as the connected account, ignoring the case of the hex address;
    /// the List indexer throws if i is out of range.
    /// </summary>
    private bool IsPlayer(int i) =>
        string.Equals(_leaderboardList[i].Address, AppState.CurrentAccountAddress,
            StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Switching the top-level tab resets the column heading to that tab's default and refetches
    /// with whatever sub-type is already stored for it.
    /// </summary>
    private async Task OnLeaderboardTypeChange(LeaderboardType leaderboardType)
    {
        _leaderboardType = leaderboardType;
        _columnStatName = _leaderboardType switch
        {
            LeaderboardType.Overall => "Crime",
            LeaderboardType.Monthly => "Power",
            LeaderboardType.Weekly => "Power",
            _ => _columnStatName
        };

        await _loader.WaitFor(FetchLeaderboard());
    }

    /// <summary>
    /// Each sub-type handler stores the choice, sets the matching column heading and refetches; the
    /// default switch arms keep the old heading for any unlisted value.
    /// </summary>
    private async Task OnOverallLeaderboardTypesChange(OverallLeaderboardTypes overallLeaderboardType)
    {
        _overallLeaderboardType = overallLeaderboardType;
        _columnStatName = _overallLeaderboardType switch
        {
            OverallLeaderboardTypes.Crime => "Crime",
            OverallLeaderboardTypes.Perks => "Perks",
            OverallLeaderboardTypes.Weapons => "Weapons",
            _ => _columnStatName
        };

        await _loader.WaitFor(FetchLeaderboard());
    }

    private async Task OnMonthlyLeaderboardTypesChange(MonthlyLeaderboardTypes monthlyLeaderboardType)
    {
        _monthlyLeaderboardType = monthlyLeaderboardType;
        _columnStatName = _monthlyLeaderboardType switch
        {
            MonthlyLeaderboardTypes.Cash => "Cash",
            MonthlyLeaderboardTypes.Power => "Power",
            MonthlyLeaderboardTypes.Referrals => "Referrals",
            MonthlyLeaderboardTypes.Perks => "Perks",
            MonthlyLeaderboardTypes.Weapons => "Weapons",
            _ => _columnStatName
        };

        await _loader.WaitFor(FetchLeaderboard());
    }

    private async Task OnWeeklyLeaderboardTypesChange(WeeklyLeaderboardTypes weeklyLeaderboardType)
    {
        _weeklyLeaderboardType = weeklyLeaderboardType;
        _columnStatName = _weeklyLeaderboardType switch
        {
            WeeklyLeaderboardTypes.Power => "Power",
            WeeklyLeaderboardTypes.Cash => "Cash",
            _ => _columnStatName
        };

        await _loader.WaitFor(FetchLeaderboard());
    }

    /// <summary>
    /// Week and round steppers change the selection by one and refetch. The new _round also decides
    /// in FetchLeaderboard whether data comes from the database.
    /// </summary>
    private async Task OnWeekIncrease()
    {
        _week++;
        await _loader.WaitFor(FetchLeaderboard());
    }

    private async Task OnWeekDecrease()
    {
        _week--;
        await _loader.WaitFor(FetchLeaderboard());
    }

    private async Task OnRoundIncrease()
    {
        _round++;
        await _loader.WaitFor(FetchLeaderboard());
    }

    private async Task OnRoundDecrease()
    {
        _round--;
        await _loader.WaitFor(FetchLeaderboard());
    }

    /// <summary>
    /// Sends the query matching the tab and sub-type. Every call passes fromDB true for rounds
    /// before the actual one, for example round 4 while round 5 is current, and false for the
    /// current round. The week is used only for weekly boards.
    /// </summary>
    private async Task FetchLeaderboard()
    {
        switch (_leaderboardType)
        {
            case LeaderboardType.Overall:
                _leaderboard = _overallLeaderboardType switch
                {
                    OverallLeaderboardTypes.Crime =>
                        await _leaderboardService.GetLeaderboardOverallCrime(_round, fromDB: _round < _actualRoundNumber),
                    OverallLeaderboardTypes.Weapons => await _leaderboardService.GetLeaderboardOverallWeapons(_round,
                        fromDB: _round < _actualRoundNumber),
                    OverallLeaderboardTypes.Perks => await _leaderboardService.GetLeaderboardOverallPerks(_round,
                        fromDB: _round < _actualRoundNumber),
                    _ => _leaderboard
                };

                break;
            case LeaderboardType.Monthly:
                _leaderboard = _monthlyLeaderboardType switch
                {
                    MonthlyLeaderboardTypes.Power => await _leaderboardService.GetLeaderboardMonthlyPower(_round,
                        fromDB: _round < _actualRoundNumber),
                    MonthlyLeaderboardTypes.Cash => await _leaderboardService.GetLeaderboardMonthlyCash(_round,
                        fromDB: _round < _actualRoundNumber),
                    MonthlyLeaderboardTypes.Referrals => await _leaderboardService.GetLeaderboardMonthlyReferrals(
                        _round, fromDB: _round < _actualRoundNumber),
                    MonthlyLeaderboardTypes.Weapons => await _leaderboardService.GetLeaderboardMonthlyWeapons(_round,
                        fromDB: _round < _actualRoundNumber),
                    MonthlyLeaderboardTypes.Perks => await _leaderboardService.GetLeaderboardMonthlyPerks(_round,
                        fromDB: _round < _actualRoundNumber),
                    _ => _leaderboard
                };

                break;
            case LeaderboardType.Weekly:
                _leaderboard = _weeklyLeaderboardType switch
                {
                    WeeklyLeaderboardTypes.Power => await _leaderboardService.GetLeaderboardWeeklyPower(_round, _week,
                        fromDB: _round < _actualRoundNumber),
                    WeeklyLeaderboardTypes.Cash => await _leaderboardService.GetLeaderboardWeeklyCash(_round, _week,
                        fromDB: _round < _actualRoundNumber),
                    _ => _leaderboard
                };

                break;
        }

        // Materialized so the view and IsPlayer can index rows; this throws if no query arm ran
        // while _leaderboard was still null.
        _leaderboardList = _leaderboard.ToList();
        StateHasChanged();
    }

    /// <summary>
    /// Maps a round day to one of four weeks: 1 to 7 gives 1, 8 to 15 gives 2, 16 to 23 gives 3, 24
    /// to 30 gives 4. Zero and negative days give 1, and anything above 30 throws, which would
    /// abort OnInitializedAsync.
    /// </summary>
    private int DayToWeek(int day)
    {
        return day <= 7
            ? 1
            : day <= 15
                ? 2
                : day <= 23
                    ? 3
                    : day <= 30
                        ? 4
                        : throw new Exception($"Invalid day in DayToWeek(day). Day == {day}");
    }

    /// <summary>
    /// Claims the season reward on the previous round's contract with the same reward, round number
    /// and proof used by the initial CrimerCanClaimReward check. The flag is cleared only after the
    /// receipt arrives, so a thrown exception leaves it set.
    /// </summary>
    private async Task OnClaimRewardBtnClick()
    {
        var gasPrice =
            await _loader.WaitFor(_web3.Eth.GasPrice.SendRequestAsync());
        await _loader.WaitFor(
            _previousRoundCrimeCashGameService.ClaimCGoldRewardRequestAndWaitForReceiptAsync(
                new ClaimCGoldRewardFunction()
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    CrimerReward = _crimerMerkleTreeProofs.TotalRewardForSeason,
                    PreviousRoundNumber =
                        Convert.ToUInt16((await _crimeCashGameRoundsService.GetByKey(_previousRoundNumber))
                            .ContractRoundNumber),
                    CrimerdMerkleTreeProofs = _crimerMerkleTreeProofs.CrimerMerkleTreeProofs.ToByteList(),
                    GasPrice = gasPrice
                }));

        _crimerCanClaimReward = false;
    }
    
    /// <summary>
    /// Runs the two previous-round steps in order, so a failure while withdrawing skips the LP
    /// unstake. Any exception is reduced to its message in the log and a generic error toast.
    /// </summary>
    private async Task WithdrawCrimeCashAndUnstakeLpTokensFromPrevRound()
    {
        try
        {
            await _loader.WaitFor(WithdrawCrimeCashFromPrevRound());
            await _loader.WaitFor(UnstakeLpTokensFromPrevRound());
        }
        catch (Exception ex)
        {
            _logger.LogError("WithdrawCrimeCashAndUnstakeLPTokensFromPrevRound: " +
                             ex.Message);
            _toastService.ShowError("Error");
        }
    }

    /// <summary>
    /// Uses AppState.RoundNumber minus one, not _previousRoundNumber, as the round.
    /// Convert.ToUInt16 throws when RoundNumber is 0. It returns without a toast when the game
    /// service is missing.
    /// </summary>
    private async Task WithdrawCrimeCashFromPrevRound()
    {
        var prevRoundNumber = Convert.ToUInt16(AppState.RoundNumber - 1);
        var crimeCashAddress =
            await _httpService.GetAsync<CCashAddresses>($"Contracts/ccash/{prevRoundNumber}");

        // The cash contract address for that round is looked up over HTTP, and the game contract
        // maps it to the storage contract that holds the crimer record.
        if (_serviceManager.CrimeCashGameService is null) return;
        var crimerInfoStorageAddress =
            await _serviceManager.CrimeCashGameService.CrimerInfoStorageAddressByCrimeCashAddressQueryAsync(
                crimeCashAddress.CrimeCash);
        var crimerInfoStorageService = new CrimerInfoStorageService(_web3,
            crimerInfoStorageAddress);
        var crimer =
            (await crimerInfoStorageService.GetCrimerQueryAsync(AppState.CurrentAccountAddress)).Crimer;
        // A withdrawal is sent only when bank plus cash for the account is positive.
        if (crimer.Bank + crimer.Cash > 0)
        {
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            if (_serviceManager.CrimeBankInteractionService is not null)
                await _serviceManager.CrimeBankInteractionService.WithdrawAllTokensFromPreviousSeasonGameRequestAndWaitForReceiptAsync(
                    new WithdrawAllTokensFromPreviousSeasonGameFunction()
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        OldCrimeCashAddress = crimeCashAddress.CrimeCash,
                        GasPrice = gasPrice
                    });
            _toastService.ShowSuccess("WithdrawCrimeCashFromPrevRound: Success");
        }
        else
        {
            _toastService.ShowInfo("WithdrawCrimeCashFromPrevRound: No ccash to withdraw");
        }
    }

    /// <summary>
    /// Walks every pool of the previous round by index, skipping pools that do not exist or are
    /// crime-cash pools, and unstakes the account's full balance from each remaining pool with a
    /// positive balance.
    /// </summary>
    private async Task UnstakeLpTokensFromPrevRound()
    {
        var prevRoundNumber = Convert.ToUInt16(AppState.RoundNumber - 1);
        if (_serviceManager.CrimeCashGamePoolsService is null) return;
        var allPools =
            (await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(prevRoundNumber)).ReturnValue1;
        var isUnstaked = false;
        // One gas price is fetched before the loop and reused for every unstake transaction, which
        // are sent one after another, each awaited to its receipt.
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        for (int i = 0; i < allPools.Count; i++)
        {
            if (!allPools[i].Exists || allPools[i].IsCrimeCash) continue;

            var stakerBalance =
                await _serviceManager.CrimeCashGamePoolsService.GetStakerBalanceQueryAsync(prevRoundNumber, i,
                    AppState.CurrentAccountAddress);
            if (stakerBalance > 0)
            {
                await _serviceManager.CrimeCashGamePoolsService.UnstakeLpRequestAndWaitForReceiptAsync(
                    new UnstakeLpFunction()
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        PoolIndex = i,
                        RoundNumber = prevRoundNumber,
                        Amount = stakerBalance,
                        GasPrice = gasPrice
                    });
                isUnstaked = true;
            }
        }

        // A success toast shows if at least one pool was unstaked; otherwise an info toast says
        // there was nothing to unstake.
        if (isUnstaked)
        {
            _toastService.ShowSuccess("UnstakeLPTokensFromPrevRound: Success");
        }
        else
        {
            _toastService.ShowInfo("UnstakeLPTokensFromPrevRound: No token to unstake");
        }
    }
}
