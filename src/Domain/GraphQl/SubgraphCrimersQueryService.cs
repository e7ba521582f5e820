/*
 * Counts crimers through CountAsync, which downloads every crimer id page by page, so the cost
 * grows with the number of entries.
 */
using System.Threading.Tasks;

namespace Domain.GraphQl;

public class SubgraphCrimersQueryService
{
    private readonly GraphQlQueryService _graphQlQueryService;

    public SubgraphCrimersQueryService(GraphQlQueryService graphQlQueryService)
    {
        _graphQlQueryService = graphQlQueryService;
    }

    public Task<int> GetCountOfCrimers() => _graphQlQueryService.CountAsync("crimers", null);
}
