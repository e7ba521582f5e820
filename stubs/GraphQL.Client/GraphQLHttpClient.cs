// Stand-in for the GraphQL.Client package, written from this project's callers.
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GraphQL.Client.Serializer.Newtonsoft;

namespace GraphQL.Client.Http;

/// <summary>
/// Posts queries as JSON and deserializes replies; failed statuses throw HttpRequestException, not
/// the package's GraphQLHttpRequestException.
/// </summary>
public class GraphQLHttpClient
{
    private readonly string _endPoint;
    private readonly NewtonsoftJsonSerializer _serializer;
    private readonly HttpClient _httpClient = new();

    public GraphQLHttpClient(string endPoint, NewtonsoftJsonSerializer serializer)
    {
        _endPoint = endPoint;
        _serializer = serializer;
    }

    public async Task<GraphQLResponse<T>> SendQueryAsync<T>(GraphQLRequest request, CancellationToken cancellationToken = default)
    {
        using var content = new StringContent(_serializer.SerializeToString(request), Encoding.UTF8, "application/json");
        using var response = await _httpClient.PostAsync(_endPoint, content, cancellationToken);
        response.EnsureSuccessStatusCode();
        return _serializer.DeserializeFromString<T>(await response.Content.ReadAsStringAsync(cancellationToken));
    }
}
