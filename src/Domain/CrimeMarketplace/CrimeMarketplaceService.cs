/*
 * Wraps the marketplace contract's functions in typed async calls made through Nethereum's
 * ContractHandler, which is bound to one contract address. Read-only functions run as eth_call at
 * an optional block. Single uint256 results are decoded with QueryAsync, and tuple or multi-value
 * results go into output DTOs through QueryDeserializingToObjectAsync. The roll and limit-setting
 * functions are sent as transactions that complete when the receipt is available. Queries offer a
 * message overload and an overload that builds the message from plain arguments; transactions
 * offer only the message form.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeMarketplace.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeMarketplace;

public partial class CrimeMarketplaceService : ContractWeb3ServiceBase
{
    /// <summary>
    /// Binds web3 and the contract address through the base class. Every call below targets that
    /// address.
    /// </summary>
    public CrimeMarketplaceService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// The caller fills RoundNumber and RoundDay before passing the message in. The blockParameter
    /// lets the count be read as of an earlier block.
    /// </summary>
    public Task<BigInteger> RollsAtDayQueryAsync(RollsAtDayFunction rollsAtDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RollsAtDayFunction, BigInteger>(rollsAtDayFunction, blockParameter);
    }

    /// <summary>
    /// Packs both values into a new message. Because ushort and byte already match uint16 and
    /// uint8, no out-of-range value can reach the encoder; for example, round 3, day 2 becomes
    /// rollsAtDay(3, 2).
    /// </summary>
    public Task<BigInteger> RollsAtDayQueryAsync(ushort roundNumber, byte roundDay, BlockParameter blockParameter = null)
    {
        var rollsAtDayFunction = new RollsAtDayFunction();
        rollsAtDayFunction.RoundNumber = roundNumber;
        rollsAtDayFunction.RoundDay = roundDay;

        return ContractHandler.QueryAsync<RollsAtDayFunction, BigInteger>(rollsAtDayFunction, blockParameter);
    }

    public Task<BigInteger> MaximumRollsPerDayQueryAsync(MaximumRollsPerDayFunction maximumRollsPerDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaximumRollsPerDayFunction, BigInteger>(maximumRollsPerDayFunction, blockParameter);
    }

    /// <summary>
    /// No message is built because the function has no inputs; null is passed in its place, and
    /// blockParameter still chooses the block.
    /// </summary>
    public Task<BigInteger> MaximumRollsPerDayQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaximumRollsPerDayFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> GetRollRandomWeaponCostQueryAsync(GetRollRandomWeaponCostFunction getRollRandomWeaponCostFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetRollRandomWeaponCostFunction, BigInteger>(getRollRandomWeaponCostFunction, blockParameter);
    }

    /// <summary>
    /// Same null-message pattern as above. The perk cost query below follows it too.
    /// </summary>
    public Task<BigInteger> GetRollRandomWeaponCostQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetRollRandomWeaponCostFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> GetRollRandomPerkCostQueryAsync(GetRollRandomPerkCostFunction getRollRandomPerkCostFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetRollRandomPerkCostFunction, BigInteger>(getRollRandomPerkCostFunction, blockParameter);
    }

    public Task<BigInteger> GetRollRandomPerkCostQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetRollRandomPerkCostFunction, BigInteger>(null, blockParameter);
    }

    public Task<GetAllNftsOutputDTO> GetAllNftsQueryAsync(GetAllNftsFunction getAllNftsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetAllNftsFunction, GetAllNftsOutputDTO>(getAllNftsFunction, blockParameter);
    }

    /// <summary>
    /// Uses the deserializing query because the output is a tuple array mapped onto
    /// GetAllNftsOutputDTO.ReturnValue1.
    /// </summary>
    public Task<GetAllNftsOutputDTO> GetAllNftsQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetAllNftsFunction, GetAllNftsOutputDTO>(null, blockParameter);
    }

    public Task<NftsOutputDTO> NftsQueryAsync(NftsFunction nftsFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<NftsFunction, NftsOutputDTO>(nftsFunction, blockParameter);
    }

    /// <summary>
    /// Despite its name, returnValue1 is the uint256 argument of nfts. The ten outputs are decoded
    /// into NftsOutputDTO by Parameter order.
    /// </summary>
    public Task<NftsOutputDTO> NftsQueryAsync(BigInteger returnValue1, BlockParameter blockParameter = null)
    {
        var nftsFunction = new NftsFunction();
        nftsFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryDeserializingToObjectAsync<NftsFunction, NftsOutputDTO>(nftsFunction, blockParameter);
    }

    /// <summary>
    /// Sends the new per-day limit, set in the message's RollsPerDay, as one transaction and waits
    /// for its receipt.
    /// </summary>
    public Task<TransactionReceipt> SetMaximumRollsPerDayRequestAndWaitForReceiptAsync(SetMaximumRollsPerDayFunction setMaximumRollsPerDayFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setMaximumRollsPerDayFunction, cancellationToken);
    }

    /// <summary>
    /// rollRandomWeapon has no inputs, yet only the message overload exists. The message still
    /// carries transaction settings, such as sender and gas, which the caller supplies.
    /// </summary>
    public Task<TransactionReceipt> RollRandomWeaponRequestAndWaitForReceiptAsync(RollRandomWeaponFunction rollRandomWeaponFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(rollRandomWeaponFunction, cancellationToken);
    }

    public Task<TransactionReceipt> RollRandomPerkRequestAndWaitForReceiptAsync(RollRandomPerkFunction rollRandomPerkFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(rollRandomPerkFunction, cancellationToken);
    }

    /// <summary>
    /// The message must carry BurnItemId. Cancelling the token ends the wait but cannot withdraw a
    /// transaction that has already been broadcast.
    /// </summary>
    public Task<TransactionReceipt> ReRollRandomItemRequestAndWaitForReceiptAsync(ReRollRandomItemFunction reRollRandomItemFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(reRollRandomItemFunction, cancellationToken);
    }

    /// <summary>
    /// Lists all ten function message types, six queries and four transactions.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(RollsAtDayFunction),
            typeof(MaximumRollsPerDayFunction),
            typeof(GetRollRandomWeaponCostFunction),
            typeof(GetRollRandomPerkCostFunction),
            typeof(GetAllNftsFunction),
            typeof(NftsFunction),
            typeof(SetMaximumRollsPerDayFunction),
            typeof(RollRandomWeaponFunction),
            typeof(RollRandomPerkFunction),
            typeof(ReRollRandomItemFunction)
        };
    }

    /// <summary>
    /// The two event DTOs, matching RollRandomItem and ReRollRandomItem logs.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(RollRandomItemEventDTO),
            typeof(ReRollRandomItemEventDTO)
        };
    }

    /// <summary>
    /// Returns an empty list, so no custom error types are declared for this service.
    /// </summary>
    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
