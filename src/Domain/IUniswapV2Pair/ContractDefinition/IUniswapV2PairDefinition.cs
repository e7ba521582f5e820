/*
 * Nethereum message types for a pair contract: token0, token1 and getReserves take no arguments,
 * balanceOf takes one owner address, and getReserves decodes its three outputs into
 * GetReservesOutputDTO.
 */
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.IUniswapV2Pair.ContractDefinition;

public partial class Token0Function : Token0FunctionBase { }

[Function("token0", "address")]
public class Token0FunctionBase : FunctionMessage
{
}

public partial class Token1Function : Token1FunctionBase { }

[Function("token1", "address")]
public class Token1FunctionBase : FunctionMessage
{
}

public partial class GetReservesFunction : GetReservesFunctionBase { }

/// <summary>
/// There are several return values, so the output is described by a DTO type instead of a single
/// ABI type name.
/// </summary>
[Function("getReserves", typeof(GetReservesOutputDTO))]
public class GetReservesFunctionBase : FunctionMessage
{
}

public partial class BalanceOfFunction : BalanceOfFunctionBase { }

[Function("balanceOf", "uint256")]
public class BalanceOfFunctionBase : FunctionMessage
{
    [Parameter("address", "owner", 1)]
    public virtual string Owner { get; set; }
}

public partial class GetReservesOutputDTO : GetReservesOutputDTOBase { }

[FunctionOutput]
public class GetReservesOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// The uint112 and uint32 outputs map to BigInteger and uint, and the Parameter index fixes the
    /// decoding order.
    /// </summary>
    [Parameter("uint112", "_reserve0", 1)]
    public virtual BigInteger Reserve0 { get; set; }
    [Parameter("uint112", "_reserve1", 2)]
    public virtual BigInteger Reserve1 { get; set; }
    [Parameter("uint32", "_blockTimestampLast", 3)]
    public virtual uint BlockTimestampLast { get; set; }
}
