/*
 * Describes five calls of the Uniswap V2 router as Nethereum function messages. Each Base class's
 * [Function] attribute gives the Solidity name and return type, and its [Parameter] attributes
 * give each argument's ABI type, name and position, from which Nethereum encodes the call data.
 * The empty partial subclasses are the types that the router service takes and registers.
 */
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.UniswapV2Router02.ContractDefinition;

public partial class WETHFunction : WETHFunctionBase { }

/// <summary>
/// WETH and factory take no arguments, so their messages carry no properties, and the address
/// result is decoded into a hex string.
/// </summary>
[Function("WETH", "address")]
public class WETHFunctionBase : FunctionMessage
{
}

public partial class FactoryFunction : FactoryFunctionBase { }

[Function("factory", "address")]
public class FactoryFunctionBase : FunctionMessage
{
}

public partial class GetAmountsOutFunction : GetAmountsOutFunctionBase { }

/// <summary>
/// The uint256[] result decodes into a List&lt;BigInteger&gt;, which is the type the service's
/// queries return.
/// </summary>
[Function("getAmountsOut", "uint256[]")]
public class GetAmountsOutFunctionBase : FunctionMessage
{
    /// <summary>
    /// The position number, not the order of the properties, fixes where each argument sits in the
    /// encoded call.
    /// </summary>
    [Parameter("uint256", "amountIn", 1)]
    public virtual BigInteger AmountIn { get; set; }
    [Parameter("address[]", "path", 2)]
    public virtual List<string> Path { get; set; }
}

public partial class AddLiquidityETHFunction : AddLiquidityETHFunctionBase { }

/// <summary>
/// No return type is declared because this call is sent as a transaction. The ETH paired with the
/// token is not a parameter; it goes in the inherited AmountToSend.
/// </summary>
[Function("addLiquidityETH")]
public class AddLiquidityETHFunctionBase : FunctionMessage
{
    [Parameter("address", "token", 1)]
    public virtual string Token { get; set; }
    [Parameter("uint256", "amountTokenDesired", 2)]
    public virtual BigInteger AmountTokenDesired { get; set; }
    [Parameter("uint256", "amountTokenMin", 3)]
    public virtual BigInteger AmountTokenMin { get; set; }
    [Parameter("uint256", "amountETHMin", 4)]
    public virtual BigInteger AmountETHMin { get; set; }
    [Parameter("address", "to", 5)]
    public virtual string To { get; set; }
    [Parameter("uint256", "deadline", 6)]
    public virtual BigInteger Deadline { get; set; }
}

public partial class AddLiquidityFunction : AddLiquidityFunctionBase { }

[Function("addLiquidity")]
public class AddLiquidityFunctionBase : FunctionMessage
{
    [Parameter("address", "tokenA", 1)]
    public virtual string TokenA { get; set; }
    [Parameter("address", "tokenB", 2)]
    public virtual string TokenB { get; set; }
    [Parameter("uint256", "amountADesired", 3)]
    public virtual BigInteger AmountADesired { get; set; }
    [Parameter("uint256", "amountBDesired", 4)]
    public virtual BigInteger AmountBDesired { get; set; }
    [Parameter("uint256", "amountAMin", 5)]
    public virtual BigInteger AmountAMin { get; set; }
    [Parameter("uint256", "amountBMin", 6)]
    public virtual BigInteger AmountBMin { get; set; }
    [Parameter("address", "to", 7)]
    public virtual string To { get; set; }
    [Parameter("uint256", "deadline", 8)]
    public virtual BigInteger Deadline { get; set; }
}
