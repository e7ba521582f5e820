// The compiled CrimeMarketplace contract is not in this repository: CrimeMarketplaceDeploymentBase.BYTECODE is an empty placeholder.
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeMarketplace.ContractDefinition;

public partial class CrimeMarketplaceDeployment : CrimeMarketplaceDeploymentBase { }

/// <summary>
/// Deployment message for the marketplace contract. As with the staking deployment, BYTECODE is
/// read only when the constructor runs, so later changes to the static field affect only messages
/// built afterwards.
/// </summary>
public class CrimeMarketplaceDeploymentBase : ContractDeploymentMessage
{
    public static string BYTECODE = "0x";
    public CrimeMarketplaceDeploymentBase() : base(BYTECODE) { }
}

public partial class RollsAtDayFunction : RollsAtDayFunctionBase { }

/// <summary>
/// The selector is hashed from rollsAtDay(uint16,uint8). The C# types ushort and byte mirror those
/// widths, so a round number above 65535 or a day above 255 cannot be expressed in this message.
/// </summary>
[Function("rollsAtDay", "uint256")]
public class RollsAtDayFunctionBase : FunctionMessage
{
    [Parameter("uint16", "roundNumber", 1)]
    public virtual ushort RoundNumber { get; set; }
    [Parameter("uint8", "roundDay", 2)]
    public virtual byte RoundDay { get; set; }
}

public partial class MaximumRollsPerDayFunction : MaximumRollsPerDayFunctionBase { }

/// <summary>
/// Parameterless getter returning one uint256, so the call data is the selector alone. The two cost
/// getters below have the same shape.
/// </summary>
[Function("maximumRollsPerDay", "uint256")]
public class MaximumRollsPerDayFunctionBase : FunctionMessage
{
}

public partial class GetRollRandomWeaponCostFunction : GetRollRandomWeaponCostFunctionBase { }

[Function("getRollRandomWeaponCost", "uint256")]
public class GetRollRandomWeaponCostFunctionBase : FunctionMessage
{
}

public partial class GetRollRandomPerkCostFunction : GetRollRandomPerkCostFunctionBase { }

[Function("getRollRandomPerkCost", "uint256")]
public class GetRollRandomPerkCostFunctionBase : FunctionMessage
{
}

public partial class GetAllNftsFunction : GetAllNftsFunctionBase { }

/// <summary>
/// Returns a dynamic array of CrimeNFT tuples, which is why it names an output DTO instead of a
/// return-type string.
/// </summary>
[Function("getAllNfts", typeof(GetAllNftsOutputDTO))]
public class GetAllNftsFunctionBase : FunctionMessage
{
}

public partial class NftsFunction : NftsFunctionBase { }

/// <summary>
/// nfts takes one unnamed uint256 input, which surfaces as ReturnValue1. It returns ten separate
/// values, decoded flat into NftsOutputDTO rather than as one CrimeNFT tuple.
/// </summary>
[Function("nfts", typeof(NftsOutputDTO))]
public class NftsFunctionBase : FunctionMessage
{
    [Parameter("uint256", "", 1)]
    public virtual BigInteger ReturnValue1 { get; set; }
}

public partial class SetMaximumRollsPerDayFunction : SetMaximumRollsPerDayFunctionBase { }

[Function("setMaximumRollsPerDay")]
public class SetMaximumRollsPerDayFunctionBase : FunctionMessage
{
    [Parameter("uint256", "rollsPerDay", 1)]
    public virtual BigInteger RollsPerDay { get; set; }
}

public partial class RollRandomWeaponFunction : RollRandomWeaponFunctionBase { }

/// <summary>
/// No inputs and no declared return value. The roll runs in a transaction, so its result reaches
/// the caller only through the transaction receipt.
/// </summary>
[Function("rollRandomWeapon")]
public class RollRandomWeaponFunctionBase : FunctionMessage
{
}

public partial class RollRandomPerkFunction : RollRandomPerkFunctionBase { }

[Function("rollRandomPerk")]
public class RollRandomPerkFunctionBase : FunctionMessage
{
}

public partial class ReRollRandomItemFunction : ReRollRandomItemFunctionBase { }

