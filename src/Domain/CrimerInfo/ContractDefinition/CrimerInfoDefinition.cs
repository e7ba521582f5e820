// The compiled CrimerInfo contract is not in this repository: CrimerInfoDeploymentBase.BYTECODE is an empty placeholder.
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimerInfo.ContractDefinition;

public partial class CrimerInfoDeployment : CrimerInfoDeploymentBase
{
    /// <summary>
    /// The parameterless constructor reads the static BYTECODE at construction time; the second
    /// constructor lets a caller supply compiled code instead.
    /// </summary>
    public CrimerInfoDeployment() : base(BYTECODE) { }
    public CrimerInfoDeployment(string byteCode) : base(byteCode) { }
}

/// <summary>
/// Deployment message: the four addresses below are ABI-encoded in position order as constructor
/// arguments after the bytecode, so their order must match the contract constructor's parameter
/// list.
/// </summary>
public class CrimerInfoDeploymentBase : ContractDeploymentMessage
{
    /// <summary>
    /// Public, static and not readonly, so assigning it changes what every later parameterless
    /// construction of either class deploys.
    /// </summary>
    public static string BYTECODE = "0x";
    public CrimerInfoDeploymentBase() : base(BYTECODE) { }
    public CrimerInfoDeploymentBase(string byteCode) : base(byteCode) { }
    [Parameter("address", "gameEngine", 1)]
    public virtual string GameEngine { get; set; }
    [Parameter("address", "store", 2)]
    public virtual string Store { get; set; }
    [Parameter("address", "assetManager", 3)]
    public virtual string AssetManager { get; set; }
    [Parameter("address", "nftAssetManager", 4)]
    public virtual string NftAssetManager { get; set; }
}

public partial class BuyAssetFunction : BuyAssetFunctionBase { }

/// <summary>
/// assetType is uint8 mapped to byte, which limits it to 0–255; assetIndex and count are uint256
/// and map to BigInteger.
/// </summary>
[Function("buyAsset")]
public class BuyAssetFunctionBase : FunctionMessage
{
    [Parameter("uint8", "assetType", 1)]
    public virtual byte AssetType { get; set; }
    [Parameter("uint256", "assetIndex", 2)]
    public virtual BigInteger AssetIndex { get; set; }
    [Parameter("uint256", "count", 3)]
    public virtual BigInteger Count { get; set; }
}

public partial class CreateNewCrimerFunction : CreateNewCrimerFunctionBase { }

/// <summary>
/// Carries no parameters, so the encoded call data is only the four-byte function selector.
/// </summary>
[Function("createNewCrimer")]
public class CreateNewCrimerFunctionBase : FunctionMessage
{
}

public partial class CreateNewCrimerByReferralFunction : CreateNewCrimerByReferralFunctionBase { }

/// <summary>
/// Same as createNewCrimer plus one address argument, encoded as a 32-byte word after the selector.
/// </summary>
[Function("createNewCrimerByReferral")]
public class CreateNewCrimerByReferralFunctionBase : FunctionMessage
{
    [Parameter("address", "byReferral", 1)]
    public virtual string ByReferral { get; set; }
}

public partial class StealCashFunction : StealCashFunctionBase { }

[Function("stealCash")]
public class StealCashFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
}

public partial class GetGameSettingsFunction : GetGameSettingsFunctionBase { }

/// <summary>
/// Giving the output DTO type instead of a single return type marks this function as returning
/// several values, which are decoded by position into GetGameSettingsOutputDTO.
/// </summary>
[Function("getGameSettings", typeof(GetGameSettingsOutputDTO))]
public class GetGameSettingsFunctionBase : FunctionMessage
{
}

public partial class GetGameSettingsOutputDTO : GetGameSettingsOutputDTOBase { }

/// <summary>
/// Ten outputs decoded in position order: positions 8 to 10 are uint8 and land in byte properties,
/// and the rest land in BigInteger. The positions must stay in the same order as the contract's
/// return list.
/// </summary>
[FunctionOutput]
public class GetGameSettingsOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// Values arrive as raw integers; no unit scaling is applied in this type.
    /// </summary>
    [Parameter("uint256", "initBank", 1)]
    public virtual BigInteger InitBank { get; set; }
    [Parameter("uint256", "initCash", 2)]
    public virtual BigInteger InitCash { get; set; }
    [Parameter("uint256", "initAttack", 3)]
    public virtual BigInteger InitAttack { get; set; }
    [Parameter("uint256", "initDefense", 4)]
    public virtual BigInteger InitDefense { get; set; }
    [Parameter("uint256", "initProtectedUntil", 5)]
    public virtual BigInteger InitProtectedUntil { get; set; }
    [Parameter("uint256", "minLimit", 6)]
    public virtual BigInteger MinLimit { get; set; }
    [Parameter("uint256", "maxLimit", 7)]
    public virtual BigInteger MaxLimit { get; set; }
    [Parameter("uint8", "maxStolenCountLimit", 8)]
    public virtual byte MaxStolenCountLimit { get; set; }
    [Parameter("uint8", "startCashMintAtRoundDay", 9)]
    public virtual byte StartCashMintAtRoundDay { get; set; }
    [Parameter("uint8", "cashMintAmountPercentage", 10)]
    public virtual byte CashMintAmountPercentage { get; set; }
}

