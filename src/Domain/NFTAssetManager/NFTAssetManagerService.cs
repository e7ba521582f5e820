/*
 * Typed access to the asset manager contract through the ContractHandler from
 * ContractWeb3ServiceBase. Reads return a crimer's active weapon or perk id lists and the two
 * maximum counts, each from a message the caller built or one built here from plain arguments.
 * setNfts is the only state-changing call, and it waits for its receipt. GetAllFunctionTypes lists
 * all five messages.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.NFTAssetManager.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.NFTAssetManager;

public partial class NFTAssetManagerService : ContractWeb3ServiceBase
{
    public NFTAssetManagerService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<List<BigInteger>> GetCurrentlyActiveNFTWeaponsQueryAsync(GetCurrentlyActiveNFTWeaponsFunction getCurrentlyActiveNFTWeaponsFunction, BlockParameter blockParameter = null)
    {
        // The uint256[] result is decoded into a List<BigInteger> with one entry per id, in the
        // order the contract returns them.
        return ContractHandler.QueryAsync<GetCurrentlyActiveNFTWeaponsFunction, List<BigInteger>>(getCurrentlyActiveNFTWeaponsFunction, blockParameter);
    }

    /// <summary>
    /// Builds the message from the crimer address and queries it. An optional block parameter is
    /// passed through to the call.
    /// </summary>
    public Task<List<BigInteger>> GetCurrentlyActiveNFTWeaponsQueryAsync(string crimer, BlockParameter blockParameter = null)
    {
        var getCurrentlyActiveNFTWeaponsFunction = new GetCurrentlyActiveNFTWeaponsFunction();
        getCurrentlyActiveNFTWeaponsFunction.Crimer = crimer;

        return ContractHandler.QueryAsync<GetCurrentlyActiveNFTWeaponsFunction, List<BigInteger>>(getCurrentlyActiveNFTWeaponsFunction, blockParameter);
    }

    public Task<List<BigInteger>> GetCurrentlyActiveNFTPerksQueryAsync(GetCurrentlyActiveNFTPerksFunction getCurrentlyActiveNFTPerksFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetCurrentlyActiveNFTPerksFunction, List<BigInteger>>(getCurrentlyActiveNFTPerksFunction, blockParameter);
    }

    /// <summary>
    /// Perk counterpart of the weapon query above, built the same way.
    /// </summary>
    public Task<List<BigInteger>> GetCurrentlyActiveNFTPerksQueryAsync(string crimer, BlockParameter blockParameter = null)
    {
        var getCurrentlyActiveNFTPerksFunction = new GetCurrentlyActiveNFTPerksFunction();
        getCurrentlyActiveNFTPerksFunction.Crimer = crimer;

        return ContractHandler.QueryAsync<GetCurrentlyActiveNFTPerksFunction, List<BigInteger>>(getCurrentlyActiveNFTPerksFunction, blockParameter);
    }

    public Task<BigInteger> MaximumActiveNFTWeaponsQueryAsync(MaximumActiveNFTWeaponsFunction maximumActiveNFTWeaponsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaximumActiveNFTWeaponsFunction, BigInteger>(maximumActiveNFTWeaponsFunction, blockParameter);
    }

    /// <summary>
    /// No arguments are needed, so null is passed instead of a message.
    /// </summary>
    public Task<BigInteger> MaximumActiveNFTWeaponsQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaximumActiveNFTWeaponsFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// Variant that takes a message the caller built; the single uint256 result is decoded as
    /// BigInteger.
    /// </summary>
    public Task<BigInteger> MaximumActiveNFTPerksQueryAsync(MaximumActiveNFTPerksFunction maximumActiveNFTPerksFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaximumActiveNFTPerksFunction, BigInteger>(maximumActiveNFTPerksFunction, blockParameter);
    }

    /// <summary>
    /// Same as the weapons maximum, for perks.
    /// </summary>
    public Task<BigInteger> MaximumActiveNFTPerksQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaximumActiveNFTPerksFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// Submits setNfts as a transaction and completes when its receipt is returned. The caller
    /// fills both id lists on the message.
    /// </summary>
    public Task<TransactionReceipt> SetNftsRequestAndWaitForReceiptAsync(SetNftsFunction setNftsFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setNftsFunction, cancellationToken);
    }

    /// <summary>
    /// Five function messages are registered. None of the contract's events or errors are modelled.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(GetCurrentlyActiveNFTWeaponsFunction),
            typeof(GetCurrentlyActiveNFTPerksFunction),
            typeof(MaximumActiveNFTWeaponsFunction),
            typeof(MaximumActiveNFTPerksFunction),
            typeof(SetNftsFunction)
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
