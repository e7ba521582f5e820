// The compiled CrimeCashPresale contract is not in this repository: CrimeCashPresaleDeploymentBase.BYTECODE is an empty placeholder.
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeCashPresale.ContractDefinition;

public partial class CrimeCashPresaleDeployment : CrimeCashPresaleDeploymentBase { }

/// <summary>
/// Deployment message for the presale contract. Nethereum's ContractDeploymentMessage carries the
/// creation bytecode given to its constructor. The class declares no Parameter properties, so a
/// deployment built from it sends that code with no constructor arguments.
/// </summary>
public class CrimeCashPresaleDeploymentBase : ContractDeploymentMessage
{
    public static string BYTECODE = "0x";
    /// <summary>
    /// BYTECODE is a mutable static field read at construction time, so assigning it affects every
    /// instance created afterwards and none created before.
    /// </summary>
    public CrimeCashPresaleDeploymentBase() : base(BYTECODE) { }
}

public partial class InitializeFunction : InitializeFunctionBase { }

/// <summary>
/// The selector for this message is the first four bytes of the Keccak-256 hash of "initialize"
/// followed by the parameter types in order 1 to 10: four address, then six uint256. Renaming a C#
/// property is harmless. Changing the quoted function name, a type or an order number targets a
/// different function. The quoted parameter names do not enter the selector.
/// </summary>
[Function("initialize")]
public class InitializeFunctionBase : FunctionMessage
{
    /// <summary>
    /// Order numbers, not declaration order, fix each value's ABI position; address values are
    /// given as hex strings.
    /// </summary>
    [Parameter("address", "_storage", 1)]
    public virtual string Storage { get; set; }
    [Parameter("address", "_crimeCash", 2)]
    public virtual string CrimeCash { get; set; }
    [Parameter("address", "_payWithTokenAddress", 3)]
    public virtual string PayWithTokenAddress { get; set; }
    [Parameter("address", "_router", 4)]
    public virtual string Router { get; set; }
    /// <summary>
    /// uint256 maps to BigInteger, which also admits negative values and values above 2^256 − 1;
    /// neither fits the ABI type.
    /// </summary>
    [Parameter("uint256", "_pricePerTokenInStable", 5)]
    public virtual BigInteger PricePerTokenInStable { get; set; }
    [Parameter("uint256", "_minPayWithTokenAmount", 6)]
    public virtual BigInteger MinPayWithTokenAmount { get; set; }
    [Parameter("uint256", "_maxPayWithTokenAmount", 7)]
    public virtual BigInteger MaxPayWithTokenAmount { get; set; }
    [Parameter("uint256", "_minCCashAmount", 8)]
    public virtual BigInteger MinCCashAmount { get; set; }
    [Parameter("uint256", "_maxCCashAmount", 9)]
    public virtual BigInteger MaxCCashAmount { get; set; }
    [Parameter("uint256", "_totalSupplyAmount", 10)]
    public virtual BigInteger TotalSupplyAmount { get; set; }
}

public partial class InitStartDurationEndTimePresaleFunction : InitStartDurationEndTimePresaleFunctionBase { }

/// <summary>
/// The three uint64 values map to ulong, so the C# type already bounds each to 0 through 2^64 − 1;
/// this code sets no unit for them.
/// </summary>
[Function("initStartDurationEndTimePresale")]
public class InitStartDurationEndTimePresaleFunctionBase : FunctionMessage
{
    [Parameter("uint64", "_timestampStart", 1)]
    public virtual ulong TimestampStart { get; set; }
    [Parameter("uint64", "_presaleDuration", 2)]
    public virtual ulong PresaleDuration { get; set; }
    [Parameter("uint64", "_pauseAfterEndingDuration", 3)]
    public virtual ulong PauseAfterEndingDuration { get; set; }
}

public partial class PayWithTokenAddressFunction : PayWithTokenAddressFunctionBase { }

/// <summary>
/// The second attribute argument names the type decoded from the call result, here an address
/// returned as a string. With no Parameter properties, the call data is just the 4-byte selector.
/// </summary>
[Function("payWithTokenAddress", "address")]
public class PayWithTokenAddressFunctionBase : FunctionMessage
{
}

