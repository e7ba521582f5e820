/*
 * Reads and writes the storage contract's governance and controller flags through the base class's
 * ContractHandler. Each read has one overload that takes a built message and one that builds it
 * from an address. The two setters send transactions and wait for their receipts. All four
 * messages are registered as function types, with no events or errors.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Domain.Storage.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.Storage;

public partial class StorageService : ContractWeb3ServiceBase
{
    public StorageService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<bool> GovernanceQueryAsync(GovernanceFunction governanceFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GovernanceFunction, bool>(governanceFunction, blockParameter);
    }

    /// <summary>
    /// Wraps the address in a GovernanceFunction as its single argument and returns the contract's
    /// bool for that address.
    /// </summary>
    public Task<bool> GovernanceQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var governanceFunction = new GovernanceFunction();
        governanceFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<GovernanceFunction, bool>(governanceFunction, blockParameter);
    }

    public Task<bool> ControllerQueryAsync(ControllerFunction controllerFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<ControllerFunction, bool>(controllerFunction, blockParameter);
    }

    /// <summary>
    /// Same pattern as the governance read, for the controller flag.
    /// </summary>
    public Task<bool> ControllerQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var controllerFunction = new ControllerFunction();
        controllerFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<ControllerFunction, bool>(controllerFunction, blockParameter);
    }

    /// <summary>
    /// Sends the address and flag held in the message as a transaction and completes with the
    /// receipt.
    /// </summary>
    public Task<TransactionReceipt> SetGovernanceRequestAndWaitForReceiptAsync(SetGovernanceFunction setGovernanceFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setGovernanceFunction, cancellationToken);
    }

    /// <summary>
    /// Controller counterpart of the governance setter.
    /// </summary>
    public Task<TransactionReceipt> SetControllerRequestAndWaitForReceiptAsync(SetControllerFunction setControllerFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setControllerFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(GovernanceFunction),
            typeof(ControllerFunction),
            typeof(SetGovernanceFunction),
            typeof(SetControllerFunction)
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
