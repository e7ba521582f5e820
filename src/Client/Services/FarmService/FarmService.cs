/*
 * Builds the farming screen's view of staking pools for one game round. It reads raw pool data
 * from the pools contract and turns each pool into a FarmStakingBlockInfo through GetPoolInfoOf.
 * GetPoolInfoOf looks up the priced token, the round day's APY, a USD price, and the user's
 * balance and allowance. Several public queries reuse that path to filter pools, find the
 * CrimeCash pool, or flag unclaimed rewards. Season-reward checks pair a Merkle proof fetched over
 * HTTP for the previous round with a read-only call to the game contract. All calls act for the
 * single account and round given to the constructor.
 */
using System.Numerics;
using Blazored.Toast.Services;
using Client.Models;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Domain;
using Domain.CrimeCashGame;
using Domain.CrimeCashGame.ContractDefinition;
using Domain.CrimeCashGamePools;
using Domain.CrimeCashGamePools.ContractDefinition;
using Domain.Extensions;
using Domain.IERC20;
using Domain.IUniswapV2Pair;
using Domain.IUniswapV2Pair.ContractDefinition;
using Domain.Models.Entities;
using Domain.UniswapV2Router02;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Util;
using Nethereum.Web3;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nito.AsyncEx;
using Domain.CrimerInfoStorage;
using Domain.CrimerInfo;

namespace Client.Services.FarmService;

public class FarmService
{
    private readonly ILogger _logger;
    /// <summary>
    /// Round used for every pool query; the season Merkle proof is requested for the round before
    /// it.
    /// </summary>
    private readonly ushort _appStateRoundNumber;
    private readonly IToastService _toastService;
        private readonly IConfiguration _configuration;
        private readonly ServiceManager _serviceManager;
        private readonly string _userAccount;
        private readonly IHttpService _httpService;
        private readonly Web3 _web3;

        public CrimeCashGameService? GameService
            => _serviceManager?.CrimeCashGameService;

        public CrimerInfoService? CrimerInfoService => _serviceManager?.CrimerInfoService;

    /// <summary>
    /// The Web3 instance is obtained by blocking on GetWeb3Async, so constructing this service
    /// waits for the host provider to answer.
    /// </summary>
    public FarmService(ServiceManager serviceManager, string userAccount, ILogger logger, IToastService toastService, IConfiguration configuration, ushort appStateRoundNumber, IHttpService httpService, IEthereumHostProvider ethereumHostProvider)
    {
        _logger = logger;
        _toastService = toastService;
        _configuration = configuration;
        _serviceManager = serviceManager;
        _userAccount = userAccount;
        _appStateRoundNumber = appStateRoundNumber;
        _httpService = httpService;
            _web3 = ethereumHostProvider.GetWeb3Async().GetAwaiter().GetResult();
        }
        
    
    public async Task<List<FarmStakingBlockInfo>> GetAllPools()
    {
        // A missing game service yields an empty list rather than an exception, although the pool
        // data itself comes from the pools service.
        if (_serviceManager.CrimeCashGameService == null) return new List<FarmStakingBlockInfo>();

        var res = await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(_appStateRoundNumber);
        var allPools = res.ReturnValue1;

        var poolInfoList = new List<FarmStakingBlockInfo>(allPools.Count);

        // PoolIndex is the position in the raw contract list, so pools skipped here leave gaps in
        // the indexes of the returned list.
        for (var indexPool = 0; indexPool <= allPools.Count - 1; indexPool++)
        {
            var poolInfo = await GetPoolInfoOf(allPools[indexPool], indexPool);
            // Pools whose info failed to build (null) or lack an ERC-20 name or symbol are dropped
            // silently.
            if (poolInfo?.TokenName == null || poolInfo.TokenSymbol == null) continue;
            poolInfoList.Add(poolInfo);
        }

        return poolInfoList;
    }
    
    public async Task<List<FarmStakingBlockInfo>> GetAllPoolsExceptCrimeCashPool()
    {
        var res = await GetAllPools();

        var poolsExceptCrimeCash = res.Where(pool => !pool.IsCrimeCash).ToList();
        
        return poolsExceptCrimeCash;
    }
    
