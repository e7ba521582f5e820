// The compiled CrimeGoldStaking contract is not in this repository: CrimeGoldStakingDeploymentBase.BYTECODE is an empty placeholder.
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeGoldStaking.ContractDefinition;

public partial class CrimeGoldStakingDeployment : CrimeGoldStakingDeploymentBase { }

/// <summary>
/// Deployment message whose constructor stores BYTECODE as the contract code to deploy. The empty
/// partial CrimeGoldStakingDeployment above lets another file add members without editing this
/// base.
/// </summary>
public class CrimeGoldStakingDeploymentBase : ContractDeploymentMessage
{
    public static string BYTECODE = "0x";
    /// <summary>
    /// The static BYTECODE string is copied into the message when the message is constructed.
    /// Reassigning the field therefore affects only deployment messages created afterwards;
    /// instances already built keep the string they were given.
    /// </summary>
    public CrimeGoldStakingDeploymentBase() : base(BYTECODE) { }
}

public partial class StakedFunction : StakedFunctionBase { }

/// <summary>
/// The attribute supplies the ABI name and the return type. The four-byte selector is hashed from
/// the name plus the input types, here staked(address), so renaming the function or retyping its
/// Parameter sends the call to a different function.
/// </summary>
[Function("staked", "uint256")]
public class StakedFunctionBase : FunctionMessage
{
    /// <summary>
    /// The ABI leaves this input unnamed, so it appears as ReturnValue1. It is the address argument
    /// sent with the call, not a returned value, and is encoded as one 32-byte word after the
    /// selector.
    /// </summary>
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class LastStakeTimestampFunction : LastStakeTimestampFunctionBase { }

/// <summary>
/// Same shape as staked: one unnamed address input and one uint256 result, so the signature hashed
/// for the selector is lastStakeTimestamp(address).
/// </summary>
[Function("lastStakeTimestamp", "uint256")]
public class LastStakeTimestampFunctionBase : FunctionMessage
{
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class UnstakeWithoutFeeCooldownFunction : UnstakeWithoutFeeCooldownFunctionBase { }

/// <summary>
/// Has no inputs, so the encoded call data is the bare four-byte selector.
/// </summary>
[Function("unstakeWithoutFeeCooldown", "uint256")]
public class UnstakeWithoutFeeCooldownFunctionBase : FunctionMessage
{
}

public partial class FeePercentageForUnstakeWithFeeFunction : FeePercentageForUnstakeWithFeeFunctionBase { }

[Function("feePercentageForUnstakeWithFee", "uint256")]
public class FeePercentageForUnstakeWithFeeFunctionBase : FunctionMessage
{
}

public partial class GetTiersFunction : GetTiersFunctionBase { }

/// <summary>
/// Names an output DTO instead of a return-type string because the result is a tuple array, which
/// has to be decoded into GetTiersOutputDTO.Tiers.
/// </summary>
[Function("getTiers", typeof(GetTiersOutputDTO))]
public class GetTiersFunctionBase : FunctionMessage
{
}

public partial class DefaultTierFunction : DefaultTierFunctionBase { }

/// <summary>
/// defaultTier returns four separate uint256 values rather than one tuple, so DefaultTierOutputDTO
/// holds four flat properties.
/// </summary>
[Function("defaultTier", typeof(DefaultTierOutputDTO))]
public class DefaultTierFunctionBase : FunctionMessage
{
}

public partial class GetStakerTierFunction : GetStakerTierFunctionBase { }

[Function("getStakerTier", typeof(GetStakerTierOutputDTO))]
public class GetStakerTierFunctionBase : FunctionMessage
{
    [Parameter("address", "staker", 1)]
    public virtual string Staker { get; set; }
}

public partial class StakeFunction : StakeFunctionBase { }

/// <summary>
/// Declares no return type. stake is sent as a transaction, so its outcome is read from the
/// transaction receipt rather than returned as a value.
/// </summary>
[Function("stake")]
public class StakeFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class UnstakeWithoutFeeFunction : UnstakeWithoutFeeFunctionBase { }

[Function("unstakeWithoutFee")]
public class UnstakeWithoutFeeFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class UnstakeWithFeeFunction : UnstakeWithFeeFunctionBase { }

[Function("unstakeWithFee")]
public class UnstakeWithFeeFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class SetTiersFunction : SetTiersFunctionBase { }

[Function("setTiers")]
public class SetTiersFunctionBase : FunctionMessage
{
    /// <summary>
    /// Encoded as a dynamic array of four-field tuples, kept in list order. Any tier field left
    /// unset encodes as zero, because BigInteger defaults to 0.
    /// </summary>
    [Parameter("tuple[]", "tiers", 1)]
    public virtual List<CrimeGoldStakingTier> Tiers { get; set; }
}

public partial class SetUnstakeWithoutFeeCooldownFunction : SetUnstakeWithoutFeeCooldownFunctionBase { }

[Function("setUnstakeWithoutFeeCooldown")]
public class SetUnstakeWithoutFeeCooldownFunctionBase : FunctionMessage
{
    [Parameter("uint256", "cooldown", 1)]
    public virtual BigInteger Cooldown { get; set; }
}

public partial class SetFeePercentageForUnstakeWithFeeFunction : SetFeePercentageForUnstakeWithFeeFunctionBase { }

[Function("setFeePercentageForUnstakeWithFee")]
public class SetFeePercentageForUnstakeWithFeeFunctionBase : FunctionMessage
{
    [Parameter("uint256", "feePercentage", 1)]
    public virtual BigInteger FeePercentage { get; set; }
}

public partial class GetTiersOutputDTO : GetTiersOutputDTOBase { }

[FunctionOutput]
public class GetTiersOutputDTOBase : IFunctionOutputDTO
{
    [Parameter("tuple[]", "tiers", 1)]
    public virtual List<CrimeGoldStakingTier> Tiers { get; set; }
}

public partial class DefaultTierOutputDTO : DefaultTierOutputDTOBase { }

[FunctionOutput]
public class DefaultTierOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// Positions 1 to 4 match CrimeGoldStakingTier field for field, so the values can be copied
    /// between the two types by property name.
    /// </summary>
    [Parameter("uint256", "shouldBeStaked", 1)]
    public virtual BigInteger ShouldBeStaked { get; set; }
    [Parameter("uint256", "crimeCashFortuneWheelCooldown", 2)]
    public virtual BigInteger CrimeCashFortuneWheelCooldown { get; set; }
    [Parameter("uint256", "assetsDiscountPercentage", 3)]
    public virtual BigInteger AssetsDiscountPercentage { get; set; }
    [Parameter("uint256", "farmBoost", 4)]
    public virtual BigInteger FarmBoost { get; set; }
}

public partial class GetStakerTierOutputDTO : GetStakerTierOutputDTOBase { }

[FunctionOutput]
public class GetStakerTierOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// A single tuple, decoded into CrimeGoldStakingTier according to the Parameter orders declared
    /// on that class.
    /// </summary>
    [Parameter("tuple", "tier", 1)]
    public virtual CrimeGoldStakingTier Tier { get; set; }
}

