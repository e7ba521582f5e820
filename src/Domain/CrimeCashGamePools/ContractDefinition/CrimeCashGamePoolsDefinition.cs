// The compiled CrimeCashGamePools contract is not in this repository: CrimeCashGamePoolsDeploymentBase.BYTECODE is an empty placeholder.
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeCashGamePools.ContractDefinition;

public partial class CrimeCashGamePoolsDeployment : CrimeCashGamePoolsDeploymentBase
{
    public CrimeCashGamePoolsDeployment() : base(BYTECODE) { }
    public CrimeCashGamePoolsDeployment(string byteCode) : base(byteCode) { }
}

public class CrimeCashGamePoolsDeploymentBase : ContractDeploymentMessage
{
    /// <summary>
    /// Static and writable; the parameterless constructors of both deployment classes read it when
    /// each message is created. No constructor arguments are declared for this deployment.
    /// </summary>
    public static string BYTECODE = "0x";
    public CrimeCashGamePoolsDeploymentBase() : base(BYTECODE) { }
    public CrimeCashGamePoolsDeploymentBase(string byteCode) : base(byteCode) { }
}

public partial class PoolInfoData : PoolInfoDataBase { }

/// <summary>
/// Decoded from each tuple returned by getAllPoolInfos and getPoolInfo. The order numbers 1 to 8
/// must match the field order of the contract's struct, because tuples are decoded by position, not
/// by name.
/// </summary>
public class PoolInfoDataBase
{
    [Parameter("address", "lpToken", 1)]
    public virtual string LpToken { get; set; }
    [Parameter("uint8", "openDay", 2)]
    public virtual byte OpenDay { get; set; }
    [Parameter("bool", "exists", 3)]
    public virtual bool Exists { get; set; }
    [Parameter("bool", "isCrimeCash", 4)]
    public virtual bool IsCrimeCash { get; set; }
    [Parameter("uint256", "totalStaked", 5)]
    public virtual BigInteger TotalStaked { get; set; }
    [Parameter("uint256", "stakers", 6)]
    public virtual BigInteger Stakers { get; set; }
    /// <summary>
    /// uint256[] decodes into a list of BigInteger whose length is whatever the contract returns.
    /// </summary>
    [Parameter("uint256[]", "apyRates", 7)]
    public virtual List<BigInteger> ApyRates { get; set; }
    [Parameter("uint256[]", "defaultApyRates", 8)]
    public virtual List<BigInteger> DefaultApyRates { get; set; }
}

public partial class GetAllPoolInfosFunction : GetAllPoolInfosFunctionBase { }

/// <summary>
/// Names an output DTO type instead of a return type string, so the result is decoded with
/// QueryDeserializingToObjectAsync into GetAllPoolInfosOutputDTO.
/// </summary>
[Function("getAllPoolInfos", typeof(GetAllPoolInfosOutputDTO))]
public class GetAllPoolInfosFunctionBase : FunctionMessage
{
    [Parameter("uint16", "roundNumber", 1)]
    public virtual ushort RoundNumber { get; set; }
}

public partial class GetAllPoolInfosOutputDTO : GetAllPoolInfosOutputDTOBase { }

[FunctionOutput]
public class GetAllPoolInfosOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// tuple[] becomes a list of PoolInfoData, one entry per returned tuple, in the order the
    /// contract returns them.
    /// </summary>
    [Parameter("tuple[]", "", 1)]
    public virtual List<PoolInfoData> ReturnValue1 { get; set; }
}

public partial class GetPoolInfoFunction : GetPoolInfoFunctionBase { }

[Function("getPoolInfo", typeof(GetPoolInfoOutputDTO))]
public class GetPoolInfoFunctionBase : FunctionMessage
{
    [Parameter("uint16", "roundNumber", 1)]
    public virtual ushort RoundNumber { get; set; }
    [Parameter("uint256", "poolIndex", 2)]
    public virtual BigInteger PoolIndex { get; set; }
}

public partial class GetPoolInfoOutputDTO : GetPoolInfoOutputDTOBase { }

[FunctionOutput]
public class GetPoolInfoOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// A single tuple, decoded into one PoolInfoData.
    /// </summary>
    [Parameter("tuple", "", 1)]
    public virtual PoolInfoData ReturnValue1 { get; set; }
}

public partial class GetStakerBalanceFunction : GetStakerBalanceFunctionBase { }

