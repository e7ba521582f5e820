/*
 * One leaderboard place: address, ranked value as a decimal string, and reward.
 */
using System.Numerics;

namespace Domain.Models.Entities;

public class CrimerWithValueAndReward
{
    public string Crimer { get; set; }
    public string Value { get; set; }
    public BigInteger Reward { get; set; }
}
