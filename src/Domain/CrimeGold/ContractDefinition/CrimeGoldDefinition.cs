/*
 * Declares the Nethereum message classes for a token contract's ABI. These are the standard ERC-20
 * reads balanceOf, totalSupply and allowance, the write approve, and three contract-specific
 * calls. Each Function attribute's name plus its Parameter types in order form the signature
 * hashed into the 4-byte selector. The attribute's second argument names the type decoded from a
 * call's return. CrimeGoldService builds or receives these messages and passes them to its
 * ContractHandler.
 */
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeGold.ContractDefinition;

public partial class BalanceOfFunction : BalanceOfFunctionBase { }

[Function("balanceOf", "uint256")]
public class BalanceOfFunctionBase : FunctionMessage
{
    [Parameter("address", "account", 1)]
    public virtual string Account { get; set; }
}

public partial class TotalSupplyFunction : TotalSupplyFunctionBase { }

[Function("totalSupply", "uint256")]
public class TotalSupplyFunctionBase : FunctionMessage
{
}

public partial class AllowanceFunction : AllowanceFunctionBase { }

[Function("allowance", "uint256")]
public class AllowanceFunctionBase : FunctionMessage
{
    [Parameter("address", "owner", 1)]
    public virtual string Owner { get; set; }
    [Parameter("address", "spender", 2)]
    public virtual string Spender { get; set; }
}

public partial class ApproveFunction : ApproveFunctionBase { }

/// <summary>
/// approve declares a bool return, but the service only sends it as a transaction, so that bool is
/// never decoded.
/// </summary>
[Function("approve", "bool")]
public class ApproveFunctionBase : FunctionMessage
{
    [Parameter("address", "spender", 1)]
    public virtual string Spender { get; set; }
    [Parameter("uint256", "amount", 2)]
    public virtual BigInteger Amount { get; set; }
}

public partial class BurnRatePercentFunction : BurnRatePercentFunctionBase { }

[Function("burnRatePercent", "uint256")]
public class BurnRatePercentFunctionBase : FunctionMessage
{
}

public partial class SetAddressPairBurnFunction : SetAddressPairBurnFunctionBase { }

/// <summary>
/// The signature is "setAddressPairBurn(address,bool)", so the address must stay at position 1 and
/// the flag at position 2.
/// </summary>
[Function("setAddressPairBurn")]
public class SetAddressPairBurnFunctionBase : FunctionMessage
{
    [Parameter("address", "_address", 1)]
    public virtual string Address { get; set; }
    [Parameter("bool", "isInclude", 2)]
    public virtual bool IsInclude { get; set; }
}

public partial class MintForRewardFunction : MintForRewardFunctionBase { }

/// <summary>
/// The six parameters alternate address and uint256 amount. The order numbers pair each address
/// with the amount after it, so a mistaken order number would pair an amount with the wrong address
/// argument.
/// </summary>
[Function("mintForReward")]
public class MintForRewardFunctionBase : FunctionMessage
{
    [Parameter("address", "crimeCashGameAddress", 1)]
    public virtual string CrimeCashGameAddress { get; set; }
    [Parameter("uint256", "amountOfTokensForCrimeCashGame", 2)]
    public virtual BigInteger AmountOfTokensForCrimeCashGame { get; set; }
    [Parameter("address", "devAddress", 3)]
    public virtual string DevAddress { get; set; }
    [Parameter("uint256", "amountOfTokensForDev", 4)]
    public virtual BigInteger AmountOfTokensForDev { get; set; }
    [Parameter("address", "advertisementAddress", 5)]
    public virtual string AdvertisementAddress { get; set; }
    [Parameter("uint256", "amountOfTokensForAdvertisement", 6)]
    public virtual BigInteger AmountOfTokensForAdvertisement { get; set; }
}
