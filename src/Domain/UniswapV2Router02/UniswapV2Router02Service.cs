/*
 * Wraps one deployed router contract. Queries are read-only calls through
 * ContractHandler.QueryAsync, which decode the result into the requested type. The add-liquidity
 * methods send a transaction and wait until its receipt is mined. Each query accepts either a
 * ready message or its bare arguments, which it first packs into a message. The function-type list
 * names the five message types this service handles, while the event and error lists are empty.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.UniswapV2Router02.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.UniswapV2Router02;

public partial class UniswapV2Router02Service : ContractWeb3ServiceBase
{
    public UniswapV2Router02Service(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// A null block parameter lets Nethereum read at the latest block.
    /// </summary>
    public Task<string> WETHQueryAsync(WETHFunction wETHFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<WETHFunction, string>(wETHFunction, blockParameter);
    }

    public Task<string> WETHQueryAsync(BlockParameter blockParameter = null)
    {
        // Null is passed as the message because WETH takes no arguments, so the call data is only
        // the selector.
        return ContractHandler.QueryAsync<WETHFunction, string>(null, blockParameter);
    }

    public Task<string> FactoryQueryAsync(FactoryFunction factoryFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<FactoryFunction, string>(factoryFunction, blockParameter);
    }

    public Task<string> FactoryQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<FactoryFunction, string>(null, blockParameter);
    }

    public Task<List<BigInteger>> GetAmountsOutQueryAsync(GetAmountsOutFunction getAmountsOutFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetAmountsOutFunction, List<BigInteger>>(getAmountsOutFunction, blockParameter);
    }

    /// <summary>
    /// The result holds one amount per path entry, starting with amountIn. For a path of tokens A,
    /// B and C it has three amounts, and the last is what C would be received. The router rejects a
    /// path of fewer than two addresses.
    /// </summary>
    public Task<List<BigInteger>> GetAmountsOutQueryAsync(BigInteger amountIn, List<string> path, BlockParameter blockParameter = null)
    {
        var getAmountsOutFunction = new GetAmountsOutFunction();
        getAmountsOutFunction.AmountIn = amountIn;
        getAmountsOutFunction.Path = path;

        return ContractHandler.QueryAsync<GetAmountsOutFunction, List<BigInteger>>(getAmountsOutFunction, blockParameter);
    }

    /// <summary>
    /// The task completes only after the transaction is mined and its receipt fetched. The
    /// cancellation source ends that wait.
    /// </summary>
    public Task<TransactionReceipt> AddLiquidityETHRequestAndWaitForReceiptAsync(AddLiquidityETHFunction addLiquidityETHFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addLiquidityETHFunction, cancellationToken);
    }

    public Task<TransactionReceipt> AddLiquidityRequestAndWaitForReceiptAsync(AddLiquidityFunction addLiquidityFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addLiquidityFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(WETHFunction),
            typeof(FactoryFunction),
            typeof(GetAmountsOutFunction),
            typeof(AddLiquidityETHFunction),
            typeof(AddLiquidityFunction)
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
