/*
 * Reads crimer records and per-crimer numbers from the storage contract through a Nethereum
 * handler bound to one contract address; every method is a call and sends no transaction. Four of
 * the five functions have two overloads, one taking a prepared message and one building it from
 * plain arguments, while the steal-count query only takes a message. getCrimer is decoded into an
 * object because it returns a struct, and the others into BigInteger or a list of them.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;
using Domain.CrimerInfoStorage.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimerInfoStorage;

public partial class CrimerInfoStorageService : ContractWeb3ServiceBase
{
    public CrimerInfoStorageService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<GetCrimerOutputDTO> GetCrimerQueryAsync(GetCrimerFunction getCrimerFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetCrimerFunction, GetCrimerOutputDTO>(getCrimerFunction, blockParameter);
    }

    /// <summary>
    /// Builds the message from the address alone; the returned DTO holds the struct in its Crimer
    /// property, decoded according to the field positions in CrimerBase.
    /// </summary>
    public Task<GetCrimerOutputDTO> GetCrimerQueryAsync(string crimer, BlockParameter blockParameter = null)
    {
        var getCrimerFunction = new GetCrimerFunction();
        getCrimerFunction.Crimer = crimer;

        return ContractHandler.QueryDeserializingToObjectAsync<GetCrimerFunction, GetCrimerOutputDTO>(getCrimerFunction, blockParameter);
    }

    public Task<BigInteger> GetTransactionsQueryAsync(GetTransactionsFunction getTransactionsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetTransactionsFunction, BigInteger>(getTransactionsFunction, blockParameter);
    }

    /// <summary>
    /// Argument order follows the contract, day first and then address, which is the reverse of the
    /// steal-count query.
    /// </summary>
    public Task<BigInteger> GetTransactionsQueryAsync(byte roundDay, string crimer, BlockParameter blockParameter = null)
    {
        var getTransactionsFunction = new GetTransactionsFunction();
        getTransactionsFunction.RoundDay = roundDay;
        getTransactionsFunction.Crimer = crimer;

        return ContractHandler.QueryAsync<GetTransactionsFunction, BigInteger>(getTransactionsFunction, blockParameter);
    }

    public Task<BigInteger> GetCrimerFarmBoostQueryAsync(GetCrimerFarmBoostFunction getCrimerFarmBoostFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetCrimerFarmBoostFunction, BigInteger>(getCrimerFarmBoostFunction, blockParameter);
    }

    public Task<BigInteger> GetCrimerFarmBoostQueryAsync(string crimer, BlockParameter blockParameter = null)
    {
        var getCrimerFarmBoostFunction = new GetCrimerFarmBoostFunction();
        getCrimerFarmBoostFunction.Crimer = crimer;

        return ContractHandler.QueryAsync<GetCrimerFarmBoostFunction, BigInteger>(getCrimerFarmBoostFunction, blockParameter);
    }

    /// <summary>
    /// The percentage comes back as a raw integer and no scaling is applied, so its unit is
    /// whatever the contract uses.
    /// </summary>
    public Task<BigInteger> GetCrimerAssetsDiscountPercentageQueryAsync(GetCrimerAssetsDiscountPercentageFunction getCrimerAssetsDiscountPercentageFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetCrimerAssetsDiscountPercentageFunction, BigInteger>(getCrimerAssetsDiscountPercentageFunction, blockParameter);
    }

    public Task<BigInteger> GetCrimerAssetsDiscountPercentageQueryAsync(string crimer, BlockParameter blockParameter = null)
    {
        var getCrimerAssetsDiscountPercentageFunction = new GetCrimerAssetsDiscountPercentageFunction();
        getCrimerAssetsDiscountPercentageFunction.Crimer = crimer;

        return ContractHandler.QueryAsync<GetCrimerAssetsDiscountPercentageFunction, BigInteger>(getCrimerAssetsDiscountPercentageFunction, blockParameter);
    }

    /// <summary>
    /// The caller must fill Crimer, Crimers and RoundDay; an empty Crimers list still encodes as a
    /// valid zero-length array.
    /// </summary>
    public Task<List<BigInteger>> GetStealCashCountQueryAsync(GetStealCashCountFunction getStealCashCountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetStealCashCountFunction, List<BigInteger>>(getStealCashCountFunction, blockParameter);
    }

    /// <summary>
    /// Lists five function types, one for each query family above; no event or error types are
    /// declared for this contract.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(GetCrimerFunction),
            typeof(GetTransactionsFunction),
            typeof(GetCrimerFarmBoostFunction),
            typeof(GetCrimerAssetsDiscountPercentageFunction),
            typeof(GetStealCashCountFunction)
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
