/*
 * Message types for a multicall contract's aggregate function. A list of target-and-calldata
 * tuples goes in, and a block number plus a list of raw return data byte arrays comes out.
 */
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.Multicall.ContractDefinition;

public partial class Call : CallBase { }

/// <summary>
/// The call data must already be ABI-encoded for its target.
/// </summary>
public class CallBase
{
    [Parameter("address", "target", 1)]
    public virtual string Target { get; set; }
    [Parameter("bytes", "callData", 2)]
    public virtual byte[] CallData { get; set; }
}

public partial class AggregateFunction : AggregateFunctionBase { }

[Function("aggregate", typeof(AggregateOutputDTO))]
public class AggregateFunctionBase : FunctionMessage
{
    /// <summary>
    /// Encoded as a dynamic array of (address, bytes) tuples in list order.
    /// </summary>
    [Parameter("tuple[]", "calls", 1)]
    public virtual List<Call> Calls { get; set; }
}

public partial class AggregateOutputDTO : AggregateOutputDTOBase { }

[FunctionOutput]
public class AggregateOutputDTOBase : IFunctionOutputDTO
{
    [Parameter("uint256", "blockNumber", 1)]
    public virtual BigInteger BlockNumber { get; set; }
    [Parameter("bytes[]", "returnData", 2)]
    public virtual List<byte[]> ReturnData { get; set; }
}
