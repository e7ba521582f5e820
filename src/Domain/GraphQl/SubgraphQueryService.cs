/*
 * Supplies typed subgraph reads for per-user and per-season assets, fund moves, claim rewards,
 * loot, crimer info storages, referrals, NFT assets and stakers. Entity names and field lists live
 * in constants, where clauses are interpolated strings with Address doing the quoting, and each
 * read goes through the SubgraphQueryBuilder helpers: QueryListAsync for one page chosen by first
 * and skip, QueryAllAsync to drain all pages, and CountAsync for totals. Enum sort choices map to
 * field names, and a choice with no mapping yields no ordering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain.Enums.OrderByTypes;
using Domain.GraphQl.Models;
using GraphQL;
using Newtonsoft.Json;
using static Domain.GraphQl.SubgraphQueryBuilder;

namespace Domain.GraphQl;

public class SubgraphQueryService
{
    /// <summary>
    /// Each entity name is both the top-level query field and the key QueryListAsync reads the list
    /// from, so it must match the subgraph schema exactly; fields requested that a model lacks,
    /// such as id, arrive but are not mapped onto any property.
    /// </summary>
    private const string UserAssetsStatistics = "userAssetsStatistics";
    private const string UserAssetsFields = "id crimer assetType assetIndex cost price power count roundDay time";
    private const string FundMoveStatistics = "fundMoveStatistics";
    private const string FundMoveFields = "id crimer type amount roundDay time";
    private const string ClaimRewardsStatistics = "claimRewardsStatistics";
    private const string ClaimRewardsFields = "id crimer poolIndex payoutMode amount roundDay time";
    private const string LootStatistics = "lootStatistics";
    private const string LootFields = "id crimer lootedCrimer stolenCash roundDay time";
    private const string CrimerInfoStorages = "crimerInfoStorages";
    private const string CrimerInfoStorageFields = "id crimerAddress coinInHand totalCrimerPower amountReferral amountOfVerifiedReferrals";
    private const string ReferralStatistics = "referralStatistics";
    private const string ReferralFields = "id crimer referral time";
    private const string NftAssetsStatistics = "nftAssetsStatistics";
    private const string NftAssetsFields = "id weaponIds perkIds";
    private const string CrimerNftAssetsStatistics = "crimerNftAssetsStatistics";
    private const string CrimerNftAssetsFields = "id crimer weaponIds perkIds";
    private const string CrimeGoldStakers = "crimeGoldStakers";
    private const string CrimeGoldStakerFields = "id staked";
    /// <summary>
    /// These two names, with ClaimRewardsStatistics, also become keys in the combined
    /// GetRewardsStatisticsByUser response, and each key fills the UserRewardsStatisticsGraphModel
    /// property of the same name.
    /// </summary>
    private const string PoolsStatistics = "poolsStatistics";
    private const string PoolFields = "id roundDay members totalLocked";
    private const string PoolsUserStakeStatistics = "poolsUserStakeStatistics";
    private const string PoolUserStakeFields = "id roundDay totalLockedByDay totalUnlockedByDay";

    private readonly GraphQlQueryService _graphQlQueryService;

    public SubgraphQueryService(GraphQlQueryService graphQlQueryService)
    {
        _graphQlQueryService = graphQlQueryService;
    }

    /// <summary>
    /// JsonProperty binds the response's _meta key to Meta, since default name matching would not
    /// link the two.
    /// </summary>
    private class MetaResponse
    {
        [JsonProperty("_meta")]
        public MetaGraphModel Meta { get; set; }
    }

    /// <summary>
    /// Counts a user's asset rows for one season and asset type with the same filter as
    /// GetPartUserAssetsByUserAndSeasonNumber, so the count and the pages cover the same rows.
    /// </summary>
    public Task<int> GetUserAssetsByUserAndSeasonNumberCount(string user, int seasonNumber, int assetType) =>
        _graphQlQueryService.CountAsync(UserAssetsStatistics,
            $"crimer: {Address(user)}, seasonNumber: {seasonNumber}, assetType: {assetType}");

    /// <summary>
    /// Returns one page of those rows: the first rows after skipping skip, sorted by the field
    /// orderBy maps to.
    /// </summary>
    public async Task<IEnumerable<UserAssetsGraphModel>> GetPartUserAssetsByUserAndSeasonNumber(string user, int seasonNumber,
        int assetType, AssetOrderByType orderBy, OrderByDirectionType direction, int first, int skip)
    {
        // Example: Cost with Descending adds orderBy: cost, orderDirection: desc; None gives null,
        // and Arguments then drops both, so direction has no effect.
        var orderByField = orderBy switch
        {
            AssetOrderByType.Day => "roundDay",
            AssetOrderByType.Time => "time",
            AssetOrderByType.Cost => "cost",
            AssetOrderByType.Power => "power",
            _ => null
        };
        return await _graphQlQueryService.QueryListAsync<UserAssetsGraphModel>(UserAssetsStatistics,
            Arguments($"crimer: {Address(user)}, seasonNumber: {seasonNumber}, assetType: {assetType}", first, skip, orderByField, direction),
            UserAssetsFields);
    }

    /// <summary>
    /// Drains all of a user's asset rows for the season across every asset type, as no assetType
    /// filter is set.
    /// </summary>
    public async Task<IEnumerable<UserAssetsGraphModel>> GetUserAssetsByUserAndSeasonNumber(string user, int seasonNumber) =>
        await _graphQlQueryService.QueryAllAsync<UserAssetsGraphModel>(UserAssetsStatistics,
            $"crimer: {Address(user)}, seasonNumber: {seasonNumber}", UserAssetsFields);

    /// <summary>
    /// Drains a season's asset rows whose roundDay lies from fromDay through toDay, both ends
    /// included; a non-null block fixes every page to that block number.
    /// </summary>
    public async Task<IEnumerable<UserAssetsGraphModel>> GetUserAssetsBySeasonNumberAndDays(int seasonNumber, int fromDay, int toDay, int? block) =>
        await _graphQlQueryService.QueryAllAsync<UserAssetsGraphModel>(UserAssetsStatistics,
            $"seasonNumber: {seasonNumber}, roundDay_gte: {fromDay}, roundDay_lte: {toDay}", UserAssetsFields, block);

    /// <summary>
    /// Counts a user's fund moves of one type in a season; type is written into the filter as a raw
    /// integer.
    /// </summary>
    public Task<int> GetFundMoveStatisticsCount(string user, int seasonNumber, int type) =>
        _graphQlQueryService.CountAsync(FundMoveStatistics,
            $"crimer: {Address(user)}, seasonNumber: {seasonNumber}, type: {type}");

    /// <summary>
    /// One page of fund moves under the same filter as the count above, sorted through
    /// CashOrderByField.
    /// </summary>
    public async Task<IEnumerable<FundMoveStatisticsGraphModel>> GetPartFundMoveStatisticsOrderByParam(string user, int seasonNumber,
        int type, CashOrderByType orderBy, OrderByDirectionType direction, int first, int skip) =>
        await _graphQlQueryService.QueryListAsync<FundMoveStatisticsGraphModel>(FundMoveStatistics,
            Arguments($"crimer: {Address(user)}, seasonNumber: {seasonNumber}, type: {type}", first, skip, CashOrderByField(orderBy), direction),
            FundMoveFields);

    /// <summary>
    /// One page of a user's claim rewards in a season, sorted through CashOrderByField.
    /// </summary>
    public async Task<IEnumerable<ClaimRewardsStatisticsGraphModel>> GetPartClaimRewardsStatisticsByUserAndSeasonNumber(string user,
        int seasonNumber, CashOrderByType orderBy, OrderByDirectionType direction, int first, int skip) =>
        await _graphQlQueryService.QueryListAsync<ClaimRewardsStatisticsGraphModel>(ClaimRewardsStatistics,
            Arguments($"crimer: {Address(user)}, seasonNumber: {seasonNumber}", first, skip, CashOrderByField(orderBy), direction),
            ClaimRewardsFields);

    public Task<int> GetClaimRewardsStatisticsByUserAndSeasonNumberCount(string user, int seasonNumber) =>
        _graphQlQueryService.CountAsync(ClaimRewardsStatistics, $"crimer: {Address(user)}, seasonNumber: {seasonNumber}");

    /// <summary>
    /// One page of loot rows whose crimer field is the user.
    /// </summary>
    public Task<IEnumerable<LootStatisticsGraphModel>> GetPartLootStatisticsByUserAndSeasonNumber(string user, int seasonNumber,
        LootOrderByType orderBy, OrderByDirectionType direction, int first, int skip) =>
        GetPartLootStatistics($"crimer: {Address(user)}, seasonNumber: {seasonNumber}", orderBy, direction, first, skip);

    /// <summary>
    /// Same as above, but matching rows whose lootedCrimer is the user.
    /// </summary>
    public Task<IEnumerable<LootStatisticsGraphModel>> GetPartLootStatisticsByOthersAndSeasonNumber(string user, int seasonNumber,
        LootOrderByType orderBy, OrderByDirectionType direction, int first, int skip) =>
        GetPartLootStatistics($"lootedCrimer: {Address(user)}, seasonNumber: {seasonNumber}", orderBy, direction, first, skip);

    /// <summary>
    /// Counts with the same filter as GetPartLootStatisticsByUserAndSeasonNumber, so totals and
    /// pages agree.
    /// </summary>
    public Task<int> GetLootStatisticsByUserAndSeasonNumberCount(string user, int seasonNumber) =>
        _graphQlQueryService.CountAsync(LootStatistics, $"crimer: {Address(user)}, seasonNumber: {seasonNumber}");

    public Task<int> GetLootStatisticsByOthersAndSeasonNumberCount(string user, int seasonNumber) =>
        _graphQlQueryService.CountAsync(LootStatistics, $"lootedCrimer: {Address(user)}, seasonNumber: {seasonNumber}");

    /// <summary>
    /// Drains a season's loot rows for an inclusive roundDay range, optionally fixed to one block.
    /// </summary>
    public async Task<IEnumerable<LootStatisticsGraphModel>> GetLootStatisticsBySeasonNumberAndDays(int seasonNumber, int fromDay, int toDay, int? block) =>
        await _graphQlQueryService.QueryAllAsync<LootStatisticsGraphModel>(LootStatistics,
            $"seasonNumber: {seasonNumber}, roundDay_gte: {fromDay}, roundDay_lte: {toDay}", LootFields, block);

    /// <summary>
    /// One page of a season's storages with no orderBy argument.
    /// </summary>
    public async Task<IEnumerable<CrimerInfoStorageGraphModel>> GetPartCrimerInfoStoragesBySeasonNumber(int seasonNumber, int first, int skip) =>
        await _graphQlQueryService.QueryListAsync<CrimerInfoStorageGraphModel>(CrimerInfoStorages,
            Arguments($"seasonNumber: {seasonNumber}", first, skip), CrimerInfoStorageFields);

    public async Task<IEnumerable<CrimerInfoStorageGraphModel>> GetPartCrimerInfoStoragesBySeasonNumberOrderByParam(int seasonNumber,
        CrimerInfoStorageOrderByType orderBy, OrderByDirectionType direction, int first, int skip)
    {
        // Any choice other than Power or CoinInHand gives null, which drops both sort arguments.
        var orderByField = orderBy switch
        {
            CrimerInfoStorageOrderByType.Power => "totalCrimerPower",
            CrimerInfoStorageOrderByType.CoinInHand => "coinInHand",
            _ => null
        };
        return await _graphQlQueryService.QueryListAsync<CrimerInfoStorageGraphModel>(CrimerInfoStorages,
            Arguments($"seasonNumber: {seasonNumber}", first, skip, orderByField, direction), CrimerInfoStorageFields);
    }

    /// <summary>
    /// Drains a season's storages whose crimerAddress is in the list; every address goes into one
    /// where clause, lowercased and quoted by AddressList.
    /// </summary>
    public async Task<IEnumerable<CrimerInfoStorageGraphModel>> GetCrimerInfoStorageBySeasonNumberAndAddressList(int seasonNumber,
        IEnumerable<string> addresses) =>
        await _graphQlQueryService.QueryAllAsync<CrimerInfoStorageGraphModel>(CrimerInfoStorages,
            $"seasonNumber: {seasonNumber}, crimerAddress_in: {AddressList(addresses)}", CrimerInfoStorageFields);

    /// <summary>
    /// Drains every storage of the season, optionally fixed to one block.
    /// </summary>
    public async Task<IEnumerable<CrimerInfoStorageGraphModel>> GetAllCrimerInfoStoragesBySeasonNumber(int seasonNumber, int? block) =>
        await _graphQlQueryService.QueryAllAsync<CrimerInfoStorageGraphModel>(CrimerInfoStorages,
            $"seasonNumber: {seasonNumber}", CrimerInfoStorageFields, block);

    /// <summary>
    /// Lowercases and quotes the id inline and asks for at most one row; FirstOrDefault returns
    /// null when none matches.
    /// </summary>
    public async Task<CrimerInfoStorageGraphModel> GetCrimerInfoStorageById(string id) =>
        (await _graphQlQueryService.QueryListAsync<CrimerInfoStorageGraphModel>(CrimerInfoStorages,
            Arguments($"id: \"{id.ToLowerInvariant()}\"", 1), CrimerInfoStorageFields)).FirstOrDefault();

    /// <summary>
    /// Counts with the same season filter as GetAllCrimerInfoStoragesBySeasonNumber.
    /// </summary>
    public Task<int> GetAllCrimerInfoStoragesBySeasonNumberCount(int seasonNumber) =>
        _graphQlQueryService.CountAsync(CrimerInfoStorages, $"seasonNumber: {seasonNumber}");

    /// <summary>
    /// Drains rows whose referral field is the user for the season, returning each row's crimer and
    /// time.
    /// </summary>
    public async Task<IEnumerable<ReferralStatisticsGraphModel>> GetReferralsStatisticsByUserAndCrimerId(string user, int seasonNumber) =>
        await _graphQlQueryService.QueryAllAsync<ReferralStatisticsGraphModel>(ReferralStatistics,
            $"referral: {Address(user)}, seasonNumber: {seasonNumber}", ReferralFields);

    /// <summary>
    /// Asks for at most one entry whose id is the address; Address lowercases it again, so input
    /// case does not matter, and null comes back when none matches.
    /// </summary>
    public async Task<NftAssetsStatisticGraphModel> GetNftAssetsStatisticByUser(string userLowerCase) =>
        (await _graphQlQueryService.QueryListAsync<NftAssetsStatisticGraphModel>(NftAssetsStatistics,
            Arguments($"id: {Address(userLowerCase)}", 1), NftAssetsFields)).FirstOrDefault();

    /// <summary>
    /// where is null, so Arguments leaves out the where argument and every entry is drained.
    /// </summary>
    public async Task<IEnumerable<NftAssetsStatisticGraphModel>> GetAllNftAssetsStatistics(int? block) =>
        await _graphQlQueryService.QueryAllAsync<NftAssetsStatisticGraphModel>(NftAssetsStatistics, null, NftAssetsFields, block);

    /// <summary>
    /// Drains the season's crimer NFT asset rows, optionally fixed to one block.
    /// </summary>
    public async Task<IEnumerable<CrimerNftAssetsStatisticGraphModel>> GetCrimerNftAssetsStatisticsBySeasonNumber(int seasonNumber, int? block) =>
        await _graphQlQueryService.QueryAllAsync<CrimerNftAssetsStatisticGraphModel>(CrimerNftAssetsStatistics,
            $"seasonNumber: {seasonNumber}", CrimerNftAssetsFields, block);

    /// <summary>
    /// staked_gt: 0 keeps only stakers with a positive stake.
    /// </summary>
    public async Task<IEnumerable<CrimeGoldStakerGraphModel>> GetCrimeGoldStakers(int? block) =>
        await _graphQlQueryService.QueryAllAsync<CrimeGoldStakerGraphModel>(CrimeGoldStakers, "staked_gt: 0", CrimeGoldStakerFields, block);

    /// <summary>
    /// Sends one request with three top-level selections: the pool's statistics under the pool and
    /// season filter, and the user's claim rewards and stake statistics under that filter plus the
    /// crimer. Each list holds at most PageSize rows, as no further pages are requested.
    /// </summary>
    public Task<UserRewardsStatisticsGraphModel> GetRewardsStatisticsByUser(string user, int poolIndex, int seasonNumber)
    {
        var pool = $"poolIndex: {poolIndex}, seasonNumber: {seasonNumber}";
        // Example: crimer: "0xab", poolIndex: 2, seasonNumber: 5 for user 0xAB, pool 2, season 5.
        var userPool = $"crimer: {Address(user)}, {pool}";
        return _graphQlQueryService.QueryAsync<UserRewardsStatisticsGraphModel>(new GraphQLRequest
        {
            Query = $"{{ {PoolsStatistics}({Arguments(pool, PageSize)}) {{ {PoolFields} }} " +
                    $"{ClaimRewardsStatistics}({Arguments(userPool, PageSize)}) {{ {ClaimRewardsFields} }} " +
                    $"{PoolsUserStakeStatistics}({Arguments(userPool, PageSize)}) {{ {PoolUserStakeFields} }} }}"
        });
    }

    /// <summary>
    /// Reads the block number the subgraph reports in its _meta field.
    /// </summary>
    public async Task<MetaGraphModel> GetMeta() =>
        (await _graphQlQueryService.QueryAsync<MetaResponse>(new GraphQLRequest { Query = "{ _meta { block { number } } }" })).Meta;

    /// <summary>
    /// Shared by both loot page queries, which differ only in the where clause they pass.
    /// </summary>
    private async Task<IEnumerable<LootStatisticsGraphModel>> GetPartLootStatistics(string where, LootOrderByType orderBy,
        OrderByDirectionType direction, int first, int skip)
    {
        // Default and any other unmapped choice give null, which drops both sort arguments.
        var orderByField = orderBy switch
        {
            LootOrderByType.Day => "roundDay",
            LootOrderByType.Time => "time",
            LootOrderByType.StolenCash => "stolenCash",
            _ => null
        };
        return await _graphQlQueryService.QueryListAsync<LootStatisticsGraphModel>(LootStatistics,
            Arguments(where, first, skip, orderByField, direction), LootFields);
    }

    /// <summary>
    /// Maps cash sort choices to field names for fund move and claim reward queries; Time and
    /// TimeStampOrderByType both sort by time, and None gives null, so no ordering is added.
    /// </summary>
    private static string CashOrderByField(CashOrderByType orderBy) => orderBy switch
    {
        CashOrderByType.Day => "roundDay",
        CashOrderByType.Time or CashOrderByType.TimeStampOrderByType => "time",
        CashOrderByType.Amount => "amount",
        CashOrderByType.PoolIndex => "poolIndex",
        _ => null
    };
}
