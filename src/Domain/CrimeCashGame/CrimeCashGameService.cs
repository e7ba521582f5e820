/*
 * Typed client for the round-based game contract. Getters for the round number, day, start time,
 * opening and finished flags, reward amounts and linked addresses are eth_call queries. Claiming
 * rewards, wiring addresses, and starting, advancing and finishing a round are transactions
 * awaited until mined. Most getters come in two overloads, one taking a prepared message and one
 * taking only a BlockParameter, and either can be pinned to a past block. This class enforces no
 * order between startRound, updateRoundDay and finishRound; any ordering rule would come from the
 * contract. EventStartRound is the only event type registered.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeCashGame.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeCashGame;

public partial class CrimeCashGameService : ContractWeb3ServiceBase
{
    public CrimeCashGameService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// The round number arrives as uint16 and is returned as ushort, the same type that claim
    /// messages use for PreviousRoundNumber.
    /// </summary>
    public Task<ushort> RoundNumberQueryAsync(RoundNumberFunction roundNumberFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RoundNumberFunction, ushort>(roundNumberFunction, blockParameter);
    }

    /// <summary>
    /// Pass a block number to read the round as it stood at that block; null reads the latest
    /// state.
    /// </summary>
    public Task<ushort> RoundNumberQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RoundNumberFunction, ushort>(null, blockParameter);
    }

    public Task<bool> IsRoundOpeningQueryAsync(IsRoundOpeningFunction isRoundOpeningFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsRoundOpeningFunction, bool>(isRoundOpeningFunction, blockParameter);
    }

    public Task<bool> IsRoundOpeningQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsRoundOpeningFunction, bool>(null, blockParameter);
    }

    public Task<bool> IsRoundFinishedQueryAsync(IsRoundFinishedFunction isRoundFinishedFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsRoundFinishedFunction, bool>(isRoundFinishedFunction, blockParameter);
    }

    public Task<bool> IsRoundFinishedQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<IsRoundFinishedFunction, bool>(null, blockParameter);
    }

    public Task<BigInteger> RoundStartTimestampQueryAsync(RoundStartTimestampFunction roundStartTimestampFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RoundStartTimestampFunction, BigInteger>(roundStartTimestampFunction, blockParameter);
    }

    /// <summary>
    /// The timestamp comes back as a BigInteger. An explicit cast to long throws OverflowException
    /// for values beyond long's range.
    /// </summary>
    public Task<BigInteger> RoundStartTimestampQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RoundStartTimestampFunction, BigInteger>(null, blockParameter);
    }

    public Task<byte> RoundDayQueryAsync(RoundDayFunction roundDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RoundDayFunction, byte>(roundDayFunction, blockParameter);
    }

    public Task<byte> RoundDayQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RoundDayFunction, byte>(null, blockParameter);
    }

    public Task<BigInteger> GoldRewardForCrimerQueryAsync(GoldRewardForCrimerFunction goldRewardForCrimerFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GoldRewardForCrimerFunction, BigInteger>(goldRewardForCrimerFunction, blockParameter);
    }

    public Task<BigInteger> GoldRewardForCrimerQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GoldRewardForCrimerFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> GoldRewardForDevQueryAsync(GoldRewardForDevFunction goldRewardForDevFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GoldRewardForDevFunction, BigInteger>(goldRewardForDevFunction, blockParameter);
    }

    public Task<BigInteger> GoldRewardForDevQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GoldRewardForDevFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> GoldRewardForAdvertisementQueryAsync(GoldRewardForAdvertisementFunction goldRewardForAdvertisementFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GoldRewardForAdvertisementFunction, BigInteger>(goldRewardForAdvertisementFunction, blockParameter);
    }

    public Task<BigInteger> GoldRewardForAdvertisementQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GoldRewardForAdvertisementFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// Returns the stored address as a hex string, with no further lookup.
    /// </summary>
    public Task<string> CrimerInfoQueryAsync(CrimerInfoFunction crimerInfoFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerInfoFunction, string>(crimerInfoFunction, blockParameter);
    }

    public Task<string> CrimerInfoQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerInfoFunction, string>(null, blockParameter);
    }

    public Task<string> CrimerInfoStorageAddressByCrimeCashAddressQueryAsync(CrimerInfoStorageAddressByCrimeCashAddressFunction crimerInfoStorageAddressByCrimeCashAddressFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerInfoStorageAddressByCrimeCashAddressFunction, string>(crimerInfoStorageAddressByCrimeCashAddressFunction, blockParameter);
    }

    /// <summary>
    /// The string goes into ReturnValue1, which is this query's address input despite its name; the
    /// result is another address.
    /// </summary>
    public Task<string> CrimerInfoStorageAddressByCrimeCashAddressQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var crimerInfoStorageAddressByCrimeCashAddressFunction = new CrimerInfoStorageAddressByCrimeCashAddressFunction();
        crimerInfoStorageAddressByCrimeCashAddressFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<CrimerInfoStorageAddressByCrimeCashAddressFunction, string>(crimerInfoStorageAddressByCrimeCashAddressFunction, blockParameter);
    }

    /// <summary>
    /// Only the message form exists; callers fill Crimer, CrimerReward, PreviousRoundNumber and
    /// CrimerdMerkleTreeProofs themselves.
    /// </summary>
    public Task<bool> CrimerCanClaimRewardForSeasonQueryAsync(CrimerCanClaimRewardForSeasonFunction crimerCanClaimRewardForSeasonFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<CrimerCanClaimRewardForSeasonFunction, bool>(crimerCanClaimRewardForSeasonFunction, blockParameter);
    }

    /// <summary>
    /// Sends the claim and waits for the receipt. The same reward, round and proofs can first be
    /// checked with CrimerCanClaimRewardForSeasonQueryAsync, since a failed transaction still costs
    /// gas.
    /// </summary>
    public Task<TransactionReceipt> ClaimCGoldRewardRequestAndWaitForReceiptAsync(ClaimCGoldRewardFunction claimCGoldRewardFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(claimCGoldRewardFunction, cancellationToken);
    }

    public Task<TransactionReceipt> SetCrimerInfoAddressRequestAndWaitForReceiptAsync(SetCrimerInfoAddressFunction setCrimerInfoAddressFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setCrimerInfoAddressFunction, cancellationToken);
    }

    public Task<TransactionReceipt> StartRoundRequestAndWaitForReceiptAsync(StartRoundFunction startRoundFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(startRoundFunction, cancellationToken);
    }

    /// <summary>
    /// The message carries no fields, so new UpdateRoundDayFunction() is enough to send.
    /// </summary>
    public Task<TransactionReceipt> UpdateRoundDayRequestAndWaitForReceiptAsync(UpdateRoundDayFunction updateRoundDayFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(updateRoundDayFunction, cancellationToken);
    }

    /// <summary>
    /// Each call is a separate mined transaction. Cancelling the token source stops only the wait
    /// for the receipt, not the transaction already sent.
    /// </summary>
    public Task<TransactionReceipt> FinishRoundRequestAndWaitForReceiptAsync(FinishRoundFunction finishRoundFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(finishRoundFunction, cancellationToken);
    }

    /// <summary>
    /// Lists all sixteen message types used by the helpers above: the eleven queries first, then
    /// the five transactions.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(RoundNumberFunction),
            typeof(IsRoundOpeningFunction),
            typeof(IsRoundFinishedFunction),
            typeof(RoundStartTimestampFunction),
            typeof(RoundDayFunction),
            typeof(GoldRewardForCrimerFunction),
            typeof(GoldRewardForDevFunction),
            typeof(GoldRewardForAdvertisementFunction),
            typeof(CrimerInfoFunction),
            typeof(CrimerInfoStorageAddressByCrimeCashAddressFunction),
            typeof(CrimerCanClaimRewardForSeasonFunction),
            typeof(ClaimCGoldRewardFunction),
            typeof(SetCrimerInfoAddressFunction),
            typeof(StartRoundFunction),
            typeof(UpdateRoundDayFunction),
            typeof(FinishRoundFunction)
        };
    }

    /// <summary>
    /// EventStartRoundEventDTO is the one event DTO declared for this contract.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(EventStartRoundEventDTO)
        };
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
