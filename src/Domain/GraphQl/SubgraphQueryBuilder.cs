/*
 * Builds subgraph query text and runs it through GraphQlQueryService. Arguments assembles the
 * argument list, QueryListAsync wraps one entity selection in a query and unwraps the list under
 * that entity's key, QueryAllAsync repeats it with rising skip offsets until a short page arrives,
 * and CountAsync counts rows by fetching every id that way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain.Enums.OrderByTypes;
using GraphQL;

namespace Domain.GraphQl;

internal static class SubgraphQueryBuilder
{
    /// <summary>
    /// Page size QueryAllAsync requests and also its stop signal: a page with fewer rows than this
    /// ends the loop.
    /// </summary>
    public const int PageSize = 1000;

    /// <summary>
    /// Minimal row shape for CountAsync, which needs only each row's id.
    /// </summary>
    private class GraphEntity
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// Lowercases and double-quotes an address for a where clause, so 0xAbC becomes "0xabc".
    /// </summary>
    public static string Address(string address) => $"\"{address.ToLowerInvariant()}\"";

    /// <summary>
    /// Joins only the parts given, with comma and space, always in the order first, skip, where,
    /// orderBy, orderDirection, block; where is wrapped in braces and orderDirection is added only
    /// alongside an orderBy. Example: where x: 1, first 10, skip 20 gives first: 10, skip: 20,
    /// where: {x: 1}.
    /// </summary>
    public static string Arguments(string where, int? first = null, int? skip = null, string orderBy = null,
        OrderByDirectionType direction = OrderByDirectionType.None, int? block = null)
    {
        var arguments = new List<string>();
        if (first is not null) arguments.Add($"first: {first}");
        if (skip is not null) arguments.Add($"skip: {skip}");
        if (!string.IsNullOrEmpty(where)) arguments.Add($"where: {{{where}}}");
        if (orderBy is not null) arguments.Add($"orderBy: {orderBy}");
        if (orderBy is not null && direction != OrderByDirectionType.None)
            arguments.Add($"orderDirection: {(direction == OrderByDirectionType.Ascending ? "asc" : "desc")}");
        if (block is not null) arguments.Add($"block: {{number: {block}}}");
        return string.Join(", ", arguments);
    }

    /// <summary>
    /// Sends { entity(arguments) { fields } } and reads the data as a dictionary keyed by entity
    /// name; the doubled braces in the interpolated string are literal braces.
    /// </summary>
    public static async Task<List<T>> QueryListAsync<T>(this GraphQlQueryService service, string entity, string arguments, string fields)
    {
        var data = await service.QueryAsync<Dictionary<string, List<T>>>(new GraphQLRequest
        {
            Query = $"{{ {entity}({arguments}) {{ {fields} }} }}"
        });
        // The dictionary indexer throws KeyNotFoundException if the response lacks this entity
        // key.
        return data[entity];
    }

    /// <summary>
    /// Collects every matching row by asking for PageSize rows at skip 0, 1000, 2000 and so on,
    /// with the same where and the same block number on every page.
    /// </summary>
    public static async Task<List<T>> QueryAllAsync<T>(this GraphQlQueryService service, string entity, string where, string fields, int? block = null)
    {
        var result = new List<T>();
        for (var skip = 0; ; skip += PageSize)
        {
            var page = await service.QueryListAsync<T>(entity, Arguments(where, PageSize, skip, block: block), fields);
            result.AddRange(page);
            // Example: 2500 rows come as 1000, 1000 and 500, and the 500 page stops the loop;
            // exactly 2000 rows need a third, empty page to stop.
            if (page.Count < PageSize) return result;
        }
    }

    /// <summary>
    /// Downloads every matching id just to count them, costing one request per full page plus one:
    /// 2500 rows take 3 requests, 999 take 1.
    /// </summary>
    public static async Task<int> CountAsync(this GraphQlQueryService service, string entity, string where) =>
        (await service.QueryAllAsync<GraphEntity>(entity, where, "id")).Count;

    /// <summary>
    /// Quotes and lowercases each address into a list for _in filters, e.g. ["0xab", "0xcd"]; no
    /// addresses give [].
    /// </summary>
    public static string AddressList(IEnumerable<string> addresses) => $"[{string.Join(", ", addresses.Select(Address))}]";
}
