/*
 * Wraps one ERC-20 contract address for Nethereum calls. Reads go through
 * ContractHandler.QueryAsync as calls that change no state, optionally at a given block, while
 * approve is sent as a transaction and the method waits for its receipt. Most reads come in two
 * overloads: one takes a prebuilt function message, the other builds it from plain arguments or
 * passes null for functions without parameters.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.IERC20.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.IERC20;

public partial class IERC20Service : ContractWeb3ServiceBase
{
    public IERC20Service(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// Sends approve as a transaction and waits for its mined receipt; cancellationToken is handed
    /// to that wait.
    /// </summary>
    public Task<TransactionReceipt> ApproveRequestAndWaitForReceiptAsync(ApproveFunction approveFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(approveFunction, cancellationToken);
    }

    /// <summary>
    /// Reads how much spender may still take from owner, in token base units.
    /// </summary>
    public Task<BigInteger> AllowanceQueryAsync(AllowanceFunction allowanceFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<AllowanceFunction, BigInteger>(allowanceFunction, blockParameter);
    }

    /// <summary>
    /// The result is in base units; ToDecimal with the token's decimals gives the readable amount,
    /// so 1500000 with 6 decimals is 1.5.
    /// </summary>
    public Task<BigInteger> AllowanceQueryAsync(string owner, string spender, BlockParameter blockParameter = null)
    {
        var allowanceFunction = new AllowanceFunction();
        allowanceFunction.Owner = owner;
        allowanceFunction.Spender = spender;

        return ContractHandler.QueryAsync<AllowanceFunction, BigInteger>(allowanceFunction, blockParameter);
    }

    public Task<BigInteger> BalanceOfQueryAsync(BalanceOfFunction balanceOfFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    /// <summary>
    /// Builds the balanceOf message from the address; the balance comes back in base units.
    /// </summary>
    public Task<BigInteger> BalanceOfQueryAsync(string account, BlockParameter blockParameter = null)
    {
        var balanceOfFunction = new BalanceOfFunction();
        balanceOfFunction.Account = account;

        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    public Task<byte> DecimalsQueryAsync(DecimalsFunction decimalsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<DecimalsFunction, byte>(decimalsFunction, blockParameter);
    }

    /// <summary>
    /// Passing null lets ContractHandler create the parameterless message itself; the same holds
    /// for the name, symbol and totalSupply overloads below.
    /// </summary>
    public Task<byte> DecimalsQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<DecimalsFunction, byte>(null, blockParameter);
    }

    public Task<string> NameQueryAsync(NameFunction nameFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<NameFunction, string>(nameFunction, blockParameter);
    }

    public Task<string> NameQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<NameFunction, string>(null, blockParameter);
    }

    public Task<string> SymbolQueryAsync(SymbolFunction symbolFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SymbolFunction, string>(symbolFunction, blockParameter);
    }

    public Task<string> SymbolQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SymbolFunction, string>(null, blockParameter);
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
    /// Lists the seven function message types; no events or errors are declared, so the other two
    /// lists are empty.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(ApproveFunction),
            typeof(AllowanceFunction),
            typeof(BalanceOfFunction),
            typeof(DecimalsFunction),
            typeof(NameFunction),
            typeof(SymbolFunction),
            typeof(TotalSupplyFunction)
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
