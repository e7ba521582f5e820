/*
 * Wraps the item contract's three functions through a Nethereum contract handler bound to one
 * contract address. Reads go through QueryAsync, which evaluates the function as a call and
 * creates no transaction. Writes send a transaction and either return its hash at once or wait for
 * the mined receipt. The message types from the definitions file carry the arguments, and the
 * three overrides list the function, event and error types this service is declared with.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeNFTItem.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeNFTItem;

public partial class CrimeNFTItemService : ContractWeb3ServiceBase
{
    public CrimeNFTItemService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<bool> IsApprovedForAllQueryAsync(IsApprovedForAllFunction isApprovedForAllFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsApprovedForAllFunction, bool>(isApprovedForAllFunction, blockParameter);
    }

    /// <summary>
    /// Convenience overload that fills a fresh message from the two addresses, so callers need not
    /// build one, then queries exactly as the overload above does.
    /// </summary>
    public Task<bool> IsApprovedForAllQueryAsync(string account, string @operator, BlockParameter blockParameter = null)
    {
        var isApprovedForAllFunction = new IsApprovedForAllFunction();
        isApprovedForAllFunction.Account = account;
        isApprovedForAllFunction.Operator = @operator;

        return ContractHandler.QueryAsync<IsApprovedForAllFunction, bool>(isApprovedForAllFunction, blockParameter);
    }

    public Task<TransactionReceipt> SetApprovalForAllRequestAndWaitForReceiptAsync(SetApprovalForAllFunction setApprovalForAllFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setApprovalForAllFunction, cancellationToken);
    }

    /// <summary>
    /// Completes once the node accepts the transaction and returns its hash; the mint may still be
    /// pending or fail, unlike the receipt-waiting variant below.
    /// </summary>
    public Task<string> MintItemRequestAsync(MintItemFunction mintItemFunction)
    {
        return ContractHandler.SendRequestAsync(mintItemFunction);
    }

    public Task<TransactionReceipt> MintItemRequestAndWaitForReceiptAsync(MintItemFunction mintItemFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(mintItemFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(IsApprovedForAllFunction),
            typeof(SetApprovalForAllFunction),
            typeof(MintItemFunction)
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
