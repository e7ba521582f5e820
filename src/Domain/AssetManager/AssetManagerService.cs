/*
 * Wraps the AssetManager contract for Nethereum. Query methods read contract state through the
 * base class's ContractHandler, and request methods send a transaction and wait for its receipt.
 * The three type lists report the function, event and error types this service handles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Domain.AssetManager.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.AssetManager;

public partial class AssetManagerService : ContractWeb3ServiceBase
{
    public AssetManagerService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<bool> IsDefaultAssetsAddedQueryAsync(IsDefaultAssetsAddedFunction isDefaultAssetsAddedFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsDefaultAssetsAddedFunction, bool>(isDefaultAssetsAddedFunction, blockParameter);
    }

    /// <summary>
    /// Parameterless form: it passes no message, because isDefaultAssetsAdded takes no inputs.
    /// </summary>
    public Task<bool> IsDefaultAssetsAddedQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsDefaultAssetsAddedFunction, bool>(null, blockParameter);
    }

    /// <summary>
    /// Completes only when the receipt arrives; the optional token source can cancel the wait.
    /// </summary>
    public Task<TransactionReceipt> AddAssetToGameRequestAndWaitForReceiptAsync(AddAssetToGameFunction addAssetToGameFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addAssetToGameFunction, cancellationToken);
    }

    public Task<TransactionReceipt> AddDefaultAssetsRequestAndWaitForReceiptAsync(AddDefaultAssetsFunction addDefaultAssetsFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addDefaultAssetsFunction, cancellationToken);
    }

    /// <summary>
    /// The result is decoded into AssetsOutputDTO, which reads only the hasLimit flag.
    /// </summary>
    public Task<AssetsOutputDTO> AssetsQueryAsync(AssetsFunction assetsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<AssetsFunction, AssetsOutputDTO>(assetsFunction, blockParameter);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(IsDefaultAssetsAddedFunction),
            typeof(AddAssetToGameFunction),
            typeof(AddDefaultAssetsFunction),
            typeof(AssetsFunction)
        };
    }

    /// <summary>
    /// AddAssetToGame is the only event type listed, and the error list below is empty.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(AddAssetToGameEventDTO)
        };
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
