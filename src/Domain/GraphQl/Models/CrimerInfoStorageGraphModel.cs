/*
 * Receives crimer info storage rows queried by SubgraphQueryService; its numeric fields are
 * BigInteger with no converter attribute.
 */
using System.Numerics;

namespace Domain.GraphQl.Models;

public class CrimerInfoStorageGraphModel
{
    public string CrimerAddress { get; set; }
    public BigInteger CoinInHand { get; set; }
    public BigInteger TotalCrimerPower { get; set; }
    public BigInteger AmountReferral { get; set; }
    public BigInteger AmountOfVerifiedReferrals { get; set; }
}
