/*
 * Declares Nethereum message classes for four contract functions. Each Base class carries the ABI
 * function name, its return type and its ordered parameters, and the empty partial subclass is the
 * type that callers and CrimeCashService actually use.
 */
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeCash.ContractDefinition;

public partial class BalanceOfFunction : BalanceOfFunctionBase { }

/// <summary>
/// The string after the name is the ABI return type, so a query with this message decodes one
/// uint256 into a BigInteger.
/// </summary>
[Function("balanceOf", "uint256")]
public class BalanceOfFunctionBase : FunctionMessage
{
    [Parameter("address", "account", 1)]
    public virtual string Account { get; set; }
}

public partial class AllowanceFunction : AllowanceFunctionBase { }

[Function("allowance", "uint256")]
public class AllowanceFunctionBase : FunctionMessage
{
    /// <summary>
    /// The order numbers 1 and 2 fix the encoding position, so Owner comes before Spender in the
    /// call data whatever the property order in the class.
    /// </summary>
    [Parameter("address", "owner", 1)]
    public virtual string Owner { get; set; }
    [Parameter("address", "spender", 2)]
    public virtual string Spender { get; set; }
}

public partial class ApproveFunction : ApproveFunctionBase { }

[Function("approve", "bool")]
public class ApproveFunctionBase : FunctionMessage
{
    [Parameter("address", "spender", 1)]
    public virtual string Spender { get; set; }
    [Parameter("uint256", "amount", 2)]
    public virtual BigInteger Amount { get; set; }
}

public partial class MintFunction : MintFunctionBase { }

/// <summary>
/// No return type is given; CrimeCashService only sends this message as a transaction and reads
/// back a receipt, not a value.
/// </summary>
[Function("mint")]
public class MintFunctionBase : FunctionMessage
{
    [Parameter("address", "to", 1)]
    public virtual string To { get; set; }
    [Parameter("uint256", "amount", 2)]
    public virtual BigInteger Amount { get; set; }
}
