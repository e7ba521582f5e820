/*
 * Produces leaderboard rows for display, each carrying a display name alongside address, value and
 * reward. Every public Get method picks its source by fromDB. It either reads a stored leaderboard
 * from the HTTP API under the round key, or it looks up the round record and computes the rows
 * live through the inherited calculation at that record's contract round number. Both branches
 * feed one conversion helper, which walks the rows in order and asks the API for each address's
 * user info to fill in the name. When no user info comes back, a copy of the injected default
 * UserInfo is used instead.
 */
using Client.Services.CrimeCashGameRounds;
using Client.Services.Http;
using Domain.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain.GraphQl;
using Domain.CrimeCashGame;
using Domain.Leaderboard;

namespace Client.Services.Leaderboard;

public class LeaderboardService : LeaderboardServiceBase
{
    /// <summary>
    /// Serves only as a template: it is cloned when a user lookup returns null and is itself never
    /// changed here.
    /// </summary>
    private readonly UserInfo _defaultUserInfo;
	private readonly IHttpService _httpService;
    private readonly CrimeCashGameRoundsService _crimeCashGameRoundsService;

    public LeaderboardService(SubgraphQueryService subgraphQueryService, CrimeCashGameService crimeCashGameService, UserInfo defaultUserInfo, IHttpService httpService, CrimeCashGameRoundsService crimeCashGameRoundsService) 
        : base(subgraphQueryService, crimeCashGameService)
    {
        _defaultUserInfo = defaultUserInfo;
	    _httpService = httpService;
        _crimeCashGameRoundsService = crimeCashGameRoundsService;
    }

    /// <summary>
    /// block is forwarded only on the live branch; with fromDB true it is ignored and the round
    /// record is never fetched.
    /// </summary>
    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardOverallCrime(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            // Reads from the same path that AdminLeaderboardService.SaveLeaderboardOverallCrime
            // posts to for this round key.
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Overall/Crime/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            // Key and contract round may differ: key 3 with ContractRoundNumber 7 shows round 7's
            // live crime rows.
            crimersWithValueAndReward = await CalculateLeaderboardCrimeOverall(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    /// <summary>
    /// Same branching as the overall crime getter with the weapons path and calculation; block
    /// matters only when fromDB is false.
    /// </summary>
    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardOverallWeapons(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Overall/Weapons/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardWeaponsOverall(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardOverallPerks(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Overall/Perks/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardPerksOverall(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    /// <summary>
    /// Monthly getters take no month argument: the round key alone selects both the stored path and
    /// the round record used for the live calculation.
    /// </summary>
    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardMonthlyPower(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Monthly/Power/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardPowerMonthly(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardMonthlyCash(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Monthly/Cash/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardCashMonthly(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardMonthlyReferrals(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Monthly/Referrals/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardReferralsMonthly(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardMonthlyWeapons(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Monthly/Weapons/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardWeaponsMonthly(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardMonthlyPerks(int round, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Monthly/Perks/{round}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardPerksMonthly(currentRound.ContractRoundNumber, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    /// <summary>
    /// week is used in both branches, as the last path segment for the stored read and as a
    /// calculation argument for the live one; round 3, week 2 with fromDB reads
    /// Leaderboard/Weekly/Power/3/2.
    /// </summary>
    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardWeeklyPower(int round, int week, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
            crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Weekly/Power/{round}/{week}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardPowerWeekly(currentRound.ContractRoundNumber, week, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    public async Task<IEnumerable<NameWithValueAndReward>> GetLeaderboardWeeklyCash(int round, int week, bool fromDB = false, int? block = null)
    {
        IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward;
        if (fromDB)
        {
                crimersWithValueAndReward = await _httpService.GetAsync<IEnumerable<CrimerWithValueAndReward>>($"Leaderboard/Weekly/Cash/{round}/{week}");
        }
        else
        {
            var currentRound = await _crimeCashGameRoundsService.GetByKey(round);
            crimersWithValueAndReward = await CalculateLeaderboardCashWeekly(currentRound.ContractRoundNumber, week, block);
        }
        return await IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(crimersWithValueAndReward);
    }

    /// <summary>
    /// Fetches the crimer's UserInfo by contract address and returns its Name with each %20 turned
    /// into a space.
    /// </summary>
    private async Task<string> GetUserNameAsync(string userContractAddress)
    {
        // Cloning matters because the next line assigns Name; assigning it on _defaultUserInfo
        // directly would change the shared default for every later lookup.
        UserInfo userInfo = await _httpService.GetAsync<UserInfo>($"userinfo/{userContractAddress}") ?? (UserInfo)_defaultUserInfo.Clone();
        // Only the %20 sequence is decoded, for example Big%20Boss becomes Big Boss; other percent
        // escapes are left as they are.
        userInfo.Name = userInfo.Name.Replace("%20", " ");
        return userInfo.Name;
    }

    /// <summary>
    /// Copies Crimer, Value and Reward straight across and adds the resolved display name; the
    /// per-row HTTP call lives only in the Name initializer.
    /// </summary>
    private async Task<NameWithValueAndReward> CrimerWithValueAndRewardToNameWithValueAndReward(CrimerWithValueAndReward crimerWithValueAndReward)
    {
        // A Crimer equal to the fixed all-zero address gets an empty Name and triggers no user
        // lookup; any other address costs one GET to userinfo.
        var result = new NameWithValueAndReward 
        { 
            Name = (crimerWithValueAndReward.Crimer == "0x0000000000000000000000000000000000000000") ? "" : await GetUserNameAsync(crimerWithValueAndReward.Crimer),
            Address = crimerWithValueAndReward.Crimer, 
            Value = crimerWithValueAndReward.Value,
            Reward = crimerWithValueAndReward.Reward
        };
        return result;
    }

    /// <summary>
    /// Turns the raw rows into display rows in their original order, so rankings produced upstream
    /// keep their positions; an empty input yields an empty list without any request.
    /// </summary>
    private async Task<IEnumerable<NameWithValueAndReward>> IEnumerableCrimerWithValueAndRewardToIEnumerableNameWithValueAndReward(IEnumerable<CrimerWithValueAndReward> crimersWithValueAndReward)
    {
        var result = new List<NameWithValueAndReward>();
        foreach (var crimerWithValueAndReward in crimersWithValueAndReward)
        {
            // Each lookup is awaited before the next row starts, so n rows mean n sequential user
            // requests, less any all-zero addresses; if a lookup throws, the exception leaves the
            // loop and no partial list is returned.
            result.Add(await CrimerWithValueAndRewardToNameWithValueAndReward(crimerWithValueAndReward));   
        }
        // The concrete List is returned as an IEnumerable, already fully built, so enumerating it
        // again sends no further requests.
        return result;
    }
}