public partial class PayWithTokenFunction : PayWithTokenFunctionBase { }

[Function("payWithToken")]
public class PayWithTokenFunctionBase : FunctionMessage
{
    [Parameter("uint256", "stableCoinAmount", 1)]
    public virtual BigInteger StableCoinAmount { get; set; }
}

public partial class ClaimAmountFunction : ClaimAmountFunctionBase { }

[Function("claimAmount")]
public class ClaimAmountFunctionBase : FunctionMessage
{
}

public partial class SoldSupplyFunction : SoldSupplyFunctionBase { }

[Function("soldSupply", "uint256")]
public class SoldSupplyFunctionBase : FunctionMessage
{
}

public partial class TokensBoughtFunction : TokensBoughtFunctionBase { }

/// <summary>
/// The single address argument has an empty ABI name. The selector is built from
/// "tokensBought(address)" alone, so the empty name changes nothing in encoding.
/// </summary>
[Function("tokensBought", "uint256")]
public class TokensBoughtFunctionBase : FunctionMessage
{
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class TimestampStartFunction : TimestampStartFunctionBase { }

[Function("timestampStart", "uint64")]
public class TimestampStartFunctionBase : FunctionMessage
{
}

public partial class PresaleDurationFunction : PresaleDurationFunctionBase { }

[Function("presaleDuration", "uint64")]
public class PresaleDurationFunctionBase : FunctionMessage
{
}

public partial class PauseAfterEndingDurationFunction : PauseAfterEndingDurationFunctionBase { }

[Function("pauseAfterEndingDuration", "uint64")]
public class PauseAfterEndingDurationFunctionBase : FunctionMessage
{
}

public partial class MinPayWithTokenAmountFunction : MinPayWithTokenAmountFunctionBase { }

[Function("minPayWithTokenAmount", "uint256")]
public class MinPayWithTokenAmountFunctionBase : FunctionMessage
{
}

public partial class MaxPayWithTokenAmountFunction : MaxPayWithTokenAmountFunctionBase { }

[Function("maxPayWithTokenAmount", "uint256")]
public class MaxPayWithTokenAmountFunctionBase : FunctionMessage
{
}

public partial class PricePerTokenInStableFunction : PricePerTokenInStableFunctionBase { }

[Function("pricePerTokenInStable", "uint256")]
public class PricePerTokenInStableFunctionBase : FunctionMessage
{
}

public partial class MinCCashAmountFunction : MinCCashAmountFunctionBase { }

[Function("minCCashAmount", "uint256")]
public class MinCCashAmountFunctionBase : FunctionMessage
{
}

public partial class MaxCCashAmountFunction : MaxCCashAmountFunctionBase { }

[Function("maxCCashAmount", "uint256")]
public class MaxCCashAmountFunctionBase : FunctionMessage
{
}

public partial class TotalSupplyAmountFunction : TotalSupplyAmountFunctionBase { }

[Function("totalSupplyAmount", "uint256")]
public class TotalSupplyAmountFunctionBase : FunctionMessage
{
}

public partial class TransferStableToOwnerFunction : TransferStableToOwnerFunctionBase { }

/// <summary>
/// transferStableToOwner and transferTokenToOwner below take no arguments and declare no return
/// value, so the service only sends them as transactions.
/// </summary>
[Function("transferStableToOwner")]
public class TransferStableToOwnerFunctionBase : FunctionMessage
{
}

public partial class TransferTokenToOwnerFunction : TransferTokenToOwnerFunctionBase { }

[Function("transferTokenToOwner")]
public class TransferTokenToOwnerFunctionBase : FunctionMessage
{
}

public partial class AddLiquidityToRouterFunction : AddLiquidityToRouterFunctionBase { }

/// <summary>
/// Position 1 is the stable-coin amount and position 2 the CCash amount; swapping the order numbers
/// would swap the values the contract receives.
/// </summary>
[Function("addLiquidityToRouter")]
public class AddLiquidityToRouterFunctionBase : FunctionMessage
{
    [Parameter("uint256", "stableCoinAmount", 1)]
    public virtual BigInteger StableCoinAmount { get; set; }
    [Parameter("uint256", "cCashAmount", 2)]
    public virtual BigInteger CCashAmount { get; set; }
}
