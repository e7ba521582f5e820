/*
 * Receives the id, balance, burned and burnTxs fields that SubgraphCrimeGoldQueryService requests
 * for each holder.
 */
using System.Collections.Generic;
using System.Numerics;

namespace Domain.GraphQl.Models;

public class CrimeGoldHolderGraphModel
{
    public string Id { get; set; }
    public BigInteger Balance { get; set; }
    public BigInteger Burned { get; set; }
    public IEnumerable<string> BurnTxs { get; set; }
}
