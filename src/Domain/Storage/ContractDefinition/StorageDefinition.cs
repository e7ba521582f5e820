/*
 * Message types for a storage contract. governance and controller are read calls that take one
 * address and return a bool, while setGovernance and setController send an address with a bool
 * flag.
 */
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.Storage.ContractDefinition;

public partial class GovernanceFunction : GovernanceFunctionBase { }

[Function("governance", "bool")]
public class GovernanceFunctionBase : FunctionMessage
{
    /// <summary>
    /// The input is unnamed, so the property is called ReturnValue1; it holds the address passed to
    /// the call.
    /// </summary>
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class ControllerFunction : ControllerFunctionBase { }

[Function("controller", "bool")]
public class ControllerFunctionBase : FunctionMessage
{
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class SetGovernanceFunction : SetGovernanceFunctionBase { }

/// <summary>
/// No output is declared, and the service sends this as a transaction.
/// </summary>
[Function("setGovernance")]
public class SetGovernanceFunctionBase : FunctionMessage
{
    [Parameter("address", "governance", 1)]
    public virtual string Governance { get; set; }
    [Parameter("bool", "isGovernance", 2)]
    public virtual bool IsGovernance { get; set; }
}

public partial class SetControllerFunction : SetControllerFunctionBase { }

[Function("setController")]
public class SetControllerFunctionBase : FunctionMessage
{
    [Parameter("address", "controller", 1)]
    public virtual string Controller { get; set; }
    [Parameter("bool", "isController", 2)]
    public virtual bool IsController { get; set; }
}
