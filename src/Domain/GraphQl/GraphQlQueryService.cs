/*
 * Sends a GraphQL request through one GraphQLHttpClient and returns the typed Data, turning any
 * returned errors into one InvalidOperationException whose message joins them with semicolons.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GraphQL;
using GraphQL.Client.Http;

namespace Domain.GraphQl;

public class GraphQlQueryService
{
    private readonly GraphQLHttpClient _client;

    public GraphQlQueryService(GraphQLHttpClient client)
    {
        _client = client;
    }

    public async Task<T> QueryAsync<T>(GraphQLRequest request)
    {
        var response = await _client.SendQueryAsync<T>(request);
        // The property pattern is false for a null Errors array, so a response with no errors goes
        // straight to returning Data.
        if (response.Errors is { Length: > 0 })
            throw new InvalidOperationException(string.Join("; ", response.Errors.Select(error => error.Message)));
        return response.Data;
    }
}