    public async Task<FarmStakingBlockInfo?> GetCrimeCashPool()
    {
        if (_serviceManager.CrimeCashGameService == null) return null;
        
        var res = await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(_appStateRoundNumber);
        
        var allPools = res.ReturnValue1;
        
        // Full pool info, including its RPC calls, is built for each pool in order until the first
        // one flagged IsCrimeCash resolves with a name and symbol.
        for (var indexPool = 0; indexPool <= allPools.Count - 1; indexPool++)
        {
            var poolInfo = await GetPoolInfoOf(allPools[indexPool], indexPool);
            if (poolInfo?.TokenName == null || poolInfo.TokenSymbol == null || !poolInfo.IsCrimeCash) continue;

            return poolInfo;
        }

        return null;
    }
    
    public async Task<bool> IsCrimeCashPoolAvailable()
    {
        if (_serviceManager.CrimeCashGameService == null) return false;

        var res = await _serviceManager.CrimeCashGamePoolsService.GetAllPoolInfosQueryAsync(_appStateRoundNumber);
        
        // Only the raw flags are checked, so no per-pool token or price calls are made.
        return res.ReturnValue1.Any(t => t.IsCrimeCash);
    }

    public async Task<List<AvailableUserReward>> GetAvailablePoolRewardForUserAsync(string userAccountAddress)
    {
        var amountOfPools = await GetAllPools();
        var pools = new List<AvailableUserReward>(amountOfPools.Count);

        // Without the crimer storage service the result is an empty list, even when pools exist.
        if (_serviceManager.CrimerInfoStorageService != null)
        {
            var userInfo = await _serviceManager.CrimerInfoStorageService.GetCrimerQueryAsync(userAccountAddress);
            var crimer = userInfo.Crimer;

            var boost = crimer.Boost + crimer.NftPerkStakeBoost;

            for (var i = 0; i < amountOfPools.Count; i++)
            {
                if (_serviceManager.CrimeCashGameService != null)
                {
                    var res = await _serviceManager.CrimeCashGamePoolsService.GetClaimAmountQueryAsync(i, userAccountAddress);

                    var reward = new AvailableUserReward(amountOfPools[i].TokenName, false, amountOfPools[i].PoolIndex, amountOfPools[i].IsCrimeCash);

                    // A pool counts as having a reward when the contract reports a claim amount
                    // above zero; otherwise HasReward stays false.
                    if (res > 0)
                    {
                        reward.HasReward = true;
                    }

                    pools.Add(reward);
                }
            }
        }

        return pools;
    }

    public async Task<bool> GetSeasonRewardForUser()
    {
        var merkleProof = await GetCrimerMerkleProofAsync();

        // No proof (round 1 or earlier, or no HTTP result) means the crimer cannot claim.
        if (merkleProof == null) return false;
        
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

        // This is a contract query, not a sent transaction: the result says whether the proof lets
        // the crimer claim the season reward. Convert.ToUInt16 throws if the season number does
        // not fit a ushort.
        return await GameService.CrimerCanClaimRewardForSeasonQueryAsync(new CrimerCanClaimRewardForSeasonFunction
        {
            FromAddress = _userAccount,
            Crimer = merkleProof.CrimerAddress,
            CrimerReward = merkleProof.TotalRewardForSeason,
            PreviousRoundNumber = Convert.ToUInt16(merkleProof.SeasonNumber),
            CrimerdMerkleTreeProofs = merkleProof.CrimerMerkleTreeProofs.ToByteList(),
            GasPrice = gasPrice.Value
        });
    }

    public async Task<CrimerMerkleProof?> GetCrimerMerkleProofAsync()
    {
        // Round 1 has no finished season before it. For round 5 the request is
        // Leaderboard/CrimerMerkleProofs/{account}/4.
        if (_appStateRoundNumber <= 1)
            return null;

        return await _httpService.GetAsync<CrimerMerkleProof>($"Leaderboard/CrimerMerkleProofs/{_userAccount}/{_appStateRoundNumber - 1}");
    }