public partial class StakeEventDTO : StakeEventDTOBase { }

/// <summary>
/// The event's first topic is hashed from Stake(uint256,address) in Parameter order. Reordering or
/// retyping a property changes that hash, and logs then stop matching this DTO.
/// </summary>
[Event("Stake")]
public class StakeEventDTOBase : IEventDTO
{
    [Parameter("uint256", "amount", 1, false)]
    public virtual BigInteger Amount { get; set; }
    /// <summary>
    /// Marked indexed, so the staker address is read from a log topic and can be filtered on;
    /// Amount is decoded from the log data.
    /// </summary>
    [Parameter("address", "stakerAddress", 2, true)]
    public virtual string StakerAddress { get; set; }
}

public partial class UnstakeWithoutFeeEventDTO : UnstakeWithoutFeeEventDTOBase { }

[Event("UnstakeWithoutFee")]
public class UnstakeWithoutFeeEventDTOBase : IEventDTO
{
    [Parameter("uint256", "amount", 1, false)]
    public virtual BigInteger Amount { get; set; }
    [Parameter("address", "stakerAddress", 2, true)]
    public virtual string StakerAddress { get; set; }
}

public partial class UnstakeWithFeeEventDTO : UnstakeWithFeeEventDTOBase { }

[Event("UnstakeWithFee")]
public class UnstakeWithFeeEventDTOBase : IEventDTO
{
    /// <summary>
    /// Both amounts are unindexed and are decoded from the log data in order, 1 then 2. Only
    /// StakerAddress comes from a topic, so the event signature is
    /// UnstakeWithFee(uint256,uint256,address).
    /// </summary>
    [Parameter("uint256", "sendedAmount", 1, false)]
    public virtual BigInteger SendedAmount { get; set; }
    [Parameter("uint256", "burnedAmount", 2, false)]
    public virtual BigInteger BurnedAmount { get; set; }
    [Parameter("address", "stakerAddress", 3, true)]
    public virtual string StakerAddress { get; set; }
}

public partial class CrimeGoldStakingTier : CrimeGoldStakingTierBase { }

/// <summary>
/// Tuples are encoded by position, so the Parameter orders here, not the property names, must
/// follow the contract struct's field order. Each tier encodes as four 32-byte words, which is 128
/// bytes.
/// </summary>
public class CrimeGoldStakingTierBase
{
    [Parameter("uint256", "shouldBeStaked", 1)]
    public virtual BigInteger ShouldBeStaked { get; set; }
    [Parameter("uint256", "crimeCashFortuneWheelCooldown", 2)]
    public virtual BigInteger CrimeCashFortuneWheelCooldown { get; set; }
    [Parameter("uint256", "assetsDiscountPercentage", 3)]
    public virtual BigInteger AssetsDiscountPercentage { get; set; }
    [Parameter("uint256", "farmBoost", 4)]
    public virtual BigInteger FarmBoost { get; set; }
}