public partial class SetGameSettingsFunction : SetGameSettingsFunctionBase { }

/// <summary>
/// Takes the same ten values, with the same types and in the same order as getGameSettings returns
/// them, without the init prefix on the first five. A settings object that has been read can
/// therefore be copied field by field into this message.
/// </summary>
[Function("setGameSettings")]
public class SetGameSettingsFunctionBase : FunctionMessage
{
    [Parameter("uint256", "bank", 1)]
    public virtual BigInteger Bank { get; set; }
    [Parameter("uint256", "cash", 2)]
    public virtual BigInteger Cash { get; set; }
    [Parameter("uint256", "attack", 3)]
    public virtual BigInteger Attack { get; set; }
    [Parameter("uint256", "defense", 4)]
    public virtual BigInteger Defense { get; set; }
    [Parameter("uint256", "protectedUntil", 5)]
    public virtual BigInteger ProtectedUntil { get; set; }
    [Parameter("uint256", "minLimit", 6)]
    public virtual BigInteger MinLimit { get; set; }
    [Parameter("uint256", "maxLimit", 7)]
    public virtual BigInteger MaxLimit { get; set; }
    [Parameter("uint8", "maxStolenCountLimit", 8)]
    public virtual byte MaxStolenCountLimit { get; set; }
    [Parameter("uint8", "startCashMintAtRoundDay", 9)]
    public virtual byte StartCashMintAtRoundDay { get; set; }
    [Parameter("uint8", "cashMintAmountPercentage", 10)]
    public virtual byte CashMintAmountPercentage { get; set; }
}

public partial class DailyBuyAssetLimitFunction : DailyBuyAssetLimitFunctionBase { }

/// <summary>
/// Takes no arguments and returns a single uint256, which the service reads as BigInteger.
/// </summary>
[Function("dailyBuyAssetLimit", "uint256")]
public class DailyBuyAssetLimitFunctionBase : FunctionMessage
{
}

public partial class DailyBuyAssetLimitStatusFunction : DailyBuyAssetLimitStatusFunctionBase { }

[Function("dailyBuyAssetLimitStatus", "bool")]
public class DailyBuyAssetLimitStatusFunctionBase : FunctionMessage
{
}

public partial class SetNextDailyBuyAssetLimitStatusFunction : SetNextDailyBuyAssetLimitStatusFunctionBase { }

/// <summary>
/// The uint16 start round and uint8 day map to ushort and byte, so round numbers above 65535 and
/// days above 255 cannot be expressed.
/// </summary>
[Function("setNextDailyBuyAssetLimitStatus")]
public class SetNextDailyBuyAssetLimitStatusFunctionBase : FunctionMessage
{
    [Parameter("uint16", "startRoundNumber", 1)]
    public virtual ushort StartRoundNumber { get; set; }
    [Parameter("uint8", "startRoundDay", 2)]
    public virtual byte StartRoundDay { get; set; }
    [Parameter("bool", "value", 3)]
    public virtual bool Value { get; set; }
}

public partial class SetNextDailyBuyAssetLimitFunction : SetNextDailyBuyAssetLimitFunctionBase { }

/// <summary>
/// Shares its first two parameters with the status setter; only the third differs, a uint256 here
/// and a bool there.
/// </summary>
[Function("setNextDailyBuyAssetLimit")]
public class SetNextDailyBuyAssetLimitFunctionBase : FunctionMessage
{
    [Parameter("uint16", "startRoundNumber", 1)]
    public virtual ushort StartRoundNumber { get; set; }
    [Parameter("uint8", "startRoundDay", 2)]
    public virtual byte StartRoundDay { get; set; }
    [Parameter("uint256", "value", 3)]
    public virtual BigInteger Value { get; set; }
}

public partial class GetCountOfPurchasedAssetsTodayForCrimerFunction : GetCountOfPurchasedAssetsTodayForCrimerFunctionBase { }

/// <summary>
/// Parameter order is assetType, assetIndex, crimerAddress, the reverse of the cost and max-count
/// queries, which put the address first. Mixing the two layouts when setting positions changes the
/// encoded call.
/// </summary>
[Function("getCountOfPurchasedAssetsTodayForCrimer", "uint256")]
public class GetCountOfPurchasedAssetsTodayForCrimerFunctionBase : FunctionMessage
{
    [Parameter("uint8", "assetType", 1)]
    public virtual byte AssetType { get; set; }
    [Parameter("uint256", "assetIndex", 2)]
    public virtual BigInteger AssetIndex { get; set; }
    [Parameter("address", "crimerAddress", 3)]
    public virtual string CrimerAddress { get; set; }
}