    private async Task<FarmStakingBlockInfo?> GetPoolInfoOf(PoolInfoDataBase poolRaw, int poolIndex)
    {
        string? tokenToGetPriceOf;
        try
        {
            // For a non-CrimeCash pool the staked token is a Uniswap V2 pair. The priced token is
            // whichever side is not CrimeCash, compared case-insensitively.
            if (poolRaw.IsCrimeCash == false)
            {
                var pair = new IUniswapV2PairService(_web3, poolRaw.LpToken);

                var tokenA = await pair.Token0QueryAsync();

                _logger.LogDebug($"LP pair, tokenA: {tokenA}");

                tokenToGetPriceOf = string.Equals(tokenA, _serviceManager["CrimeCash"], StringComparison.OrdinalIgnoreCase)
                    ? await pair.Token1QueryAsync() // if tokenA CrimeCash, then tokenB not
                    : tokenA; // if tokenA not CrimeCash

            }
            else
            {
                tokenToGetPriceOf = poolRaw.LpToken;
            }
        }
        catch (Exception ex)
        {
            // Any failure while reading the pair logs, shows a toast and returns null, which the
            // callers treat as a pool to skip.
            _logger.LogError($"Cannot get USD price of {poolRaw?.LpToken}. Ex message: {ex}");
            _toastService.ShowError("Cannot get USD price of " + poolRaw?.LpToken);

            return null;
        }

        var erc20 = new IERC20Service(_web3, tokenToGetPriceOf);

        var isCrimeCash = poolRaw.IsCrimeCash;
        // Stays 0 when the game service is absent. The APY lookup below treats the day as 1-based:
        // day 1 reads apyRates[0].
        var currentRoundDay = default(byte);
        if (_serviceManager.CrimeCashGameService != null)
        {
            currentRoundDay = await _serviceManager.CrimeCashGameService.RoundDayQueryAsync();
        }

        Domain.CrimerInfoStorage.ContractDefinition.Crimer? curCrimer = null;
        // The crimer record is loaded only for the CrimeCash pool, whose balance is the crimer's
        // bank rather than a token balance.
        if (isCrimeCash && _serviceManager.CrimerInfoStorageService != null)
        {
            var getCursCrimer = await _serviceManager.CrimerInfoStorageService.GetCrimerQueryAsync(_userAccount);
            curCrimer = getCursCrimer.Crimer;
        }

        
        var apyRates = poolRaw.ApyRates;

        var decimals = await erc20.DecimalsQueryAsync();

        var tokenPriceInUsd = default(BigInteger?);
        var dTokenUSDCPrice = default(decimal);

        // When the staked token is the USD token itself, its price is one whole unit expressed at
        // the token's decimals.
        if (string.Equals(poolRaw.LpToken, _serviceManager.UsdToken.Address, StringComparison.OrdinalIgnoreCase))
        {
            // Token is USD then price is 1
            tokenPriceInUsd = decimal.One.ToBigInteger(decimals);
        }
        else
        {
            var router = new UniswapV2Router02Service(_web3, _serviceManager.SwapRouterAddress.Address);
            try
            {
                // there throws exceptions if the pool was not created
                var tradingPair = new IUniswapV2PairService(_web3, _configuration.GetValue<string>("PairTradingCrimeCashUSDC"));
                var getReserve = await tradingPair.GetReservesQueryAsync();
                // Reserve0 is read as USDC with 6 decimals and reserve1 as CrimeCash with 2. For
                // example, reserves 5,000,000 and 1,000 give 5 / 10 = 0.5 USD.
                var amountUsdc = getReserve.Reserve0.ToDecimal(6);
                var amountCC = getReserve.Reserve1.ToDecimal(2);

                // Zero CrimeCash reserve throws DivideByZeroException, which also falls through to
                // the router path.
                dTokenUSDCPrice = (amountUsdc / amountCC).NormalizeDecimal();

            }
            catch (Exception ex)
            {
                _logger.LogError($"Cannot get token-usd price. Ex message: {ex}");
                // Fallback: quote the priced token directly against the USD token through the
                // router.
                var path = GenerateSequenceFromParams(
                    (tokenToGetPriceOf, (int)decimals),
                    (_serviceManager.UsdToken.Address, _serviceManager.UsdToken.Decimals)
                );
                try
                {
                    tokenPriceInUsd = await GetOneTokenPriceIn(router, path);
                }
                catch (Exception ex2)
                {
                    // If the router quote also fails, the price stays null and the pool is still
                    // returned without a price.
                    _logger.LogError(
                        $"Cannot get token-wbnb-usd price, trying token-usd path. Ex message: {ex2}");
                }
            }
        }
        _logger.LogDebug($"usd precision: {_serviceManager.UsdToken.Decimals}");
        _logger.LogDebug($"token price in usd: {tokenPriceInUsd}");
        _logger.LogDebug(
            $"token price in usd with precision: {tokenPriceInUsd?.ToDecimal(_serviceManager.UsdToken.Decimals)}");
        
        var erc20Lp = new IERC20Service(_web3, poolRaw.LpToken);

        // This allowance only feeds the debug log; Approved below issues its own query.
        var allowed = await erc20Lp.AllowanceQueryAsync(_userAccount, _serviceManager["CrimeCashGame"] ?? string.Empty);

        _logger.LogDebug($"Allowed: {allowed}");

        var pool = new FarmStakingBlockInfo
        {
            LPTokenAddress = poolRaw.LpToken,
            TokenAddress = tokenToGetPriceOf,
            PoolIndex = poolIndex,
            IsCrimeCash = isCrimeCash,
            OpenDay = poolRaw.OpenDay,
            TokenName = await erc20.NameQueryAsync(),
            TokenSymbol = await erc20.SymbolQueryAsync(),
            TotalLocked = poolRaw.TotalStaked,
            MarketCap = await erc20.TotalSupplyQueryAsync(),
            StakingUsers = (uint)poolRaw.Stakers,
            TokenPriceInUsdWithPrecision =
                dTokenUSDCPrice <= 0 ? tokenPriceInUsd?.ToDecimal(_serviceManager.UsdToken.Decimals) : dTokenUSDCPrice,
            Apy = apyRates[currentRoundDay - 1],
            LpTokenDecimals = Convert.ToInt32(_configuration["lpTokenDecimals"]),
            Balance = isCrimeCash && curCrimer != null ? curCrimer.Bank : await erc20Lp.BalanceOfQueryAsync(_userAccount),
            Approved = isCrimeCash
                ? 0
                : await erc20Lp.AllowanceQueryAsync(_userAccount,
                    _serviceManager["CrimeCashGame"] ?? string.Empty),
            Decimals = isCrimeCash
                ? 2
                : decimals,
        };

        return pool;
    }

