/*
 * Name, description and contract address of a crimer, with coin in hand and total power held as
 * BigInteger.
 */
using System.Numerics;

namespace Domain.Models.Entities;

public class CrimerInfo
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string CrimerContractAddress { get; set; }
    public BigInteger CoinInHand { get; set; }
    public BigInteger TotalPower { get; set; }
}
