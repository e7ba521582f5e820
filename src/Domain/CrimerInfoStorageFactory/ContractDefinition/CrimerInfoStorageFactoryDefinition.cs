// The compiled CrimerInfoStorageFactory contract is not in this repository: CrimerInfoStorageFactoryDeploymentBase.BYTECODE is an empty placeholder.
using Nethereum.Contracts;

namespace Domain.CrimerInfoStorageFactory.ContractDefinition;

public partial class CrimerInfoStorageFactoryDeployment : CrimerInfoStorageFactoryDeploymentBase
{
    public CrimerInfoStorageFactoryDeployment() : base(BYTECODE) { }
    public CrimerInfoStorageFactoryDeployment(string byteCode) : base(byteCode) { }
}

/// <summary>
/// Passes the bytecode string to Nethereum's ContractDeploymentMessage, which carries it as the
/// code to deploy.
/// </summary>
public class CrimerInfoStorageFactoryDeploymentBase : ContractDeploymentMessage
{
    /// <summary>
    /// Public and not readonly, so any code can reassign it; the parameterless constructors read it
    /// when they run, so reassigning it changes every later instance.
    /// </summary>
    public static string BYTECODE = "0x";
    public CrimerInfoStorageFactoryDeploymentBase() : base(BYTECODE) { }
    public CrimerInfoStorageFactoryDeploymentBase(string byteCode) : base(byteCode) { }
}
