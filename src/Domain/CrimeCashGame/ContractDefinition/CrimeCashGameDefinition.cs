// The compiled CrimeCashGame contract is not in this repository: CrimeCashGameDeploymentBase.BYTECODE is an empty placeholder.
using System.Collections.Generic;
using System.Numerics;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.Contracts;

namespace Domain.CrimeCashGame.ContractDefinition;

public partial class CrimeCashGameDeployment : CrimeCashGameDeploymentBase
{
    /// <summary>
    /// The parameterless form passes the inherited static BYTECODE; the other form takes the
    /// bytecode from the caller.
    /// </summary>
    public CrimeCashGameDeployment() : base(BYTECODE) { }
    public CrimeCashGameDeployment(string byteCode) : base(byteCode) { }
}

public class CrimeCashGameDeploymentBase : ContractDeploymentMessage
{
    /// <summary>
    /// Static and writable, so an assignment here changes what every later message built with the
    /// parameterless constructors of both deployment classes carries.
    /// </summary>
    public static string BYTECODE = "0x";
    public CrimeCashGameDeploymentBase() : base(BYTECODE) { }
    public CrimeCashGameDeploymentBase(string byteCode) : base(byteCode) { }
    /// <summary>
    /// Constructor arguments of the deployment, ABI-encoded after the bytecode in the order 1 then
    /// 2.
    /// </summary>
    [Parameter("address", "crimeGoldToken", 1)]
    public virtual string CrimeGoldToken { get; set; }
    [Parameter("address", "store", 2)]
    public virtual string Store { get; set; }
}

public partial class RoundNumberFunction : RoundNumberFunctionBase { }

/// <summary>
/// uint16 maps to ushort, so round numbers run from 0 to 65535 on the C# side.
/// </summary>
[Function("roundNumber", "uint16")]
public class RoundNumberFunctionBase : FunctionMessage
{
}

public partial class IsRoundOpeningFunction : IsRoundOpeningFunctionBase { }

[Function("isRoundOpening", "bool")]
public class IsRoundOpeningFunctionBase : FunctionMessage
{
}

public partial class IsRoundFinishedFunction : IsRoundFinishedFunctionBase { }

[Function("isRoundFinished", "bool")]
public class IsRoundFinishedFunctionBase : FunctionMessage
{
}

public partial class RoundStartTimestampFunction : RoundStartTimestampFunctionBase { }

[Function("roundStartTimestamp", "uint256")]
public class RoundStartTimestampFunctionBase : FunctionMessage
{
}

public partial class RoundDayFunction : RoundDayFunctionBase { }

/// <summary>
/// uint8 maps to byte, so the day value fits in 0 to 255.
/// </summary>
[Function("roundDay", "uint8")]
public class RoundDayFunctionBase : FunctionMessage
{
}

public partial class GoldRewardForCrimerFunction : GoldRewardForCrimerFunctionBase { }

[Function("goldRewardForCrimer", "uint256")]
public class GoldRewardForCrimerFunctionBase : FunctionMessage
{
}

public partial class GoldRewardForDevFunction : GoldRewardForDevFunctionBase { }

[Function("goldRewardForDev", "uint256")]
public class GoldRewardForDevFunctionBase : FunctionMessage
{
}

public partial class GoldRewardForAdvertisementFunction : GoldRewardForAdvertisementFunctionBase { }

[Function("goldRewardForAdvertisement", "uint256")]
public class GoldRewardForAdvertisementFunctionBase : FunctionMessage
{
}

public partial class CrimerInfoFunction : CrimerInfoFunctionBase { }

/// <summary>
/// The returned address is decoded into a hex string.
/// </summary>
[Function("crimerInfo", "address")]
public class CrimerInfoFunctionBase : FunctionMessage
{
}

public partial class CrimerInfoStorageAddressByCrimeCashAddressFunction : CrimerInfoStorageAddressByCrimeCashAddressFunctionBase { }

[Function("crimerInfoStorageAddressByCrimeCashAddress", "address")]
public class CrimerInfoStorageAddressByCrimeCashAddressFunctionBase : FunctionMessage
{
    /// <summary>
    /// The ABI input has no name and the property is called ReturnValue1, yet it is the address
    /// argument sent with the query, not a result.
    /// </summary>
    [Parameter("address", "", 1)]
    public virtual string ReturnValue1 { get; set; }
}

public partial class CrimerCanClaimRewardForSeasonFunction : CrimerCanClaimRewardForSeasonFunctionBase { }

