/*
 * Wraps a pair factory contract through the ContractHandler that ContractWeb3ServiceBase builds
 * from the web3 client and address given to the constructor. getPair is a read-only call that
 * returns the pair address as a string, and createPair sends a transaction. The type lists
 * register both messages and declare no events or errors.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Domain.IUniswapV2Factory.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.IUniswapV2Factory;

public partial class IUniswapV2FactoryService : ContractWeb3ServiceBase
{
    public IUniswapV2FactoryService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<string> GetPairQueryAsync(GetPairFunction getPairFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetPairFunction, string>(getPairFunction, blockParameter);
    }

    /// <summary>
    /// Convenience overload that fills a new message from the two token addresses before querying.
    /// </summary>
    public Task<string> GetPairQueryAsync(string tokenA, string tokenB, BlockParameter blockParameter = null)
    {
        var getPairFunction = new GetPairFunction();
        getPairFunction.TokenA = tokenA;
        getPairFunction.TokenB = tokenB;

        return ContractHandler.QueryAsync<GetPairFunction, string>(getPairFunction, blockParameter);
    }

    /// <summary>
    /// Sends a state-changing transaction and completes only once its receipt is returned.
    /// </summary>
    public Task<TransactionReceipt> CreatePairRequestAndWaitForReceiptAsync(CreatePairFunction createPairFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(createPairFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(GetPairFunction),
            typeof(CreatePairFunction)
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
