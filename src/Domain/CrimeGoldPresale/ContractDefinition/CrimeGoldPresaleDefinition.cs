/*
 * Message classes for the gold presale contract's ABI, read and sent by CrimeGoldPresaleService.
 * The set follows the cash presale definitions, with minCGoldAmount, maxCGoldAmount and
 * cGoldAmount in place of the CCash names. It adds the whitelist getters whitelistedUsers, keyed
 * by address, and whitelistDurationPeriod. Each selector comes from the quoted function name and
 * the parameter types in order. The attribute's second argument sets how a call's return is
 * decoded.
 */
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeGoldPresale.ContractDefinition;

public partial class PayWithTokenAddressFunction : PayWithTokenAddressFunctionBase { }

/// <summary>
/// The class names match those in the cash presale definitions; only the namespace tells them
/// apart.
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

[Function("tokensBought", "uint256")]
public class TokensBoughtFunctionBase : FunctionMessage
{
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class WhitelistedUsersFunction : WhitelistedUsersFunctionBase { }

/// <summary>
/// Takes one unnamed address and returns bool. As with tokensBought, the empty name leaves the
/// selector "whitelistedUsers(address)" unchanged.
/// </summary>
[Function("whitelistedUsers", "bool")]
public class WhitelistedUsersFunctionBase : FunctionMessage
{
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class TimestampStartFunction : TimestampStartFunctionBase { }

[Function("timestampStart", "uint64")]
public class TimestampStartFunctionBase : FunctionMessage
{
}

public partial class WhitelistDurationPeriodFunction : WhitelistDurationPeriodFunctionBase { }

/// <summary>
/// Returns uint64, decoded to ulong like the other timing getters; this code does not fix its unit.
/// </summary>
[Function("whitelistDurationPeriod", "uint64")]
public class WhitelistDurationPeriodFunctionBase : FunctionMessage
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

public partial class MinCGoldAmountFunction : MinCGoldAmountFunctionBase { }

[Function("minCGoldAmount", "uint256")]
public class MinCGoldAmountFunctionBase : FunctionMessage
{
}

public partial class MaxCGoldAmountFunction : MaxCGoldAmountFunctionBase { }

[Function("maxCGoldAmount", "uint256")]
public class MaxCGoldAmountFunctionBase : FunctionMessage
{
}

public partial class TotalSuppplyAmountFunction : TotalSuppplyAmountFunctionBase { }

/// <summary>
/// The quoted name "totalSuppplyAmount" is hashed into the selector, so it has to match the
/// contract's function name character for character. The class names follow the same spelling.
/// </summary>
[Function("totalSuppplyAmount", "uint256")]
public class TotalSuppplyAmountFunctionBase : FunctionMessage
{
}

public partial class TransferStableToOwnerFunction : TransferStableToOwnerFunctionBase { }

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
/// Position 2 holds cGoldAmount; swapping the order numbers would swap the two amounts the contract
/// receives.
/// </summary>
[Function("addLiquidityToRouter")]
public class AddLiquidityToRouterFunctionBase : FunctionMessage
{
    [Parameter("uint256", "stableCoinAmount", 1)]
    public virtual BigInteger StableCoinAmount { get; set; }
    [Parameter("uint256", "cGoldAmount", 2)]
    public virtual BigInteger CGoldAmount { get; set; }
}
