/*
 * One leaf's address and reward with its hex-encoded Merkle proof, as produced by
 * LeaderboardMerkleTools.
 */
using System.Collections.Generic;
using System.Numerics;

namespace Domain.Leaderboard;

public class ProofInfo
{
    public string Address { get; set; }
    public BigInteger Reward { get; set; }
    public List<string> Proof { get; set; }
}
