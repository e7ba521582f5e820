// The compiled CrimeBankInteraction contract is not in this repository: CrimeBankInteractionDeploymentBase.BYTECODE is an empty placeholder.
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeBankInteraction.ContractDefinition;

public partial class CrimeBankInteractionDeployment : CrimeBankInteractionDeploymentBase { }

/// <summary>
/// The constructor takes the bytecode from the static BYTECODE field at construction time. Store
/// and CrimeCashGameAddress follow as constructor arguments in that order.
/// </summary>
public class CrimeBankInteractionDeploymentBase : ContractDeploymentMessage
{
    public static string BYTECODE = "0x";
    public CrimeBankInteractionDeploymentBase() : base(BYTECODE) { }
    [Parameter("address", "store", 1)]
    public virtual string Store { get; set; }
    [Parameter("address", "crimeCashGameAddress", 2)]
    public virtual string CrimeCashGameAddress { get; set; }
}

public partial class TransactionsPerDayFunction : TransactionsPerDayFunctionBase { }

/// <summary>
/// Takes no inputs and returns a single uint256.
/// </summary>
[Function("transactionsPerDay", "uint256")]
public class TransactionsPerDayFunctionBase : FunctionMessage
{
}

public partial class MoveToBankFunction : MoveToBankFunctionBase { }

/// <summary>
/// moveToBank and moveToCash each send one uint256 amount held as a BigInteger, so values above 64
/// bits pass without overflow.
/// </summary>
[Function("moveToBank")]
public class MoveToBankFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class MoveToCashFunction : MoveToCashFunctionBase { }

[Function("moveToCash")]
public class MoveToCashFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class DepositTokenInGameFunction : DepositTokenInGameFunctionBase { }

/// <summary>
/// depositTokenInGame and withdrawTokenFromGame have the same single uint256 input as the move
/// functions.
/// </summary>
[Function("depositTokenInGame")]
public class DepositTokenInGameFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class WithdrawTokenFromGameFunction : WithdrawTokenFromGameFunctionBase { }

[Function("withdrawTokenFromGame")]
public class WithdrawTokenFromGameFunctionBase : FunctionMessage
{
    [Parameter("uint256", "amount", 1)]
    public virtual BigInteger Amount { get; set; }
}

public partial class WithdrawAllTokensFromPreviousSeasonGameFunction : WithdrawAllTokensFromPreviousSeasonGameFunctionBase { }

/// <summary>
/// The one input is an address string, encoded as the oldCrimeCashAddress argument.
/// </summary>
[Function("withdrawAllTokensFromPreviousSeasonGame")]
public class WithdrawAllTokensFromPreviousSeasonGameFunctionBase : FunctionMessage
{
    [Parameter("address", "oldCrimeCashAddress", 1)]
    public virtual string OldCrimeCashAddress { get; set; }
}