/// <summary>
/// This balance is keyed by round as well as by pool and staker, unlike getClaimAmount and the two
/// stake messages, which take no round.
/// </summary>
[Function("getStakerBalance", "uint256")]
public class GetStakerBalanceFunctionBase : FunctionMessage
{
    [Parameter("uint16", "roundNumber", 1)]
    public virtual ushort RoundNumber { get; set; }
    [Parameter("uint256", "poolIndex", 2)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("address", "staker", 3)]
    public virtual string Staker { get; set; }
}

public partial class GetClaimAmountFunction : GetClaimAmountFunctionBase { }

[Function("getClaimAmount", "uint256")]
public class GetClaimAmountFunctionBase : FunctionMessage
{
    [Parameter("uint256", "poolIndex", 1)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("address", "staker", 2)]
    public virtual string Staker { get; set; }
}

public partial class ClaimFunction : ClaimFunctionBase { }

/// <summary>
/// PayoutMode is a uint8 sent as a byte, so only 0 to 255 can be encoded.
/// </summary>
[Function("claim")]
public class ClaimFunctionBase : FunctionMessage
{
    [Parameter("uint256", "poolIndex", 1)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("uint8", "payoutMode", 2)]
    public virtual byte PayoutMode { get; set; }
}

public partial class UnstakeLpFunction : UnstakeLpFunctionBase { }

/// <summary>
/// Carries a round number, unlike StakeCashFunction and StakeLpFunction below.
/// </summary>
[Function("unstakeLp")]
public class UnstakeLpFunctionBase : FunctionMessage
{
    [Parameter("uint16", "roundNumber", 1)]
    public virtual ushort RoundNumber { get; set; }
    [Parameter("uint256", "poolIndex", 2)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("uint256", "amount", 3)]
    public virtual BigInteger Amount { get; set; }
}

public partial class StakeCashFunction : StakeCashFunctionBase { }

[Function("stakeCash")]
public class StakeCashFunctionBase : FunctionMessage
{
    [Parameter("uint256", "poolIndex", 1)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("uint256", "amount", 2)]
    public virtual BigInteger Amount { get; set; }
}

public partial class StakeLpFunction : StakeLpFunctionBase { }

[Function("stakeLp")]
public class StakeLpFunctionBase : FunctionMessage
{
    [Parameter("uint256", "poolIndex", 1)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("uint256", "amount", 2)]
    public virtual BigInteger Amount { get; set; }
}

public partial class SetApyRateFunction : SetApyRateFunctionBase { }

/// <summary>
/// Rates is sent as a dynamic uint256[], and its length is not checked on this side.
/// </summary>
[Function("setApyRate")]
public class SetApyRateFunctionBase : FunctionMessage
{
    [Parameter("uint256", "poolIndex", 1)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("uint256[]", "rates", 2)]
    public virtual List<BigInteger> Rates { get; set; }
}

public partial class AddPoolFunction : AddPoolFunctionBase { }

/// <summary>
/// Sets three of the fields that PoolInfoData reports back (LpToken, OpenDay and IsCrimeCash); the
/// other five are not part of this call.
/// </summary>
[Function("addPool")]
public class AddPoolFunctionBase : FunctionMessage
{
    [Parameter("address", "lpToken", 1)]
    public virtual string LpToken { get; set; }
    [Parameter("uint8", "openDay", 2)]
    public virtual byte OpenDay { get; set; }
    [Parameter("bool", "isCrimeCash", 3)]
    public virtual bool IsCrimeCash { get; set; }
}

public partial class ClaimEventDTO : ClaimEventDTOBase { }

/// <summary>
/// The three event DTOs mark every parameter non-indexed, so their values come from log data and
/// none can serve as a topic filter; only StakeCash carries the staker and pool.
/// </summary>
[Event("Claim")]
public class ClaimEventDTOBase : IEventDTO
{
    [Parameter("uint256", "amount", 1, false)]
    public virtual BigInteger Amount { get; set; }
}

public partial class UnstakeLpEventDTO : UnstakeLpEventDTOBase { }

[Event("UnstakeLp")]
public class UnstakeLpEventDTOBase : IEventDTO
{
    [Parameter("uint256", "amount", 1, false)]
    public virtual BigInteger Amount { get; set; }
}

public partial class StakeCashEventDTO : StakeCashEventDTOBase { }

[Event("StakeCash")]
public class StakeCashEventDTOBase : IEventDTO
{
    [Parameter("address", "staker", 1, false)]
    public virtual string Staker { get; set; }
    [Parameter("uint256", "poolIndex", 2, false)]
    public virtual BigInteger PoolIndex { get; set; }
    [Parameter("uint256", "amount", 3, false)]
    public virtual BigInteger Amount { get; set; }
}
