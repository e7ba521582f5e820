/*
 * Typed client for the staking-pool contract. Pool descriptions come back as tuples through
 * QueryDeserializingToObjectAsync, and single balances and claim amounts come through QueryAsync.
 * Claim, stake, unstake, rate-setting and pool-adding calls are sent as transactions and awaited
 * until mined. Each query has a message overload and an overload that builds the message from
 * plain arguments. Pool indexes are BigInteger and round numbers are ushort throughout, matching
 * the uint256 and uint16 ABI types. Claim, UnstakeLp and StakeCash are the registered event types.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CrimeCashGamePools.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CrimeCashGamePools;

public partial class CrimeCashGamePoolsService : ContractWeb3ServiceBase
{
    public CrimeCashGamePoolsService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    /// <summary>
    /// Struct results need QueryDeserializingToObjectAsync, because the output DTO's Parameter
    /// attributes tell the decoder how to unpack the tuple array.
    /// </summary>
    public Task<GetAllPoolInfosOutputDTO> GetAllPoolInfosQueryAsync(GetAllPoolInfosFunction getAllPoolInfosFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetAllPoolInfosFunction, GetAllPoolInfosOutputDTO>(getAllPoolInfosFunction, blockParameter);
    }

    /// <summary>
    /// For example, GetAllPoolInfosQueryAsync(3) sends roundNumber 3 and returns the decoded list
    /// in ReturnValue1.
    /// </summary>
    public Task<GetAllPoolInfosOutputDTO> GetAllPoolInfosQueryAsync(ushort roundNumber, BlockParameter blockParameter = null)
    {
        var getAllPoolInfosFunction = new GetAllPoolInfosFunction();
        getAllPoolInfosFunction.RoundNumber = roundNumber;

        return ContractHandler.QueryDeserializingToObjectAsync<GetAllPoolInfosFunction, GetAllPoolInfosOutputDTO>(getAllPoolInfosFunction, blockParameter);
    }

    public Task<GetPoolInfoOutputDTO> GetPoolInfoQueryAsync(GetPoolInfoFunction getPoolInfoFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetPoolInfoFunction, GetPoolInfoOutputDTO>(getPoolInfoFunction, blockParameter);
    }

    /// <summary>
    /// Reads one pool; the PoolInfoData sits in the result's ReturnValue1, so callers unwrap it one
    /// level.
    /// </summary>
    public Task<GetPoolInfoOutputDTO> GetPoolInfoQueryAsync(ushort roundNumber, BigInteger poolIndex, BlockParameter blockParameter = null)
    {
        var getPoolInfoFunction = new GetPoolInfoFunction();
        getPoolInfoFunction.RoundNumber = roundNumber;
        getPoolInfoFunction.PoolIndex = poolIndex;

        return ContractHandler.QueryDeserializingToObjectAsync<GetPoolInfoFunction, GetPoolInfoOutputDTO>(getPoolInfoFunction, blockParameter);
    }

    public Task<BigInteger> GetStakerBalanceQueryAsync(GetStakerBalanceFunction getStakerBalanceFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetStakerBalanceFunction, BigInteger>(getStakerBalanceFunction, blockParameter);
    }

    public Task<BigInteger> GetStakerBalanceQueryAsync(ushort roundNumber, BigInteger poolIndex, string staker, BlockParameter blockParameter = null)
    {
        var getStakerBalanceFunction = new GetStakerBalanceFunction();
        getStakerBalanceFunction.RoundNumber = roundNumber;
        getStakerBalanceFunction.PoolIndex = poolIndex;
        getStakerBalanceFunction.Staker = staker;

        return ContractHandler.QueryAsync<GetStakerBalanceFunction, BigInteger>(getStakerBalanceFunction, blockParameter);
    }

    public Task<BigInteger> GetClaimAmountQueryAsync(GetClaimAmountFunction getClaimAmountFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetClaimAmountFunction, BigInteger>(getClaimAmountFunction, blockParameter);
    }

    /// <summary>
    /// Takes no round number, unlike GetStakerBalanceQueryAsync; which round the amount refers to
    /// is left to the contract.
    /// </summary>
    public Task<BigInteger> GetClaimAmountQueryAsync(BigInteger poolIndex, string staker, BlockParameter blockParameter = null)
    {
        var getClaimAmountFunction = new GetClaimAmountFunction();
        getClaimAmountFunction.PoolIndex = poolIndex;
        getClaimAmountFunction.Staker = staker;

        return ContractHandler.QueryAsync<GetClaimAmountFunction, BigInteger>(getClaimAmountFunction, blockParameter);
    }

    /// <summary>
    /// The receipt holds logs but no return value. Check GetClaimAmountQueryAsync for the same pool
    /// and staker first, and decode any Claim event from the receipt's logs with ClaimEventDTO.
    /// </summary>
    public Task<TransactionReceipt> ClaimRequestAndWaitForReceiptAsync(ClaimFunction claimFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(claimFunction, cancellationToken);
    }

    public Task<TransactionReceipt> UnstakeLpRequestAndWaitForReceiptAsync(UnstakeLpFunction unstakeLpFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(unstakeLpFunction, cancellationToken);
    }

    /// <summary>
    /// Sends only poolIndex and amount; any StakeCash event in the receipt's logs reports the
    /// staker, pool and amount.
    /// </summary>
    public Task<TransactionReceipt> StakeCashRequestAndWaitForReceiptAsync(StakeCashFunction stakeCashFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(stakeCashFunction, cancellationToken);
    }

    public Task<TransactionReceipt> StakeLpRequestAndWaitForReceiptAsync(StakeLpFunction stakeLpFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(stakeLpFunction, cancellationToken);
    }

    public Task<TransactionReceipt> SetApyRateRequestAndWaitForReceiptAsync(SetApyRateFunction setApyRateFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setApyRateFunction, cancellationToken);
    }

    /// <summary>
    /// The new pool's index is not returned, so read GetAllPoolInfosQueryAsync afterwards to find
    /// it.
    /// </summary>
    public Task<TransactionReceipt> AddPoolRequestAndWaitForReceiptAsync(AddPoolFunction addPoolFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(addPoolFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(GetAllPoolInfosFunction),
            typeof(GetPoolInfoFunction),
            typeof(GetStakerBalanceFunction),
            typeof(GetClaimAmountFunction),
            typeof(ClaimFunction),
            typeof(UnstakeLpFunction),
            typeof(StakeCashFunction),
            typeof(StakeLpFunction),
            typeof(SetApyRateFunction),
            typeof(AddPoolFunction)
        };
    }

    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(ClaimEventDTO),
            typeof(UnstakeLpEventDTO),
            typeof(StakeCashEventDTO)
        };
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
