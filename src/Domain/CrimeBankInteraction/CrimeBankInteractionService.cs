/*
 * Wraps one deployed contract behind typed C# calls made through Nethereum. Read calls go through
 * ContractHandler.QueryAsync as eth_call queries, which cost no gas and change nothing.
 * State-changing calls go through SendRequestAndWaitForReceiptAsync, which sends a transaction
 * from the account the IWeb3 was built with and then waits until a receipt is available. The IWeb3
 * and the address given to the constructor are held by the base class and shared by every call.
 * The three GetAll overrides report the function, event and error message types that this wrapper
 * knows.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeBankInteraction.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeBankInteraction;

public partial class CrimeBankInteractionService : ContractWeb3ServiceBase
{
    /// <summary>
    /// Holds no state of its own; the base class keeps the web3 instance and the contract address
    /// from which ContractHandler is built.
    /// </summary>
    public CrimeBankInteractionService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// A null blockParameter reads the latest state; pass a block number to read the value as it
    /// stood at that block.
    /// </summary>
    public Task<BigInteger> TransactionsPerDayQueryAsync(TransactionsPerDayFunction transactionsPerDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TransactionsPerDayFunction, BigInteger>(transactionsPerDayFunction, blockParameter);
    }

    /// <summary>
    /// Convenience overload that supplies no message object, for callers that have nothing to set
    /// on it.
    /// </summary>
    public Task<BigInteger> TransactionsPerDayQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<TransactionsPerDayFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// Awaiting the task holds the caller until the transaction is mined, which can take many
    /// seconds. Cancelling the token source ends only the wait; a transaction already broadcast may
    /// still be mined.
    /// </summary>
    public Task<TransactionReceipt> MoveToBankRequestAndWaitForReceiptAsync(MoveToBankFunction moveToBankFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(moveToBankFunction, cancellationToken);
    }

    public Task<TransactionReceipt> MoveToCashRequestAndWaitForReceiptAsync(MoveToCashFunction moveToCashFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(moveToCashFunction, cancellationToken);
    }

    public Task<TransactionReceipt> DepositTokenInGameRequestAndWaitForReceiptAsync(DepositTokenInGameFunction depositTokenInGameFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(depositTokenInGameFunction, cancellationToken);
    }

    public Task<TransactionReceipt> WithdrawTokenFromGameRequestAndWaitForReceiptAsync(WithdrawTokenFromGameFunction withdrawTokenFromGameFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(withdrawTokenFromGameFunction, cancellationToken);
    }

    public Task<TransactionReceipt> WithdrawAllTokensFromPreviousSeasonGameRequestAndWaitForReceiptAsync(WithdrawAllTokensFromPreviousSeasonGameFunction withdrawAllTokensFromPreviousSeasonGameFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(withdrawAllTokensFromPreviousSeasonGameFunction, cancellationToken);
    }

    /// <summary>
    /// Lists the message type of every helper above, six in all; keep this list in step with the
    /// helpers when a contract function is added or removed.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(TransactionsPerDayFunction),
            typeof(MoveToBankFunction),
            typeof(MoveToCashFunction),
            typeof(DepositTokenInGameFunction),
            typeof(WithdrawTokenFromGameFunction),
            typeof(WithdrawAllTokensFromPreviousSeasonGameFunction)
        };
    }

    /// <summary>
    /// Empty, so no event DTO is registered for this contract through this service.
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
