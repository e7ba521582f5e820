/*
 * Exposes the token contract at one address through typed Nethereum calls. Reads of balance, total
 * supply, allowance and burn rate run as eth_call through ContractHandler.QueryAsync and can
 * target a given block. Writes for approve, setAddressPairBurn and mintForReward go through
 * SendRequestAndWaitForReceiptAsync and complete with the mined transaction's receipt. The
 * argument-free getters also have an overload that takes no message, and balanceOf has one that
 * takes the account address directly. Allowance and every write require a message the caller has
 * filled from CrimeGoldDefinition.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeGold.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeGold;

public partial class CrimeGoldService : ContractWeb3ServiceBase
{
    public CrimeGoldService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<BigInteger> BalanceOfQueryAsync(BalanceOfFunction balanceOfFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    /// <summary>
    /// Wraps the account address as the only argument of a new BalanceOfFunction; the uint256
    /// result comes back as BigInteger.
    /// </summary>
    public Task<BigInteger> BalanceOfQueryAsync(string account, BlockParameter blockParameter = null)
    {
        var balanceOfFunction = new BalanceOfFunction();
        balanceOfFunction.Account = account;

        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    public Task<BigInteger> TotalSupplyQueryAsync(TotalSupplyFunction totalSupplyFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TotalSupplyFunction, BigInteger>(totalSupplyFunction, blockParameter);
    }

    public Task<BigInteger> TotalSupplyQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TotalSupplyFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// Only the message overload exists, so the caller must set both Owner and Spender on
    /// AllowanceFunction.
    /// </summary>
    public Task<BigInteger> AllowanceQueryAsync(AllowanceFunction allowanceFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<AllowanceFunction, BigInteger>(allowanceFunction, blockParameter);
    }

    /// <summary>
    /// The task yields the transaction receipt, not approve's bool return; the receipt's Status
    /// field shows whether the call succeeded.
    /// </summary>
    public Task<TransactionReceipt> ApproveRequestAndWaitForReceiptAsync(ApproveFunction approveFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(approveFunction, cancellationToken);
    }

    public Task<BigInteger> BurnRatePercentQueryAsync(BurnRatePercentFunction burnRatePercentFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<BurnRatePercentFunction, BigInteger>(burnRatePercentFunction, blockParameter);
    }

    public Task<BigInteger> BurnRatePercentQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<BurnRatePercentFunction, BigInteger>(null, blockParameter);
    }

    public Task<TransactionReceipt> SetAddressPairBurnRequestAndWaitForReceiptAsync(SetAddressPairBurnFunction setAddressPairBurnFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setAddressPairBurnFunction, cancellationToken);
    }

    /// <summary>
    /// All six recipient and amount fields of MintForRewardFunction reach the contract in one
    /// transaction.
    /// </summary>
    public Task<TransactionReceipt> MintForRewardRequestAndWaitForReceiptAsync(MintForRewardFunction mintForRewardFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(mintForRewardFunction, cancellationToken);
    }

    /// <summary>
    /// Returns a new list on each call of the seven function message types declared in
    /// CrimeGoldDefinition.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(BalanceOfFunction),
            typeof(TotalSupplyFunction),
            typeof(AllowanceFunction),
            typeof(ApproveFunction),
            typeof(BurnRatePercentFunction),
            typeof(SetAddressPairBurnFunction),
            typeof(MintForRewardFunction)
        };
    }

    /// <summary>
    /// Returns a new empty list; CrimeGoldDefinition declares no event or error types, hence the
    /// empty list below too.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>();
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
