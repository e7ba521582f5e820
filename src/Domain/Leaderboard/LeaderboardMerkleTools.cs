/*
 * Builds a Keccak Merkle tree over packed (address, uint256 reward) leaves and precomputes every
 * leaf's proof. In the flat array node i has children 2i and 2i+1, and _tree[1] is the root.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Nethereum.ABI;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Util;

namespace Domain.Leaderboard;

public class LeaderboardMerkleTools
{
    public readonly byte[][] _tree;
    public readonly List<ProofInfo> _proofs;

    public LeaderboardMerkleTools(Dictionary<string, int> rewards)
    {
        var leaves = rewards.ToList();
        var count = leaves.Count;
        _tree = new byte[2 * count][];

        for (var i = 0; i < count; i++)
            _tree[count + i] = new ABIEncode().GetSha3ABIEncodedPacked(
                new ABIValue("address", leaves[i].Key), new ABIValue("uint256", new BigInteger(leaves[i].Value)));

        // With 3 leaves at 3, 4 and 5, node 2 hashes 4 and 5, and root 1 hashes 2 and 3.
        for (var i = count - 1; i > 0; i--)
            _tree[i] = HashPair(_tree[2 * i], _tree[2 * i + 1]);

        _proofs = leaves.Select((leaf, i) => new ProofInfo
        {
            Address = leaf.Key,
            Reward = leaf.Value,
            Proof = GetProof(count + i)
        }).ToList();
    }

    private List<string> GetProof(int index)
    {
        var proof = new List<string>();
        // index ^ 1 is the sibling and index / 2 the parent, so leaf 4 yields siblings 5 then 3.
        for (; index > 1; index /= 2)
            proof.Add(_tree[index ^ 1].ToHex(true));
        return proof;
    }

    /// <summary>
    /// Sorted-pair hashing puts the smaller unsigned big-endian value first, so proofs need no
    /// left/right flags.
    /// </summary>
    private static byte[] HashPair(byte[] left, byte[] right) =>
        Sha3Keccack.Current.CalculateHash(new BigInteger(left, true, true) <= new BigInteger(right, true, true)
            ? left.Concat(right).ToArray()
            : right.Concat(left).ToArray());
}
