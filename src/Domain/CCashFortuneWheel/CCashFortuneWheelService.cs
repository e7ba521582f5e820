/*
 * Wraps the CCashFortuneWheel contract for Nethereum through the base class's ContractHandler.
 * Most read methods come in pairs: one takes a prepared function message, and the other builds it
 * from plain arguments or, where the call has no inputs, passes no message at all. MaxRollsPerDay
 * and PercentValueFormula come back as ulong because the contract returns uint64, while the
 * uint256 results use BigInteger. Write methods send a transaction and complete once its receipt
 * arrives. The three type lists report twelve function messages, one event and no errors.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Domain.CCashFortuneWheel.ContractDefinition;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Web3;

namespace Domain.CCashFortuneWheel;

public partial class CCashFortuneWheelService : ContractWeb3ServiceBase
{
    public CCashFortuneWheelService(IWeb3 web3, string contractAddress) : base(web3, contractAddress)
    {
    }

    public Task<BigInteger> RollsAtDayQueryAsync(RollsAtDayFunction rollsAtDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<RollsAtDayFunction, BigInteger>(rollsAtDayFunction, blockParameter);
    }

    /// <summary>
    /// Fills the message from a round number and a day. The ushort and byte types match the uint16
    /// and uint8 inputs, so a round above 65535 or a day above 255 cannot be passed. Example: round
    /// 3, day 2 queries rollsAtDay(3, 2).
    /// </summary>
    public Task<BigInteger> RollsAtDayQueryAsync(ushort roundNumber, byte roundDay, BlockParameter blockParameter = null)
    {
        var rollsAtDayFunction = new RollsAtDayFunction();
        rollsAtDayFunction.RoundNumber = roundNumber;
        rollsAtDayFunction.RoundDay = roundDay;

        return ContractHandler.QueryAsync<RollsAtDayFunction, BigInteger>(rollsAtDayFunction, blockParameter);
    }

    public Task<ulong> MaxRollsPerDayQueryAsync(MaxRollsPerDayFunction maxRollsPerDayFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxRollsPerDayFunction, ulong>(maxRollsPerDayFunction, blockParameter);
    }

    public Task<ulong> MaxRollsPerDayQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxRollsPerDayFunction, ulong>(null, blockParameter);
    }

    public Task<BigInteger> SpinTimeByAddressQueryAsync(SpinTimeByAddressFunction spinTimeByAddressFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<SpinTimeByAddressFunction, BigInteger>(spinTimeByAddressFunction, blockParameter);
    }

    /// <summary>
    /// The address to look up goes into the message's ReturnValue1 property, the single unnamed
    /// address input of spinTimeByAddress.
    /// </summary>
    public Task<BigInteger> SpinTimeByAddressQueryAsync(string returnValue1, BlockParameter blockParameter = null)
    {
        var spinTimeByAddressFunction = new SpinTimeByAddressFunction();
        spinTimeByAddressFunction.ReturnValue1 = returnValue1;

        return ContractHandler.QueryAsync<SpinTimeByAddressFunction, BigInteger>(spinTimeByAddressFunction, blockParameter);
    }

    /// <summary>
    /// getWaitTime has no inputs, so a plain new GetWaitTimeFunction is enough as the message.
    /// </summary>
    public Task<BigInteger> GetWaitTimeQueryAsync(GetWaitTimeFunction getWaitTimeFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<GetWaitTimeFunction, BigInteger>(getWaitTimeFunction, blockParameter);
    }

    /// <summary>
    /// Decodes the tuple[] result into GetMultipliersOutputDTO, whose ReturnValue1 list holds one
    /// Multiplier per array element.
    /// </summary>
    public Task<GetMultipliersOutputDTO> GetMultipliersQueryAsync(GetMultipliersFunction getMultipliersFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetMultipliersFunction, GetMultipliersOutputDTO>(getMultipliersFunction, blockParameter);
    }

    public Task<GetMultipliersOutputDTO> GetMultipliersQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetMultipliersFunction, GetMultipliersOutputDTO>(null, blockParameter);
    }

    public Task<GetMultiplierNftByIdOutputDTO> GetMultiplierNftByIdQueryAsync(GetMultiplierNftByIdFunction getMultiplierNftByIdFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryDeserializingToObjectAsync<GetMultiplierNftByIdFunction, GetMultiplierNftByIdOutputDTO>(getMultiplierNftByIdFunction, blockParameter);
    }

    /// <summary>
    /// Returns a single Multiplier tuple for the given id, wrapped in
    /// GetMultiplierNftByIdOutputDTO.
    /// </summary>
    public Task<GetMultiplierNftByIdOutputDTO> GetMultiplierNftByIdQueryAsync(BigInteger id, BlockParameter blockParameter = null)
    {
        var getMultiplierNftByIdFunction = new GetMultiplierNftByIdFunction();
        getMultiplierNftByIdFunction.Id = id;

        return ContractHandler.QueryDeserializingToObjectAsync<GetMultiplierNftByIdFunction, GetMultiplierNftByIdOutputDTO>(getMultiplierNftByIdFunction, blockParameter);
    }

    /// <summary>
    /// The two formula values differ in width: maxPercentFormula is uint256 and is read as
    /// BigInteger, while percentValueFormula below is uint64 and is read as ulong.
    /// </summary>
    public Task<BigInteger> MaxPercentFormulaQueryAsync(MaxPercentFormulaFunction maxPercentFormulaFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxPercentFormulaFunction, BigInteger>(maxPercentFormulaFunction, blockParameter);
    }

    public Task<BigInteger> MaxPercentFormulaQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<MaxPercentFormulaFunction, BigInteger>(null, blockParameter);
    }

    public Task<ulong> PercentValueFormulaQueryAsync(PercentValueFormulaFunction percentValueFormulaFunction, BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PercentValueFormulaFunction, ulong>(percentValueFormulaFunction, blockParameter);
    }

    public Task<ulong> PercentValueFormulaQueryAsync(BlockParameter blockParameter = null)
    {
        return ContractHandler.QueryAsync<PercentValueFormulaFunction, ulong>(null, blockParameter);
    }

    /// <summary>
    /// Sends rollRandom with no inputs. Any RollRandom event in the receipt's logs can be decoded
    /// with RollRandomEventDTO to get its id and amount.
    /// </summary>
    public Task<TransactionReceipt> RollRandomRequestAndWaitForReceiptAsync(RollRandomFunction rollRandomFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(rollRandomFunction, cancellationToken);
    }

    /// <summary>
    /// Sends the whole Multipliers list as one tuple[] argument, each element encoded in
    /// MultiplierBase's field order.
    /// </summary>
    public Task<TransactionReceipt> SetMultipliersRequestAndWaitForReceiptAsync(SetMultipliersFunction setMultipliersFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setMultipliersFunction, cancellationToken);
    }

    /// <summary>
    /// MaxRollsPerDay is a uint64, so the largest value it accepts is ulong.MaxValue.
    /// </summary>
    public Task<TransactionReceipt> SetMaxRollsPerDayRequestAndWaitForReceiptAsync(SetMaxRollsPerDayFunction setMaxRollsPerDayFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setMaxRollsPerDayFunction, cancellationToken);
    }

    /// <summary>
    /// Both formula values are set in one transaction: maxPercentFormula first, percentValueFormula
    /// second.
    /// </summary>
    public Task<TransactionReceipt> SetPercentFormulaRequestAndWaitForReceiptAsync(SetPercentFormulaFunction setPercentFormulaFunction, CancellationTokenSource cancellationToken = null)
    {
        return ContractHandler.SendRequestAndWaitForReceiptAsync(setPercentFormulaFunction, cancellationToken);
    }

    public override List<Type> GetAllFunctionTypes()
    {
        return new List<Type>
        {
            typeof(RollsAtDayFunction),
            typeof(MaxRollsPerDayFunction),
            typeof(SpinTimeByAddressFunction),
            typeof(GetWaitTimeFunction),
            typeof(GetMultipliersFunction),
            typeof(GetMultiplierNftByIdFunction),
            typeof(MaxPercentFormulaFunction),
            typeof(PercentValueFormulaFunction),
            typeof(RollRandomFunction),
            typeof(SetMultipliersFunction),
            typeof(SetMaxRollsPerDayFunction),
            typeof(SetPercentFormulaFunction)
        };
    }

    public override List<Type> GetAllEventTypes()
    {
        return new List<Type>
        {
            typeof(RollRandomEventDTO)
        };
    }

    public override List<Type> GetAllErrorTypes()
    {
        return new List<Type>();
    }
}
