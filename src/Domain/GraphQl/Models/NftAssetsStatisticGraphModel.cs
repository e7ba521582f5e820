/*
 * Receives weapon and perk id lists; GetNftAssetsStatisticByUser finds entries by lowercased
 * address id.
 */
using System.Collections.Generic;
using System.Numerics;

namespace Domain.GraphQl.Models;

public class NftAssetsStatisticGraphModel
{
    public string Id { get; set; }
    public List<BigInteger> WeaponIds { get; set; }
    public List<BigInteger> PerkIds { get; set; }
}
