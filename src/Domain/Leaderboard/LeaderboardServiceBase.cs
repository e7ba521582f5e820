/*
 * Computes ten-place leaderboards from subgraph statistics and prices each place as a share of a
 * gold reward read from the game contract. Each protected method fetches one statistic, projects
 * it to address-and-value pairs and passes them to Rank with its pool size in basis points. The
 * optional block number is passed both to the subgraph query and to the contract read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Domain.CrimeCashGame;
using Domain.GraphQl;
using Domain.Models.Entities;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;

namespace Domain.Leaderboard;

public abstract class LeaderboardServiceBase
{
    private const string ZeroAddress = "0x0000000000000000000000000000000000000000";
    /// <summary>
    /// Denominator for the pool constants below: 1000, 800 and 375 are 10%, 8% and 3.75% of the
    /// gold reward.
    /// </summary>
    private const int BasisPoints = 10000;
    private const int OverallBasisPoints = 1000;
    private const int MonthlyBasisPoints = 800;
    private const int WeeklyBasisPoints = 375;
    /// <summary>
    /// Share per place, first place first. The ten values sum to 100, so the places together split
    /// the whole pool, less rounding.
    /// </summary>
    private static readonly int[] PlaceSharesInPercent = { 25, 18, 14, 11, 9, 7, 6, 4, 3, 3 };
    /// <summary>
    /// Rewards are divided by 10^17, so they come out in units of 10^17 of the gold reward's unit.
    /// </summary>
    private static readonly BigInteger RewardUnit = BigInteger.Pow(10, 17);
    /// <summary>
    /// Day ranges per week, indexed by week - 1. A week outside 1 to 4 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static readonly (int FirstDay, int LastDay)[] Weeks = { (1, 7), (8, 15), (16, 23), (24, 30) };

    private readonly SubgraphQueryService _subgraphQueryService;
    private readonly CrimeCashGameService _crimeCashGameService;

    protected LeaderboardServiceBase(SubgraphQueryService subgraphQueryService, CrimeCashGameService crimeCashGameService)
    {
        _subgraphQueryService = subgraphQueryService;
        _crimeCashGameService = crimeCashGameService;
    }

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardCrimeOverall(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetCrimeGoldStakers(block)).Select(x => (x.Id, x.Staked)),
            OverallBasisPoints, block);

    /// <summary>
    /// The value per address is the number of weapon ids held. The perks board below counts perk
    /// ids the same way.
    /// </summary>
    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardWeaponsOverall(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetAllNftAssetsStatistics(block)).Select(x => (x.Id, (BigInteger)x.WeaponIds.Count)),
            OverallBasisPoints, block);

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardPerksOverall(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetAllNftAssetsStatistics(block)).Select(x => (x.Id, (BigInteger)x.PerkIds.Count)),
            OverallBasisPoints, block);

    /// <summary>
    /// Monthly boards read the per-season crimer records for the given round and rank one field of
    /// each.
    /// </summary>
    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardPowerMonthly(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetAllCrimerInfoStoragesBySeasonNumber(contractRoundNumber, block))
            .Select(x => (x.CrimerAddress, x.TotalCrimerPower)), MonthlyBasisPoints, block);

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardCashMonthly(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetAllCrimerInfoStoragesBySeasonNumber(contractRoundNumber, block))
            .Select(x => (x.CrimerAddress, x.CoinInHand)), MonthlyBasisPoints, block);

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardReferralsMonthly(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetAllCrimerInfoStoragesBySeasonNumber(contractRoundNumber, block))
            .Select(x => (x.CrimerAddress, x.AmountOfVerifiedReferrals)), MonthlyBasisPoints, block);

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardWeaponsMonthly(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetCrimerNftAssetsStatisticsBySeasonNumber(contractRoundNumber, block))
            .Select(x => (x.Crimer, (BigInteger)x.WeaponIds.Count)), MonthlyBasisPoints, block);

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardPerksMonthly(int contractRoundNumber, int? block = null) =>
        await Rank((await _subgraphQueryService.GetCrimerNftAssetsStatisticsBySeasonNumber(contractRoundNumber, block))
            .Select(x => (x.Crimer, (BigInteger)x.PerkIds.Count)), MonthlyBasisPoints, block);

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardPowerWeekly(int contractRoundNumber, int week, int? block = null)
    {
        // Week 2 reads days 8 to 15.
        var (firstDay, lastDay) = Weeks[week - 1];
        var purchases = await _subgraphQueryService.GetUserAssetsBySeasonNumberAndDays(contractRoundNumber, firstDay, lastDay, block);
        // Keeps only purchases whose asset type is 1 or 2. Each one contributes its hex-encoded
        // power times its count, and Rank sums these per address.
        return await Rank(purchases
            .Where(x => x.AssetType is 1 or 2)
            .Select(x => (x.Crimer, new HexBigInteger(x.Power).Value * x.Count)), WeeklyBasisPoints, block);
    }

    protected async Task<IEnumerable<CrimerWithValueAndReward>> CalculateLeaderboardCashWeekly(int contractRoundNumber, int week, int? block = null)
    {
        var (firstDay, lastDay) = Weeks[week - 1];
        var loots = await _subgraphQueryService.GetLootStatisticsBySeasonNumberAndDays(contractRoundNumber, firstDay, lastDay, block);
        // Stolen cash arrives hex-encoded and is parsed to BigInteger before ranking.
        return await Rank(loots.Select(x => (x.Crimer, new HexBigInteger(x.StolenCash).Value)), WeeklyBasisPoints, block);
    }

    private async Task<IEnumerable<CrimerWithValueAndReward>> Rank(IEnumerable<(string Crimer, BigInteger Value)> values, int poolBasisPoints, int? block)
    {
        // Reads the gold reward at the given block, or with no block parameter when none was
        // given.
        var goldRewardForCrimer = await _crimeCashGameService.GoldRewardForCrimerQueryAsync(
            block is null ? null : new BlockParameter(new HexBigInteger(block.Value)));
        // Merges entries for the same address regardless of letter case (keeping the first
        // spelling seen), sums them, drops totals of zero or below and keeps the ten largest. Ties
        // keep the order in which each address first appeared, because GroupBy and
        // OrderByDescending both preserve it.
        var top = values
            .GroupBy(x => x.Crimer, StringComparer.OrdinalIgnoreCase)
            .Select(group => (Crimer: group.Key, Value: group.Aggregate(BigInteger.Zero, (sum, x) => sum + x.Value)))
            .Where(x => x.Value > 0)
            .OrderByDescending(x => x.Value)
            .Take(PlaceSharesInPercent.Length)
            .ToList();

        // Always returns ten entries. Empty places get the zero address and value "0" but still
        // carry their reward. Example: gold 10^21, overall pool 1000 and first-place share 25 give
        // 10^21*1000*25 / (10000*100*10^17) = 250, with integer division truncating any remainder.
        return PlaceSharesInPercent.Select((share, place) => new CrimerWithValueAndReward
        {
            Crimer = place < top.Count ? top[place].Crimer : ZeroAddress,
            Value = place < top.Count ? top[place].Value.ToString() : "0",
            Reward = goldRewardForCrimer * poolBasisPoints * share / (BasisPoints * 100 * RewardUnit)
        }).ToList();
    }
}
