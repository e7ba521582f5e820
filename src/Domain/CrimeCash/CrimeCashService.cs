/*
 * Typed client for the contract described by the CrimeCash definitions. balanceOf and allowance
 * are read with eth_call queries, while approve and mint are sent as transactions and awaited
 * until a receipt comes back. Every call goes through the ContractHandler that the base class
 * builds from the IWeb3 and address given at construction.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeCash.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeCash;

public partial class CrimeCashService : ContractWeb3ServiceBase
{
    public CrimeCashService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<BigInteger> BalanceOfQueryAsync(BalanceOfFunction balanceOfFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    /// <summary>
    /// Builds the message from a bare address. For example, BalanceOfQueryAsync(addr) encodes the
    /// same call as passing new BalanceOfFunction { Account = addr }.
    /// </summary>
    public Task<BigInteger> BalanceOfQueryAsync(string account, BlockParameter blockParameter = null)
    {
        var balanceOfFunction = new BalanceOfFunction();
        balanceOfFunction.Account = account;

        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    /// <summary>
    /// No address-only overload exists for allowance; callers fill Owner and Spender on the message
    /// themselves.
    /// </summary>
    public Task<BigInteger> AllowanceQueryAsync(AllowanceFunction allowanceFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<AllowanceFunction, BigInteger>(allowanceFunction, blockParameter);
    }

    /// <summary>
    /// The receipt holds logs but not approve's bool result, so read AllowanceQueryAsync afterwards
    /// to see the allowance now in force.
    /// </summary>
    public Task<TransactionReceipt> ApproveRequestAndWaitForReceiptAsync(ApproveFunction approveFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(approveFunction, cancellationToken);
    }

    public Task<TransactionReceipt> MintRequestAndWaitForReceiptAsync(MintFunction mintFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(mintFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(BalanceOfFunction),
            typeof(AllowanceFunction),
            typeof(ApproveFunction),
            typeof(MintFunction)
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
