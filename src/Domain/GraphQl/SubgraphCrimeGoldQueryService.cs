/*
 * Fetches every holder's id, balance, burned and burnTxs through QueryAllAsync, which requests
 * pages of 1000 until a short page ends the loop. No where filter or block number is passed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain.GraphQl.Models;

namespace Domain.GraphQl;

public class SubgraphCrimeGoldQueryService
{
    private readonly GraphQlQueryService _graphQlQueryService;

    public SubgraphCrimeGoldQueryService(GraphQlQueryService graphQlQueryService)
    {
        _graphQlQueryService = graphQlQueryService;
    }

    public async Task<IEnumerable<CrimeGoldHolderGraphModel>> GetCrimeGoldHoldersWithBurnTxs() =>
        await _graphQlQueryService.QueryAllAsync<CrimeGoldHolderGraphModel>("crimeGoldHolders", null, "id balance burned burnTxs");
}
