/*
 * Binds a multicall contract address to the base class's ContractHandler. It registers aggregate
 * as its only function type and declares no events or errors.
 */
using System;
using System.Collections.Generic;
using Domain.Multicall.ContractDefinition;
using Nethereum.Web3;

namespace Domain.Multicall;

public partial class MulticallService : ContractWeb3ServiceBase
{
    public MulticallService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(AggregateFunction)
        };
    }

    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>();
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
