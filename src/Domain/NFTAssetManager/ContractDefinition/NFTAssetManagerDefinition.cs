// The compiled NFTAssetManager contract is not in this repository: NFTAssetManagerDeploymentBase.BYTECODE is an empty placeholder.
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.NFTAssetManager.ContractDefinition;

public partial class NFTAssetManagerDeployment : NFTAssetManagerDeploymentBase
{
    /// <summary>
    /// Parameterless construction uses the shared static BYTECODE, and the string overload lets a
    /// caller supply bytecode explicitly.
    /// </summary>
    public NFTAssetManagerDeployment() : base(BYTECODE) { }
    public NFTAssetManagerDeployment(string byteCode) : base(byteCode) { }
}

public class NFTAssetManagerDeploymentBase : ContractDeploymentMessage
{
    /// <summary>
    /// This field is static and mutable, so assigning it changes the bytecode for every later
    /// parameterless construction.
    /// </summary>
    public static string BYTECODE = "0x";
    public NFTAssetManagerDeploymentBase() : base(BYTECODE) { }
    public NFTAssetManagerDeploymentBase(string byteCode) : base(byteCode) { }
    /// <summary>
    /// Constructor arguments, ABI-encoded after the bytecode in this order: marketplace, store,
    /// then game address.
    /// </summary>
    [Parameter("address", "crimeMarketplace", 1)]
    public virtual string CrimeMarketplace { get; set; }
    [Parameter("address", "store", 2)]
    public virtual string Store { get; set; }
    [Parameter("address", "crimeCashGame", 3)]
    public virtual string CrimeCashGame { get; set; }
}

public partial class GetCurrentlyActiveNFTWeaponsFunction : GetCurrentlyActiveNFTWeaponsFunctionBase { }

/// <summary>
/// Read call that returns the ids of a crimer's active weapon NFTs as a uint256 array.
/// </summary>
[Function("getCurrentlyActiveNFTWeapons", "uint256[]")]
public class GetCurrentlyActiveNFTWeaponsFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
}

public partial class GetCurrentlyActiveNFTPerksFunction : GetCurrentlyActiveNFTPerksFunctionBase { }

/// <summary>
/// Same shape as the weapons call, for perk NFTs.
/// </summary>
[Function("getCurrentlyActiveNFTPerks", "uint256[]")]
public class GetCurrentlyActiveNFTPerksFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
}

public partial class MaximumActiveNFTWeaponsFunction : MaximumActiveNFTWeaponsFunctionBase { }

/// <summary>
/// Argument-free read that returns one uint256. maximumActiveNFTPerks below has the same shape.
/// </summary>
[Function("maximumActiveNFTWeapons", "uint256")]
public class MaximumActiveNFTWeaponsFunctionBase : FunctionMessage
{
}

public partial class MaximumActiveNFTPerksFunction : MaximumActiveNFTPerksFunctionBase { }

[Function("maximumActiveNFTPerks", "uint256")]
public class MaximumActiveNFTPerksFunctionBase : FunctionMessage
{
}

public partial class SetNftsFunction : SetNftsFunctionBase { }

/// <summary>
/// No return type is declared, and the service sends this as a transaction.
/// </summary>
[Function("setNfts")]
public class SetNftsFunctionBase : FunctionMessage
{
    /// <summary>
    /// Perk ids are encoded first and weapon ids second, following the Parameter indexes.
    /// </summary>
    [Parameter("uint256[]", "nftPerkIds", 1)]
    public virtual List<BigInteger> NftPerkIds { get; set; }
    [Parameter("uint256[]", "nftWeaponIds", 2)]
    public virtual List<BigInteger> NftWeaponIds { get; set; }
}
