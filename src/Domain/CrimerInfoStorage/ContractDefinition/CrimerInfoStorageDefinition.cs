/*
 * Defines the storage contract's callable functions and the record type one of them returns.
 * Crimer mirrors a struct that getCrimer returns as a single tuple, which is wrapped in
 * GetCrimerOutputDTO. Each of the other four functions takes a crimer address and returns a
 * uint256, or, for steal counts, a uint256 array.
 */
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimerInfoStorage.ContractDefinition;

public partial class Crimer : CrimerBase { }

/// <summary>
/// Fields are decoded from the tuple by position, so the fourteen positions must match the struct's
/// field order; a field inserted on the contract side shifts every later one.
/// </summary>
public class CrimerBase
{
    [Parameter("bool", "exist", 1)]
    public virtual bool Exist { get; set; }
    [Parameter("address", "userAddress", 2)]
    public virtual string UserAddress { get; set; }
    [Parameter("uint256", "bank", 3)]
    public virtual BigInteger Bank { get; set; }
    [Parameter("uint256", "cash", 4)]
    public virtual BigInteger Cash { get; set; }
    [Parameter("uint256", "attack", 5)]
    public virtual BigInteger Attack { get; set; }
    [Parameter("uint256", "defense", 6)]
    public virtual BigInteger Defense { get; set; }
    [Parameter("uint256", "boost", 7)]
    public virtual BigInteger Boost { get; set; }
    [Parameter("uint256", "referrals", 8)]
    public virtual BigInteger Referrals { get; set; }
    [Parameter("uint256", "protectedUntil", 9)]
    public virtual BigInteger ProtectedUntil { get; set; }
    /// <summary>
    /// A dynamic uint256 array decoded into a list, whose length is whatever the contract returns,
    /// possibly zero.
    /// </summary>
    [Parameter("uint256[]", "boosts", 10)]
    public virtual List<BigInteger> Boosts { get; set; }
    [Parameter("uint256", "nftPerkAttackBoost", 11)]
    public virtual BigInteger NftPerkAttackBoost { get; set; }
    [Parameter("uint256", "nftPerkDefenseBoost", 12)]
    public virtual BigInteger NftPerkDefenseBoost { get; set; }
    [Parameter("uint256", "nftPerkPowerBoost", 13)]
    public virtual BigInteger NftPerkPowerBoost { get; set; }
    [Parameter("uint256", "nftPerkStakeBoost", 14)]
    public virtual BigInteger NftPerkStakeBoost { get; set; }
}

public partial class GetCrimerFunction : GetCrimerFunctionBase { }

[Function("getCrimer", typeof(GetCrimerOutputDTO))]
public class GetCrimerFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
}

public partial class GetCrimerOutputDTO : GetCrimerOutputDTOBase { }

[FunctionOutput]
public class GetCrimerOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// The whole struct comes back as one tuple output, so callers read the Crimer property of this
    /// wrapper rather than receiving the fields directly.
    /// </summary>
    [Parameter("tuple", "crimer", 1)]
    public virtual Crimer Crimer { get; set; }
}

public partial class GetTransactionsFunction : GetTransactionsFunctionBase { }

[Function("getTransactions", "uint256")]
public class GetTransactionsFunctionBase : FunctionMessage
{
    /// <summary>
    /// roundDay comes first here but last in getStealCashCount, so each message must keep its own
    /// order.
    /// </summary>
    [Parameter("uint8", "roundDay", 1)]
    public virtual byte RoundDay { get; set; }
    [Parameter("address", "crimer", 2)]
    public virtual string Crimer { get; set; }
}

public partial class GetCrimerFarmBoostFunction : GetCrimerFarmBoostFunctionBase { }

[Function("getCrimerFarmBoost", "uint256")]
public class GetCrimerFarmBoostFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
}

public partial class GetCrimerAssetsDiscountPercentageFunction : GetCrimerAssetsDiscountPercentageFunctionBase { }

[Function("getCrimerAssetsDiscountPercentage", "uint256")]
public class GetCrimerAssetsDiscountPercentageFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
}

public partial class GetStealCashCountFunction : GetStealCashCountFunctionBase { }

/// <summary>
/// Takes one address, a dynamic address list and a day; the list is ABI-encoded as a
/// length-prefixed array, and the result is a dynamic uint256 array.
/// </summary>
[Function("getStealCashCount", "uint256[]")]
public class GetStealCashCountFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
    [Parameter("address[]", "crimers", 2)]
    public virtual List<string> Crimers { get; set; }
    [Parameter("uint8", "roundDay", 3)]
    public virtual byte RoundDay { get; set; }
}
