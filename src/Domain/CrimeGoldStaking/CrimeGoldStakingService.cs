/*
 * Wraps the staking contract's functions in typed async calls made through Nethereum's
 * ContractHandler, which is bound to the address passed to the constructor. Read-only functions
 * run as eth_call at an optional block and spend no gas. QueryAsync decodes a single uint256, and
 * QueryDeserializingToObjectAsync fills an output DTO when the function returns a tuple or several
 * values. State-changing functions go through SendRequestAndWaitForReceiptAsync, which sends a
 * transaction and completes only when its receipt is available. Most queries have two overloads:
 * one takes a prepared message, the other builds the message from plain arguments.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeGoldStaking.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeGoldStaking;

public partial class CrimeGoldStakingService : ContractWeb3ServiceBase
{
    /// <summary>
    /// Hands web3 and the address to the base class. Every query and transaction below targets that
    /// single contract address.
    /// </summary>
    public CrimeGoldStakingService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// The caller sets the message's inputs, such as ReturnValue1, before passing it in. The
    /// blockParameter lets the same read be made against an earlier block instead of the handler's
    /// default.
    /// </summary>
    public Task<BigInteger> StakedQueryAsync(StakedFunction stakedFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<StakedFunction, BigInteger>(stakedFunction, blockParameter);
    }

    /// <summary>
    /// Wraps the address in a new StakedFunction and issues the same query as the message overload.
    /// The result is the uint256 the contract returns for that address.
    /// </summary>
    public Task<BigInteger> StakedQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var stakedFunction = new StakedFunction();
        stakedFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<StakedFunction, BigInteger>(stakedFunction, blockParameter);
    }

    public Task<BigInteger> LastStakeTimestampQueryAsync(LastStakeTimestampFunction lastStakeTimestampFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<LastStakeTimestampFunction, BigInteger>(lastStakeTimestampFunction, blockParameter);
    }

    /// <summary>
    /// Same pattern as StakedQueryAsync: the address becomes the unnamed input of
    /// lastStakeTimestamp(address).
    /// </summary>
    public Task<BigInteger> LastStakeTimestampQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var lastStakeTimestampFunction = new LastStakeTimestampFunction();
        lastStakeTimestampFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<LastStakeTimestampFunction, BigInteger>(lastStakeTimestampFunction, blockParameter);
    }

    public Task<BigInteger> UnstakeWithoutFeeCooldownQueryAsync(UnstakeWithoutFeeCooldownFunction unstakeWithoutFeeCooldownFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<UnstakeWithoutFeeCooldownFunction, BigInteger>(unstakeWithoutFeeCooldownFunction, blockParameter);
    }

    /// <summary>
    /// No message is built because the function takes no inputs; null is passed in its place, and
    /// blockParameter still chooses the block.
    /// </summary>
    public Task<BigInteger> UnstakeWithoutFeeCooldownQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<UnstakeWithoutFeeCooldownFunction, BigInteger>(null, blockParameter);
    }

    public Task<BigInteger> FeePercentageForUnstakeWithFeeQueryAsync(FeePercentageForUnstakeWithFeeFunction feePercentageForUnstakeWithFeeFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<FeePercentageForUnstakeWithFeeFunction, BigInteger>(feePercentageForUnstakeWithFeeFunction, blockParameter);
    }

    public Task<BigInteger> FeePercentageForUnstakeWithFeeQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<FeePercentageForUnstakeWithFeeFunction, BigInteger>(null, blockParameter);
    }

    /// <summary>
    /// Uses the deserializing query because the output is a tuple array that must be mapped onto
    /// GetTiersOutputDTO.Tiers.
    /// </summary>
    public Task<GetTiersOutputDTO> GetTiersQueryAsync(GetTiersFunction getTiersFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetTiersFunction, GetTiersOutputDTO>(getTiersFunction, blockParameter);
    }

    public Task<GetTiersOutputDTO> GetTiersQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetTiersFunction, GetTiersOutputDTO>(null, blockParameter);
    }

    public Task<DefaultTierOutputDTO> DefaultTierQueryAsync(DefaultTierFunction defaultTierFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<DefaultTierFunction, DefaultTierOutputDTO>(defaultTierFunction, blockParameter);
    }

    /// <summary>
    /// The four uint256 outputs are decoded into the DTO by their Parameter order, with no message
    /// needed since defaultTier has no inputs.
    /// </summary>
    public Task<DefaultTierOutputDTO> DefaultTierQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<DefaultTierFunction, DefaultTierOutputDTO>(null, blockParameter);
    }

    public Task<GetStakerTierOutputDTO> GetStakerTierQueryAsync(GetStakerTierFunction getStakerTierFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetStakerTierFunction, GetStakerTierOutputDTO>(getStakerTierFunction, blockParameter);
    }

    /// <summary>
    /// Wraps staker in a GetStakerTierFunction. The returned DTO's Tier property holds the single
    /// decoded tuple.
    /// </summary>
    public Task<GetStakerTierOutputDTO> GetStakerTierQueryAsync(string staker, BlockParameter blockParameter = null)
    {
        var getStakerTierFunction = new GetStakerTierFunction();
        getStakerTierFunction.Staker = staker;

        return ContractHandler.QueryDeserializingToObjectAsync<GetStakerTierFunction, GetStakerTierOutputDTO>(getStakerTierFunction, blockParameter);
    }

    /// <summary>
    /// Only the message overload exists, so the caller sets Amount and any sender or gas settings
    /// carried by FunctionMessage. Cancelling the token ends the wait, but a transaction already
    /// broadcast stays on the network and may still be mined.
    /// </summary>
    public Task<TransactionReceipt> StakeRequestAndWaitForReceiptAsync(StakeFunction stakeFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(stakeFunction, cancellationToken);
    }

    /// <summary>
    /// Same flow as stake: the message's Amount is encoded as one uint256 after the
    /// unstakeWithoutFee selector.
    /// </summary>
    public Task<TransactionReceipt> UnstakeWithoutFeeRequestAndWaitForReceiptAsync(UnstakeWithoutFeeFunction unstakeWithoutFeeFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(unstakeWithoutFeeFunction, cancellationToken);
    }

    /// <summary>
    /// Sends unstakeWithFee with the caller-set Amount. The receipt's logs are where an
    /// UnstakeWithFee event, if emitted, would be decoded with UnstakeWithFeeEventDTO.
    /// </summary>
    public Task<TransactionReceipt> UnstakeWithFeeRequestAndWaitForReceiptAsync(UnstakeWithFeeFunction unstakeWithFeeFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(unstakeWithFeeFunction, cancellationToken);
    }

    /// <summary>
    /// The whole tier list goes out in one transaction, so the call data grows with the tier count.
    /// For example, three tiers add 3 × 128 = 384 bytes of tuple words, plus the array's offset and
    /// length words.
    /// </summary>
    public Task<TransactionReceipt> SetTiersRequestAndWaitForReceiptAsync(SetTiersFunction setTiersFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setTiersFunction, cancellationToken);
    }

    public Task<TransactionReceipt> SetUnstakeWithoutFeeCooldownRequestAndWaitForReceiptAsync(SetUnstakeWithoutFeeCooldownFunction setUnstakeWithoutFeeCooldownFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setUnstakeWithoutFeeCooldownFunction, cancellationToken);
    }

    public Task<TransactionReceipt> SetFeePercentageForUnstakeWithFeeRequestAndWaitForReceiptAsync(SetFeePercentageForUnstakeWithFeeFunction setFeePercentageForUnstakeWithFeeFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setFeePercentageForUnstakeWithFeeFunction, cancellationToken);
    }

    /// <summary>
    /// Lists all thirteen function message types, seven queries and six transactions. A function
    /// definition added to the contract definitions but not listed here is left out of this list.
    /// </summary>
    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(StakedFunction),
            typeof(LastStakeTimestampFunction),
            typeof(UnstakeWithoutFeeCooldownFunction),
            typeof(FeePercentageForUnstakeWithFeeFunction),
            typeof(GetTiersFunction),
            typeof(DefaultTierFunction),
            typeof(GetStakerTierFunction),
            typeof(StakeFunction),
            typeof(UnstakeWithoutFeeFunction),
            typeof(UnstakeWithFeeFunction),
            typeof(SetTiersFunction),
            typeof(SetUnstakeWithoutFeeCooldownFunction),
            typeof(SetFeePercentageForUnstakeWithFeeFunction)
        };
    }

    /// <summary>
    /// The three event DTOs, matching the Stake, UnstakeWithoutFee and UnstakeWithFee logs.
    /// </summary>
    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(StakeEventDTO),
            typeof(UnstakeWithoutFeeEventDTO),
            typeof(UnstakeWithFeeEventDTO)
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
