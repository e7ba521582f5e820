/*
 * Declares the Nethereum ABI messages for the CCashFortuneWheel contract. Each FunctionMessage
 * subclass names a contract function and its numbered inputs, each output DTO maps a return value,
 * and RollRandomEventDTO maps the RollRandom event. Multiplier is the shared struct used as the
 * setMultipliers input and in both multiplier query results. The partial subclasses add no members
 * here; the Base classes hold the attributes.
 */
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CCashFortuneWheel.ContractDefinition;

public partial class RollsAtDayFunction : RollsAtDayFunctionBase { }

/// <summary>
/// Inputs are a uint16 then a uint8, kept as ushort and byte; the call returns a uint256.
/// </summary>
[Function("rollsAtDay", "uint256")]
public class RollsAtDayFunctionBase : FunctionMessage
{
    [Parameter("uint16", "roundNumber", 1)]
    public virtual ushort RoundNumber { get; set; }
    [Parameter("uint8", "roundDay", 2)]
    public virtual byte RoundDay { get; set; }
}

public partial class MaxRollsPerDayFunction : MaxRollsPerDayFunctionBase { }

[Function("maxRollsPerDay", "uint64")]
public class MaxRollsPerDayFunctionBase : FunctionMessage
{
}

public partial class SpinTimeByAddressFunction : SpinTimeByAddressFunctionBase { }

[Function("spinTimeByAddress", "uint256")]
public class SpinTimeByAddressFunctionBase : FunctionMessage
{
    /// <summary>
    /// The single unnamed address input, passed as a hex string.
    /// </summary>
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class GetWaitTimeFunction : GetWaitTimeFunctionBase { }

[Function("getWaitTime", "uint256")]
public class GetWaitTimeFunctionBase : FunctionMessage
{
}

public partial class GetMultipliersFunction : GetMultipliersFunctionBase { }

/// <summary>
/// Declared with an output DTO type instead of an ABI type string, so results are decoded through
/// GetMultipliersOutputDTO.
/// </summary>
[Function("getMultipliers", typeof(GetMultipliersOutputDTO))]
public class GetMultipliersFunctionBase : FunctionMessage
{
}

public partial class GetMultiplierNftByIdFunction : GetMultiplierNftByIdFunctionBase { }

[Function("getMultiplierNftById", typeof(GetMultiplierNftByIdOutputDTO))]
public class GetMultiplierNftByIdFunctionBase : FunctionMessage
{
    [Parameter("uint256", "id", 1)]
    public virtual BigInteger Id { get; set; }
}

public partial class MaxPercentFormulaFunction : MaxPercentFormulaFunctionBase { }

[Function("maxPercentFormula", "uint256")]
public class MaxPercentFormulaFunctionBase : FunctionMessage
{
}

public partial class PercentValueFormulaFunction : PercentValueFormulaFunctionBase { }

[Function("percentValueFormula", "uint64")]
public class PercentValueFormulaFunctionBase : FunctionMessage
{
}

public partial class RollRandomFunction : RollRandomFunctionBase { }

[Function("rollRandom")]
public class RollRandomFunctionBase : FunctionMessage
{
}

public partial class SetMultipliersFunction : SetMultipliersFunctionBase { }

[Function("setMultipliers")]
public class SetMultipliersFunctionBase : FunctionMessage
{
    /// <summary>
    /// A dynamic array of Multiplier tuples; the list order is the order sent to the contract.
    /// </summary>
    [Parameter("tuple[]", "multipliers", 1)]
    public virtual List<Multiplier> Multipliers { get; set; }
}

public partial class SetMaxRollsPerDayFunction : SetMaxRollsPerDayFunctionBase { }

[Function("setMaxRollsPerDay")]
public class SetMaxRollsPerDayFunctionBase : FunctionMessage
{
    [Parameter("uint64", "maxRollsPerDay", 1)]
    public virtual ulong MaxRollsPerDay { get; set; }
}

public partial class SetPercentFormulaFunction : SetPercentFormulaFunctionBase { }

[Function("setPercentFormula")]
public class SetPercentFormulaFunctionBase : FunctionMessage
{
    /// <summary>
    /// Parameter order matters: maxPercentFormula is encoded first as uint256, and
    /// percentValueFormula second as uint64.
    /// </summary>
    [Parameter("uint256", "maxPercentFormula", 1)]
    public virtual BigInteger MaxPercentFormula { get; set; }
    [Parameter("uint64", "percentValueFormula", 2)]
    public virtual ulong PercentValueFormula { get; set; }
}

public partial class GetMultipliersOutputDTO : GetMultipliersOutputDTOBase { }

[FunctionOutput]
public class GetMultipliersOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// Decoded as a list of Multiplier tuples, the only return value.
    /// </summary>
    [Parameter("tuple[]", "", 1)]
    public virtual List<Multiplier> ReturnValue1 { get; set; }
}

public partial class GetMultiplierNftByIdOutputDTO : GetMultiplierNftByIdOutputDTOBase { }

[FunctionOutput]
public class GetMultiplierNftByIdOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// A single tuple decoded into one Multiplier.
    /// </summary>
    [Parameter("tuple", "", 1)]
    public virtual Multiplier ReturnValue1 { get; set; }
}

public partial class RollRandomEventDTO : RollRandomEventDTOBase { }

[Event("RollRandom")]
public class RollRandomEventDTOBase : IEventDTO
{
    /// <summary>
    /// Both fields are non-indexed, so they come from the log data in this order.
    /// </summary>
    [Parameter("uint256", "id", 1, false)]
    public virtual BigInteger Id { get; set; }
    [Parameter("uint256", "amount", 2, false)]
    public virtual BigInteger Amount { get; set; }
}

public partial class Multiplier : MultiplierBase { }

/// <summary>
/// Tuples are encoded by position, so the order numbers 1 to 6 must stay in step with the
/// contract's struct field order. From and To are uint256 values held as BigInteger.
/// </summary>
public class MultiplierBase
{
    [Parameter("uint256", "id", 1)]
    public virtual BigInteger Id { get; set; }
    [Parameter("string", "name", 2)]
    public virtual string Name { get; set; }
    [Parameter("string", "image", 3)]
    public virtual string Image { get; set; }
    [Parameter("uint256", "multiplierValue", 4)]
    public virtual BigInteger MultiplierValue { get; set; }
    [Parameter("uint256", "from", 5)]
    public virtual BigInteger From { get; set; }
    [Parameter("uint256", "to", 6)]
    public virtual BigInteger To { get; set; }
}