    /// <summary>
    /// Returns the params array itself as a sequence, so GetOneTokenPriceIn's array cast reuses it
    /// without copying.
    /// </summary>
    private static IEnumerable<T> GenerateSequenceFromParams<T>(params T[] arr)
    {
        return arr;
    }

    private async Task<BigInteger?> GetOneTokenPriceIn(UniswapV2Router02Service router, IEnumerable<(string Address, int Decimals)> path)
    {
        var pathArr = path as (string Address, int Decimals)[] ?? path.ToArray();
        if(path == null) throw new ArgumentNullException(nameof(path));
        // A swap path needs at least a source and a destination token.
        if (pathArr.Count() < 2) throw new ArgumentException("Path length must be >= 2");

        // Quotes one whole source token: with 18 decimals, amountIn is 10^18 base units.
        var amountIn =
            decimal.One.ToBigInteger(
                pathArr.First().Decimals);

        _logger.LogDebug($"amount in: {amountIn}");

        // throws exceptions if the pair wasn't created
        var prices = await router.GetAmountsOutQueryAsync(amountIn, pathArr.Select(v => v.Address).ToList());
        
        foreach (var price in prices)
        {
            _logger.LogDebug($"price is: {price}");
        }

        // GetAmountsOut returns one amount per hop, so the last entry is the output in the final
        // token's base units.
        return prices.Last();
    }   
}