/// <summary>
/// Carries the same reward, round and proof fields as ClaimCGoldRewardFunction plus a Crimer
/// address, and returns a bool; the claim message itself has no address field.
/// </summary>
[Function("crimerCanClaimRewardForSeason", "bool")]
public class CrimerCanClaimRewardForSeasonFunctionBase : FunctionMessage
{
    [Parameter("address", "crimer", 1)]
    public virtual string Crimer { get; set; }
    [Parameter("uint256", "crimerReward", 2)]
    public virtual BigInteger CrimerReward { get; set; }
    [Parameter("uint16", "previousRoundNumber", 3)]
    public virtual ushort PreviousRoundNumber { get; set; }
    /// <summary>
    /// bytes32[] maps to a list of byte arrays; each entry is encoded as one 32-byte word, and the
    /// contract receives the entries in list order.
    /// </summary>
    [Parameter("bytes32[]", "crimerdMerkleTreeProofs", 4)]
    public virtual List<byte[]> CrimerdMerkleTreeProofs { get; set; }
}

public partial class ClaimCGoldRewardFunction : ClaimCGoldRewardFunctionBase { }

/// <summary>
/// Declared without a return type, so the service only sends it as a transaction and returns a
/// receipt.
/// </summary>
[Function("claimCGoldReward")]
public class ClaimCGoldRewardFunctionBase : FunctionMessage
{
    [Parameter("uint256", "crimerReward", 1)]
    public virtual BigInteger CrimerReward { get; set; }
    [Parameter("uint16", "previousRoundNumber", 2)]
    public virtual ushort PreviousRoundNumber { get; set; }
    [Parameter("bytes32[]", "crimerdMerkleTreeProofs", 3)]
    public virtual List<byte[]> CrimerdMerkleTreeProofs { get; set; }
}

public partial class SetCrimerInfoAddressFunction : SetCrimerInfoAddressFunctionBase { }

/// <summary>
/// Six addresses encoded in the order 1 to 6. Swapping two properties' values still produces a
/// valid call but hands the contract each of those addresses in the other position.
/// </summary>
[Function("setCrimerInfoAddress")]
public class SetCrimerInfoAddressFunctionBase : FunctionMessage
{
    [Parameter("address", "crimerInfo", 1)]
    public virtual string CrimerInfo { get; set; }
    [Parameter("address", "crimerInfoStorageFactory", 2)]
    public virtual string CrimerInfoStorageFactory { get; set; }
    [Parameter("address", "crimeBankInteraction", 3)]
    public virtual string CrimeBankInteraction { get; set; }
    [Parameter("address", "nftAssetManager", 4)]
    public virtual string NftAssetManager { get; set; }
    [Parameter("address", "crimeCashGamePools", 5)]
    public virtual string CrimeCashGamePools { get; set; }
    [Parameter("address", "crimeGoldStaking", 6)]
    public virtual string CrimeGoldStaking { get; set; }
}

public partial class StartRoundFunction : StartRoundFunctionBase { }

/// <summary>
/// Its single argument has the same ABI name as the newCrimeCash field of EventStartRound.
/// </summary>
[Function("startRound")]
public class StartRoundFunctionBase : FunctionMessage
{
    [Parameter("address", "newCrimeCash", 1)]
    public virtual string NewCrimeCash { get; set; }
}

public partial class UpdateRoundDayFunction : UpdateRoundDayFunctionBase { }

/// <summary>
/// No parameters and no return type, so the call data is only the function selector.
/// </summary>
[Function("updateRoundDay")]
public class UpdateRoundDayFunctionBase : FunctionMessage
{
}

public partial class FinishRoundFunction : FinishRoundFunctionBase { }

[Function("finishRound")]
public class FinishRoundFunctionBase : FunctionMessage
{
    /// <summary>
    /// bytes32 maps to a single byte[], encoded as one 32-byte word.
    /// </summary>
    [Parameter("bytes32", "winnersFromLeaderboardMerkleTreeRoot", 1)]
    public virtual byte[] WinnersFromLeaderboardMerkleTreeRoot { get; set; }
}

public partial class EventStartRoundEventDTO : EventStartRoundEventDTOBase { }

/// <summary>
/// Every parameter is marked non-indexed (false), so all five values are decoded from the log data
/// rather than from topics, and none of them can serve as a topic filter.
/// </summary>
[Event("EventStartRound")]
public class EventStartRoundEventDTOBase : IEventDTO
{
    [Parameter("uint16", "roundNumber", 1, false)]
    public virtual ushort RoundNumber { get; set; }
    [Parameter("uint8", "roundDay", 2, false)]
    public virtual byte RoundDay { get; set; }
    [Parameter("uint256", "roundStartTimestamp", 3, false)]
    public virtual BigInteger RoundStartTimestamp { get; set; }
    [Parameter("address", "newCrimeCash", 4, false)]
    public virtual string NewCrimeCash { get; set; }
    [Parameter("address", "newCrimerInfoStorage", 5, false)]
    public virtual string NewCrimerInfoStorage { get; set; }
}
