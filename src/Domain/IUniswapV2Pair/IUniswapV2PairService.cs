/*
 * Read-only access to a pair contract through the base class's ContractHandler. Each query has two
 * overloads: one forwards a message the caller built, plus an optional block. The other builds the
 * message itself, either empty for the argument-free token0, token1 and getReserves or from an
 * owner address for balanceOf. Every method here is a query, so nothing sends a transaction.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;
using Domain.IUniswapV2Pair.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.IUniswapV2Pair;

public partial class IUniswapV2PairService : ContractWeb3ServiceBase
{
    public IUniswapV2PairService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<string> Token0QueryAsync(Token0Function token0Function, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<Token0Function, string>(token0Function, blockParameter);
    }

    /// <summary>
    /// token0 takes no arguments, so no message is built and null is passed in its place.
    /// </summary>
    public Task<string> Token0QueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<Token0Function, string>(null, blockParameter);
    }

    public Task<string> Token1QueryAsync(Token1Function token1Function, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<Token1Function, string>(token1Function, blockParameter);
    }

    public Task<string> Token1QueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<Token1Function, string>(null, blockParameter);
    }

    public Task<GetReservesOutputDTO> GetReservesQueryAsync(GetReservesFunction getReservesFunction, BlockParameter blockParameter = null)
    {
        // Uses the deserializing query because getReserves returns a tuple, which is mapped onto
        // GetReservesOutputDTO rather than onto a single value.
        return ContractHandler.QueryDeserializingToObjectAsync<GetReservesFunction, GetReservesOutputDTO>(getReservesFunction, blockParameter);
    }

    public Task<GetReservesOutputDTO> GetReservesQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetReservesFunction, GetReservesOutputDTO>(null, blockParameter);
    }

    public Task<BigInteger> BalanceOfQueryAsync(BalanceOfFunction balanceOfFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    /// <summary>
    /// Builds the balanceOf message from the owner address. The uint256 balance comes back as an
    /// unbounded BigInteger.
    /// </summary>
    public Task<BigInteger> BalanceOfQueryAsync(string owner, BlockParameter blockParameter = null)
    {
        var balanceOfFunction = new BalanceOfFunction();
        balanceOfFunction.Owner = owner;

        return ContractHandler.QueryAsync<BalanceOfFunction, BigInteger>(balanceOfFunction, blockParameter);
    }

    /// <summary>
    /// Registers the four function messages of this service. No event or error types are modelled,
    /// so the two lists below are empty.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(Token0Function),
            typeof(Token1Function),
            typeof(GetReservesFunction),
            typeof(BalanceOfFunction)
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
