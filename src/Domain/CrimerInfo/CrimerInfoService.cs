/*
 * Exposes the game contract's functions through a Nethereum contract handler bound to one contract
 * address. The state-changing functions send a transaction and wait for its receipt: buying
 * assets, creating a crimer with or without a referrer, stealing cash, and the settings and
 * daily-limit setters. The remaining functions are read as calls and return BigInteger, bool, an
 * address string or a decoded settings object. Several queries also have overloads that either
 * build the message from plain arguments or take no message at all. The three overrides list the
 * message, event and error types this service is declared with.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimerInfo.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimerInfo;

public partial class CrimerInfoService : ContractWeb3ServiceBase
{
    public CrimerInfoService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// Completes when the transaction is mined and a receipt is available, or when the cancellation
    /// source fires. A mined transaction can still carry a failed status in its receipt, so callers
    /// should check it rather than assume the purchase happened.
    /// </summary>
    public Task<TransactionReceipt> BuyAssetRequestAndWaitForReceiptAsync(BuyAssetFunction buyAssetFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(buyAssetFunction, cancellationToken);
    }

    /// <summary>
    /// The two creation methods differ only in their message; the referral variant adds the
    /// referrer address.
    /// </summary>
    public Task<TransactionReceipt> CreateNewCrimerRequestAndWaitForReceiptAsync(CreateNewCrimerFunction createNewCrimerFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(createNewCrimerFunction, cancellationToken);
    }

    public Task<TransactionReceipt> CreateNewCrimerByReferralRequestAndWaitForReceiptAsync(CreateNewCrimerByReferralFunction createNewCrimerByReferralFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(createNewCrimerByReferralFunction, cancellationToken);
    }

    public Task<TransactionReceipt> StealCashRequestAndWaitForReceiptAsync(StealCashFunction stealCashFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(stealCashFunction, cancellationToken);
    }

    /// <summary>
    /// Uses QueryDeserializingToObjectAsync rather than QueryAsync because the function returns ten
    /// values, which are decoded into the DTO by position.
    /// </summary>
    public Task<GetGameSettingsOutputDTO> GetGameSettingsQueryAsync(GetGameSettingsFunction getGameSettingsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetGameSettingsFunction, GetGameSettingsOutputDTO>(getGameSettingsFunction, blockParameter);
    }

    /// <summary>
    /// For this argument-less function the overload takes no message and hands null to the handler
    /// in its place.
    /// </summary>
    public Task<GetGameSettingsOutputDTO> GetGameSettingsQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetGameSettingsFunction, GetGameSettingsOutputDTO>(null, blockParameter);
    }

    /// <summary>
    /// Sends all ten values in one transaction. The service has no per-field setter, so changing
    /// one value means reading the current settings and resending the other nine unchanged.
    /// </summary>
    public Task<TransactionReceipt> SetGameSettingsRequestAndWaitForReceiptAsync(SetGameSettingsFunction setGameSettingsFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setGameSettingsFunction, cancellationToken);
    }

    /// <summary>
    /// A historic BlockParameter returns the limit as of that block, which only works on a node
    /// that still keeps state for that block.
    /// </summary>
    public Task<BigInteger> DailyBuyAssetLimitQueryAsync(DailyBuyAssetLimitFunction dailyBuyAssetLimitFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<DailyBuyAssetLimitFunction, BigInteger>(dailyBuyAssetLimitFunction, blockParameter);
    }

    public Task<BigInteger> DailyBuyAssetLimitQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<DailyBuyAssetLimitFunction, BigInteger>(null, blockParameter);
    }

    public Task<bool> DailyBuyAssetLimitStatusQueryAsync(DailyBuyAssetLimitStatusFunction dailyBuyAssetLimitStatusFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<DailyBuyAssetLimitStatusFunction, bool>(dailyBuyAssetLimitStatusFunction, blockParameter);
    }

    public Task<bool> DailyBuyAssetLimitStatusQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<DailyBuyAssetLimitStatusFunction, bool>(null, blockParameter);
    }

    public Task<TransactionReceipt> SetNextDailyBuyAssetLimitStatusRequestAndWaitForReceiptAsync(SetNextDailyBuyAssetLimitStatusFunction setNextDailyBuyAssetLimitStatusFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setNextDailyBuyAssetLimitStatusFunction, cancellationToken);
    }

    public Task<TransactionReceipt> SetNextDailyBuyAssetLimitRequestAndWaitForReceiptAsync(SetNextDailyBuyAssetLimitFunction setNextDailyBuyAssetLimitFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setNextDailyBuyAssetLimitFunction, cancellationToken);
    }

    /// <summary>
    /// Only a message-taking overload exists here, so callers must set assetType, assetIndex and
    /// crimerAddress themselves.
    /// </summary>
    public Task<BigInteger> GetCountOfPurchasedAssetsTodayForCrimerQueryAsync(GetCountOfPurchasedAssetsTodayForCrimerFunction getCountOfPurchasedAssetsTodayForCrimerFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetCountOfPurchasedAssetsTodayForCrimerFunction, BigInteger>(getCountOfPurchasedAssetsTodayForCrimerFunction, blockParameter);
    }

    /// <summary>
    /// Returns the cost as a raw uint256; the message puts the address before the type and index,
    /// unlike the purchased-count query.
    /// </summary>
    public Task<BigInteger> GetAssetCostWithDiscountForCrimerQueryAsync(GetAssetCostWithDiscountForCrimerFunction getAssetCostWithDiscountForCrimerFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetAssetCostWithDiscountForCrimerFunction, BigInteger>(getAssetCostWithDiscountForCrimerFunction, blockParameter);
    }

    /// <summary>
    /// Like the cost query, it takes an address, a type and an index and returns one BigInteger.
    /// </summary>
    public Task<BigInteger> GetMaxCountOfAssetThatAvailableToBuyForCrimerQueryAsync(GetMaxCountOfAssetThatAvailableToBuyForCrimerFunction getMaxCountOfAssetThatAvailableToBuyForCrimerFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetMaxCountOfAssetThatAvailableToBuyForCrimerFunction, BigInteger>(getMaxCountOfAssetThatAvailableToBuyForCrimerFunction, blockParameter);
    }

    public Task<bool> CrimerBoughtProtectionAtRoundDayQueryAsync(CrimerBoughtProtectionAtRoundDayFunction crimerBoughtProtectionAtRoundDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerBoughtProtectionAtRoundDayFunction, bool>(crimerBoughtProtectionAtRoundDayFunction, blockParameter);
    }

    /// <summary>
    /// Builds the message from a crimer address and a day that must fit in a byte (0–255), then
    /// queries as the overload above does.
    /// </summary>
    public Task<bool> CrimerBoughtProtectionAtRoundDayQueryAsync(string crimer, byte roundDay, BlockParameter blockParameter = null)
    {
        var crimerBoughtProtectionAtRoundDayFunction = new CrimerBoughtProtectionAtRoundDayFunction();
        crimerBoughtProtectionAtRoundDayFunction.Crimer = crimer;
        crimerBoughtProtectionAtRoundDayFunction.RoundDay = roundDay;

        return ContractHandler.QueryAsync<CrimerBoughtProtectionAtRoundDayFunction, bool>(crimerBoughtProtectionAtRoundDayFunction, blockParameter);
    }

    public Task<bool> IsAlreadyHasBoostQueryAsync(IsAlreadyHasBoostFunction isAlreadyHasBoostFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsAlreadyHasBoostFunction, bool>(isAlreadyHasBoostFunction, blockParameter);
    }

    /// <summary>
    /// assetIndex is a BigInteger, so any uint256 index can be passed.
    /// </summary>
    public Task<bool> IsAlreadyHasBoostQueryAsync(string crimer, BigInteger assetIndex, BlockParameter blockParameter = null)
    {
        var isAlreadyHasBoostFunction = new IsAlreadyHasBoostFunction();
        isAlreadyHasBoostFunction.Crimer = crimer;
        isAlreadyHasBoostFunction.AssetIndex = assetIndex;

        return ContractHandler.QueryAsync<IsAlreadyHasBoostFunction, bool>(isAlreadyHasBoostFunction, blockParameter);
    }

    public Task<string> CrimerInfoStorageQueryAsync(CrimerInfoStorageFunction crimerInfoStorageFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerInfoStorageFunction, string>(crimerInfoStorageFunction, blockParameter);
    }

    /// <summary>
    /// The returned address string can be passed as the contract address when constructing a
    /// CrimerInfoStorageService.
    /// </summary>
    public Task<string> CrimerInfoStorageQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerInfoStorageFunction, string>(null, blockParameter);
    }

    /// <summary>
    /// Lists the sixteen function message types declared for this contract, one for each wrapper
    /// family above.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(BuyAssetFunction),
            typeof(CreateNewCrimerFunction),
            typeof(CreateNewCrimerByReferralFunction),
            typeof(StealCashFunction),
            typeof(GetGameSettingsFunction),
            typeof(SetGameSettingsFunction),
            typeof(DailyBuyAssetLimitFunction),
            typeof(DailyBuyAssetLimitStatusFunction),
            typeof(SetNextDailyBuyAssetLimitStatusFunction),
            typeof(SetNextDailyBuyAssetLimitFunction),
            typeof(GetCountOfPurchasedAssetsTodayForCrimerFunction),
            typeof(GetAssetCostWithDiscountForCrimerFunction),
            typeof(GetMaxCountOfAssetThatAvailableToBuyForCrimerFunction),
            typeof(CrimerBoughtProtectionAtRoundDayFunction),
            typeof(IsAlreadyHasBoostFunction),
            typeof(CrimerInfoStorageFunction)
        };
    }

    /// <summary>
    /// Two event types are listed, but no method in this service decodes logs; callers get the raw
    /// logs inside the receipts returned by the write methods.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(EventBuyAssetEventDTO),
            typeof(EventStealCashEventDTO)
        };
    }

    /// <summary>
    /// No custom error types are declared for this contract, so the list is empty.
    /// </summary>
    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
