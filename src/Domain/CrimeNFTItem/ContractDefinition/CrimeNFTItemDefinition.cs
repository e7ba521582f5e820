/*
 * Describes three functions of the item contract as Nethereum message types: an approval check
 * that returns bool, an approval setter, and a mint. Each attribute gives the Solidity parameter
 * name, ABI type and position. Nethereum builds the function selector and the encoded arguments
 * from these, so renaming a C# property is harmless, but changing an attribute's name, type or
 * position changes the call.
 */
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeNFTItem.ContractDefinition;

public partial class IsApprovedForAllFunction : IsApprovedForAllFunctionBase { }

[Function("isApprovedForAll", "bool")]
public class IsApprovedForAllFunctionBase : FunctionMessage
{
    [Parameter("address", "account", 1)]
    public virtual string Account { get; set; }
    [Parameter("address", "operator", 2)]
    public virtual string Operator { get; set; }
}

public partial class SetApprovalForAllFunction : SetApprovalForAllFunctionBase { }

[Function("setApprovalForAll")]
public class SetApprovalForAllFunctionBase : FunctionMessage
{
    [Parameter("address", "operator", 1)]
    public virtual string Operator { get; set; }
    [Parameter("bool", "approved", 2)]
    public virtual bool Approved { get; set; }
}

public partial class MintItemFunction : MintItemFunctionBase { }

[Function("mintItem")]
public class MintItemFunctionBase : FunctionMessage
{
    /// <summary>
    /// uint256 maps to BigInteger, so ids and amounts wider than 64 bits pass through without
    /// overflow.
    /// </summary>
    [Parameter("uint256", "nftId", 1)]
    public virtual BigInteger NftId { get; set; }
    [Parameter("uint256", "amount", 2)]
    public virtual BigInteger Amount { get; set; }
    [Parameter("address", "mintTo", 3)]
    public virtual string MintTo { get; set; }
}