public partial class GetCountOfPurchasedAssetsTodayForCrimerOutputDTO : GetCountOfPurchasedAssetsTodayForCrimerOutputDTOBase { }

/// <summary>
/// Holds the same single uint256 the function returns, for callers that decode into an object
/// rather than a bare BigInteger.
/// </summary>
[FunctionOutput]
public class GetCountOfPurchasedAssetsTodayForCrimerOutputDTOBase : IFunctionOutputDTO
{
    [Parameter("uint256", "", 1)]
    public virtual BigInteger ReturnValue1 { get; set; }
}

public partial class GetAssetCostWithDiscountForCrimerFunction : GetAssetCostWithDiscountForCrimerFunctionBase { }

/// <summary>
/// Address first, then type and index; this order differs from the purchased-count query above.
/// </summary>
[Function("getAssetCostWithDiscountForCrimer", "uint256")]
public class GetAssetCostWithDiscountForCrimerFunctionBase : FunctionMessage
{
    [Parameter("address", "crimerAddress", 1)]
    public virtual string CrimerAddress { get; set; }
    [Parameter("uint8", "assetType", 2)]
    public virtual byte AssetType { get; set; }
    [Parameter("uint256", "assetIndex", 3)]
    public virtual BigInteger AssetIndex { get; set; }
}

public partial class GetMaxCountOfAssetThatAvailableToBuyForCrimerFunction : GetMaxCountOfAssetThatAvailableToBuyForCrimerFunctionBase { }

/// <summary>
/// Same parameter layout as the cost query and also returns one uint256.
/// </summary>
[Function("getMaxCountOfAssetThatAvailableToBuyForCrimer", "uint256")]
public class GetMaxCountOfAssetThatAvailableToBuyForCrimerFunctionBase : FunctionMessage
{
    [Parameter("address", "crimerAddress", 1)]
    public virtual string CrimerAddress { get; set; }
    [Parameter("uint8", "assetType", 2)]
    public virtual byte AssetType { get; set; }
    [Parameter("uint256", "assetIndex", 3)]
    public virtual BigInteger AssetIndex { get; set; }
}

public partial class CrimerBoughtProtectionAtRoundDayFunction : CrimerBoughtProtectionAtRoundDayFunctionBase { }

/// <summary>
/// roundDay is uint8, so only days 0–255 can be passed; the result is a single bool.
/// </summary>
[Function("crimerBoughtProtectionAtRoundDay", "bool")]
public class CrimerBoughtProtectionAtRoundDayFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
    [Parameter("uint8", "roundDay", 2)]
    public virtual byte RoundDay { get; set; }
}

public partial class IsAlreadyHasBoostFunction : IsAlreadyHasBoostFunctionBase { }

/// <summary>
/// Takes an address and a uint256 asset index and returns a single bool.
/// </summary>
[Function("isAlreadyHasBoost", "bool")]
public class IsAlreadyHasBoostFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
    [Parameter("uint256", "assetIndex", 2)]
    public virtual BigInteger AssetIndex { get; set; }
}

public partial class CrimerInfoStorageFunction : CrimerInfoStorageFunctionBase { }

/// <summary>
/// Returns one address as a string, the same form that CrimerInfoStorageService's constructor takes
/// as its contract address.
/// </summary>
[Function("crimerInfoStorage", "address")]
public class CrimerInfoStorageFunctionBase : FunctionMessage
{
}

public partial class EventBuyAssetEventDTO : EventBuyAssetEventDTOBase { }

/// <summary>
/// Every parameter has indexed set to false, so all five values are decoded from the log data
/// rather than from topics, and none can serve as a topic filter.
/// </summary>
[Event("EventBuyAsset")]
public class EventBuyAssetEventDTOBase : IEventDTO
{
    [Parameter("address", "crimer", 1, false)]
    public virtual string Crimer { get; set; }
    [Parameter("uint8", "assetType", 2, false)]
    public virtual byte AssetType { get; set; }
    [Parameter("uint256", "assetIndex", 3, false)]
    public virtual BigInteger AssetIndex { get; set; }
    [Parameter("uint256", "count", 4, false)]
    public virtual BigInteger Count { get; set; }
    [Parameter("uint256", "costAmount", 5, false)]
    public virtual BigInteger CostAmount { get; set; }
}

public partial class EventStealCashEventDTO : EventStealCashEventDTOBase { }

/// <summary>
/// Also fully non-indexed; stolenCash and stolenRate arrive as raw uint256 values with no scaling
/// applied here.
/// </summary>
[Event("EventStealCash")]
public class EventStealCashEventDTOBase : IEventDTO
{
    [Parameter("address", "crimer", 1, false)]
    public virtual string Crimer { get; set; }
    [Parameter("address", "other", 2, false)]
    public virtual string Other { get; set; }
    [Parameter("uint256", "stolenCash", 3, false)]
    public virtual BigInteger StolenCash { get; set; }
    [Parameter("uint256", "stolenRate", 4, false)]
    public virtual BigInteger StolenRate { get; set; }
}
