/*
 * Per-season Merkle proof record for one address, holding its total reward for the season and the
 * sibling hashes that prove it. The parameterless constructor allows setting properties one by
 * one, and the other constructor sets all four.
 */
using System.Collections.Generic;
using System.Numerics;

namespace Domain.Models.Entities;

public class CrimerMerkleProof
{
    public CrimerMerkleProof()
    {
    }

    public CrimerMerkleProof(int seasonNumber, string crimerAddress, BigInteger totalRewardForSeason, List<string> crimerMerkleTreeProofs)
    {
        SeasonNumber = seasonNumber;
        CrimerAddress = crimerAddress;
        TotalRewardForSeason = totalRewardForSeason;
        CrimerMerkleTreeProofs = crimerMerkleTreeProofs;
    }

    public int SeasonNumber { get; set; }
    public string CrimerAddress { get; set; }
    public BigInteger TotalRewardForSeason { get; set; }
    public List<string> CrimerMerkleTreeProofs { get; set; }
}
