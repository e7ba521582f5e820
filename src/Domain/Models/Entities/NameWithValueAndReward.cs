/*
 * Leaderboard-style row with a name beside the address, the value as text and a BigInteger reward.
 */
using System.Numerics;

namespace Domain.Models.Entities;

public class NameWithValueAndReward
{
    public string Name { get; set; }
    public string Address { get; set; }
    public string Value { get; set; }
    public BigInteger Reward { get; set; }
}
