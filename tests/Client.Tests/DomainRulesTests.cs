/*
 * Checks domain rules outside the page: token-unit and decimal conversion, leaderboard Merkle
 * proofs, and subgraph paging through the query service taken from AppTestContext. Climb rebuilds
 * a root from a leaf and its proof using Nethereum hashing, independently of
 * LeaderboardMerkleTools, so the two must agree.
 */
using System.Numerics;
using Domain.Enums.OrderByTypes;
using Domain.Extensions;
using Domain.GraphQl;
using Domain.Leaderboard;
using Microsoft.Extensions.DependencyInjection;
using Nethereum.ABI;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Util;
using Xunit;

namespace Client.Tests;

public class DomainRulesTests
{
    [Fact]
    public void AmountsConvertBetweenTokenUnitsAndDecimals()
    {
        // 123 units at 2 decimals is 1.23, and the reverse conversion gives 123 back.
        Assert.Equal(1.23m, new BigInteger(123).ToDecimal(2));
        Assert.Equal(new BigInteger(123), 1.23m.ToBigInteger(2));
        Assert.Equal(BigInteger.Parse("1500000000000000000"), 1.5m.ToBigInteger(18));
        Assert.Equal(0.000000000000000001m, BigInteger.One.ToDecimal(18));
        Assert.Equal("1.5", 1.500m.NormalizeDecimal().ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void EachLeaderboardProofLeadsToTheRootThatFinishRoundTakes()
    {
        var rewards = new Dictionary<string, int>
        {
            { Seed.Player, 250 }, { Seed.Owner, 100 }, { Seed.Newcomer, 40 }
        };
        var tools = new LeaderboardMerkleTools(rewards);

        foreach (var proof in tools._proofs)
        {
            // Index 1 of the tree array is compared as the root. Every proof must climb to it.
            Assert.Equal(tools._tree[1], Climb(proof.Address, proof.Reward, proof.Proof));
        }
        var first = tools._proofs[0];
        // A reward one unit too high must not reach the root.
        Assert.NotEqual(tools._tree[1], Climb(first.Address, first.Reward + 1, first.Proof));
    }

    [Fact]
    public async Task SubgraphPagesAreFilteredOrderedAndSkipped()
    {
        using var app = new AppTestContext();
        var subgraph = app.Services.GetRequiredService<SubgraphQueryService>();

        // With page size 1, skip 1 in descending order gives the second-highest power. Among the
        // two crimers that is the lowest, so it matches the first ascending page.
        var second = await subgraph.GetPartCrimerInfoStoragesBySeasonNumberOrderByParam(3,
            CrimerInfoStorageOrderByType.Power, OrderByDirectionType.Descending, 1, 1);
        var first = await subgraph.GetPartCrimerInfoStoragesBySeasonNumberOrderByParam(3,
            CrimerInfoStorageOrderByType.Power, OrderByDirectionType.Ascending, 1, 0);

        Assert.Equal(Seed.Owner.ToLower(), Assert.Single(second).CrimerAddress);
        Assert.Equal(Seed.Owner.ToLower(), Assert.Single(first).CrimerAddress);
        Assert.Equal(2, await subgraph.GetAllCrimerInfoStoragesBySeasonNumberCount(3));
        // Season 2 has no crimers, so the count is zero rather than an error.
        Assert.Equal(0, await subgraph.GetAllCrimerInfoStoragesBySeasonNumberCount(2));
    }

    private static byte[] Climb(string address, BigInteger reward, List<string> proof)
    {
        // The leaf is the keccak hash of the tightly packed address and uint256 reward.
        var node = new ABIEncode().GetSha3ABIEncodedPacked(new ABIValue("address", address), new ABIValue("uint256", reward));
        foreach (var sibling in proof.Select(p => p.HexToByteArray()))
        {
            // Each pair is sorted by unsigned big-endian value before hashing, so the proof needs
            // no left/right flags.
            var ordered = new BigInteger(node, true, true) <= new BigInteger(sibling, true, true)
                ? node.Concat(sibling) : sibling.Concat(node);
            node = Sha3Keccack.Current.CalculateHash(ordered.ToArray());
        }
        return node;
    }
}
