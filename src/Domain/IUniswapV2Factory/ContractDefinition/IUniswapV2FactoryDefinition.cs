/*
 * Nethereum message types for a pair factory contract's getPair and createPair, each carrying two
 * token addresses that are ABI-encoded in the order given by the Parameter index.
 */
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.IUniswapV2Factory.ContractDefinition;

public partial class GetPairFunction : GetPairFunctionBase { }

/// <summary>
/// Read call; its single address output is decoded as a string.
/// </summary>
[Function("getPair", "address")]
public class GetPairFunctionBase : FunctionMessage
{
    [Parameter("address", "tokenA", 1)]
    public virtual string TokenA { get; set; }
    [Parameter("address", "tokenB", 2)]
    public virtual string TokenB { get; set; }
}

public partial class CreatePairFunction : CreatePairFunctionBase { }

[Function("createPair", "address")]
public class CreatePairFunctionBase : FunctionMessage
{
    [Parameter("address", "tokenA", 1)]
    public virtual string TokenA { get; set; }
    [Parameter("address", "tokenB", 2)]
    public virtual string TokenB { get; set; }
}
