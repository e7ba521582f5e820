/*
 * Describes the standard ERC-20 functions as Nethereum function messages: each Function attribute
 * gives the Solidity function name and return type, and each Parameter attribute gives the ABI
 * type, parameter name and position used when encoding the call. The partial subclasses are the
 * concrete types IERC20Service sends and queries.
 */
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.IERC20.ContractDefinition;

public partial class ApproveFunction : ApproveFunctionBase { }

/// <summary>
/// Positions 1 then 2 fix the encoded order, spender before value; swapping them changes the call
/// data.
/// </summary>
[Function("approve", "bool")]
public class ApproveFunctionBase : FunctionMessage
{
    [Parameter("address", "spender", 1)]
    public virtual string Spender { get; set; }
    [Parameter("uint256", "value", 2)]
    public virtual BigInteger Value { get; set; }
}

public partial class AllowanceFunction : AllowanceFunctionBase { }

/// <summary>
/// Owner is encoded first and spender second, matching allowance(owner, spender).
/// </summary>
[Function("allowance", "uint256")]
public class AllowanceFunctionBase : FunctionMessage
{
    [Parameter("address", "owner", 1)]
    public virtual string Owner { get; set; }
    [Parameter("address", "spender", 2)]
    public virtual string Spender { get; set; }
}

public partial class BalanceOfFunction : BalanceOfFunctionBase { }

/// <summary>
/// The single address argument whose token balance is returned in base units.
/// </summary>
[Function("balanceOf", "uint256")]
public class BalanceOfFunctionBase : FunctionMessage
{
    [Parameter("address", "account", 1)]
    public virtual string Account { get; set; }
}

public partial class DecimalsFunction : DecimalsFunctionBase { }

/// <summary>
/// uint8 on chain, which IERC20Service decodes as a byte.
/// </summary>
[Function("decimals", "uint8")]
public class DecimalsFunctionBase : FunctionMessage
{
}

public partial class NameFunction : NameFunctionBase { }

[Function("name", "string")]
public class NameFunctionBase : FunctionMessage
{
}

public partial class SymbolFunction : SymbolFunctionBase { }

[Function("symbol", "string")]
public class SymbolFunctionBase : FunctionMessage
{
}

public partial class TotalSupplyFunction : TotalSupplyFunctionBase { }

[Function("totalSupply", "uint256")]
public class TotalSupplyFunctionBase : FunctionMessage
{
}