[Function("reRollRandomItem")]
public class ReRollRandomItemFunctionBase : FunctionMessage
{
    /// <summary>
    /// The item id is encoded as a single 32-byte word after the reRollRandomItem selector.
    /// </summary>
    [Parameter("uint256", "burnItemId", 1)]
    public virtual BigInteger BurnItemId { get; set; }
}

public partial class GetAllNftsOutputDTO : GetAllNftsOutputDTOBase { }

[FunctionOutput]
public class GetAllNftsOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// The output is unnamed; each array element is decoded by position into a CrimeNFT.
    /// </summary>
    [Parameter("tuple[]", "", 1)]
    public virtual List<CrimeNFT> ReturnValue1 { get; set; }
}

public partial class NftsOutputDTO : NftsOutputDTOBase { }

[FunctionOutput]
public class NftsOutputDTOBase : IFunctionOutputDTO
{
    /// <summary>
    /// Holds the same ten fields, in the same order, as CrimeNFT, so values can be copied between
    /// the two types by property name.
    /// </summary>
    [Parameter("uint256", "id", 1)]
    public virtual BigInteger Id { get; set; }
    [Parameter("string", "name", 2)]
    public virtual string Name { get; set; }
    [Parameter("string", "description", 3)]
    public virtual string Description { get; set; }
    [Parameter("string", "image", 4)]
    public virtual string Image { get; set; }
    [Parameter("uint256", "power", 5)]
    public virtual BigInteger Power { get; set; }
    [Parameter("uint256", "from", 6)]
    public virtual BigInteger From { get; set; }
    [Parameter("uint256", "to", 7)]
    public virtual BigInteger To { get; set; }
    /// <summary>
    /// uint8 values decode into byte, which limits them to 0 to 255. What each number stands for is
    /// defined by the contract.
    /// </summary>
    [Parameter("uint8", "perkType", 8)]
    public virtual byte PerkType { get; set; }
    [Parameter("uint8", "weaponType", 9)]
    public virtual byte WeaponType { get; set; }
    [Parameter("bool", "isPerk", 10)]
    public virtual bool IsPerk { get; set; }
}

public partial class RollRandomItemEventDTO : RollRandomItemEventDTOBase { }

/// <summary>
/// Has no indexed fields. The first topic identifies RollRandomItem(uint256), and WeaponId is read
/// from the log data, so these logs cannot be filtered by id through topics.
/// </summary>
[Event("RollRandomItem")]
public class RollRandomItemEventDTOBase : IEventDTO
{
    [Parameter("uint256", "weaponId", 1, false)]
    public virtual BigInteger WeaponId { get; set; }
}

public partial class ReRollRandomItemEventDTO : ReRollRandomItemEventDTOBase { }

[Event("ReRollRandomItem")]
public class ReRollRandomItemEventDTOBase : IEventDTO
{
    /// <summary>
    /// Same layout as RollRandomItem: the signature is ReRollRandomItem(uint256), and NftId is
    /// decoded from the log data.
    /// </summary>
    [Parameter("uint256", "nftId", 1, false)]
    public virtual BigInteger NftId { get; set; }
}

public partial class CrimeNFT : CrimeNFTBase { }

/// <summary>
/// Tuple element type returned by getAllNfts. Encoding is positional, so orders 1 to 10 must follow
/// the contract's field order; the three string fields make each tuple dynamically sized.
/// </summary>
public class CrimeNFTBase
{
    [Parameter("uint256", "id", 1)]
    public virtual BigInteger Id { get; set; }
    [Parameter("string", "name", 2)]
    public virtual string Name { get; set; }
    [Parameter("string", "description", 3)]
    public virtual string Description { get; set; }
    [Parameter("string", "image", 4)]
    public virtual string Image { get; set; }
    [Parameter("uint256", "power", 5)]
    public virtual BigInteger Power { get; set; }
    [Parameter("uint256", "from", 6)]
    public virtual BigInteger From { get; set; }
    [Parameter("uint256", "to", 7)]
    public virtual BigInteger To { get; set; }
    [Parameter("uint8", "perkType", 8)]
    public virtual byte PerkType { get; set; }
    [Parameter("uint8", "weaponType", 9)]
    public virtual byte WeaponType { get; set; }
    [Parameter("bool", "isPerk", 10)]
    public virtual bool IsPerk { get; set; }
}
