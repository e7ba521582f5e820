/*
 * Receives id and staked for stakers GetCrimeGoldStakers fetches, filtered to staked above zero.
 */
using System.Numerics;

namespace Domain.GraphQl.Models;

public class CrimeGoldStakerGraphModel
{
    public string Id { get; set; }
    public BigInteger Staked { get; set; }
}
