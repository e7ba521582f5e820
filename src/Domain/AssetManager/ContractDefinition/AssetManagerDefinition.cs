// The compiled AssetManager contract is not in this repository: AssetManagerDeploymentBase.BYTECODE is an empty placeholder.
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.AssetManager.ContractDefinition;

public partial class AssetManagerDeployment : AssetManagerDeploymentBase
{
    /// <summary>
    /// Both constructors pass the bytecode to the base message. The parameterless one reads the
    /// static BYTECODE at construction time, so a value assigned to BYTECODE beforehand is what
    /// gets deployed.
    /// </summary>
    public AssetManagerDeployment() : base(BYTECODE) { }
    public AssetManagerDeployment(string byteCode) : base(byteCode) { }
}

public class AssetManagerDeploymentBase : ContractDeploymentMessage
{
    public static string BYTECODE = "0x";
    public AssetManagerDeploymentBase() : base(BYTECODE) { }
    public AssetManagerDeploymentBase(string byteCode) : base(byteCode) { }
    /// <summary>
    /// Constructor arguments are ABI-encoded in the numbered order: storage first, then
    /// Crimecashgameaddress.
    /// </summary>
    [Parameter("address", "storage", 1)]
    public virtual string Storage { get; set; }
    [Parameter("address", "crimecashgameaddress", 2)]
    public virtual string Crimecashgameaddress { get; set; }
}

public partial class IsDefaultAssetsAddedFunction : IsDefaultAssetsAddedFunctionBase { }

[Function("isDefaultAssetsAdded", "bool")]
public class IsDefaultAssetsAddedFunctionBase : FunctionMessage
{
}

public partial class AddAssetToGameFunction : AddAssetToGameFunctionBase { }

/// <summary>
/// Sends four inputs in order. The first is a uint8 type held in a byte, so it cannot carry values
/// above 255; index, value and cost follow as uint256.
/// </summary>
[Function("addAssetToGame")]
public class AddAssetToGameFunctionBase : FunctionMessage
{
    [Parameter("uint8", "type", 1)]
    public virtual byte Type { get; set; }
    [Parameter("uint256", "index", 2)]
    public virtual BigInteger Index { get; set; }
    [Parameter("uint256", "value", 3)]
    public virtual BigInteger Value { get; set; }
    [Parameter("uint256", "cost", 4)]
    public virtual BigInteger Cost { get; set; }
}

public partial class AddDefaultAssetsFunction : AddDefaultAssetsFunctionBase { }

[Function("addDefaultAssets")]
public class AddDefaultAssetsFunctionBase : FunctionMessage
{
    [Parameter("uint8", "decimals", 1)]
    public virtual byte Decimals { get; set; }
}

public partial class AssetsFunction : AssetsFunctionBase { }

/// <summary>
/// ReturnValue1 and ReturnValue2 are the two unnamed inputs of assets, a uint8 and a uint256; the
/// result comes back as AssetsOutputDTO.
/// </summary>
[Function("assets", typeof(AssetsOutputDTO))]
public class AssetsFunctionBase : FunctionMessage
{
    [Parameter("uint8", "", 1)]
    public virtual byte ReturnValue1 { get; set; }
    [Parameter("uint256", "", 2)]
    public virtual BigInteger ReturnValue2 { get; set; }
}

public partial class AssetsOutputDTO : AssetsOutputDTOBase { }

/// <summary>
/// Decodes a single bool at output position 1, the hasLimit flag.
/// </summary>
[FunctionOutput]
public class AssetsOutputDTOBase : IFunctionOutputDTO
{
    [Parameter("bool", "hasLimit", 1)]
    public virtual bool HasLimit { get; set; }
}

public partial class AddAssetToGameEventDTO : AddAssetToGameEventDTOBase { }

/// <summary>
/// All four fields are non-indexed, so they are decoded from the log's data rather than its topics,
/// in the numbered order.
/// </summary>
[Event("AddAssetToGame")]
public class AddAssetToGameEventDTOBase : IEventDTO
{
    [Parameter("uint8", "assetType", 1, false)]
    public virtual byte AssetType { get; set; }
    [Parameter("uint256", "assetIndex", 2, false)]
    public virtual BigInteger AssetIndex { get; set; }
    [Parameter("uint256", "assetValue", 3, false)]
    public virtual BigInteger AssetValue { get; set; }
    [Parameter("uint256", "assetCost", 4, false)]
    public virtual BigInteger AssetCost { get; set; }
}
