// Stand-in for the GraphQL.Client package, written from this project's callers.
using Newtonsoft.Json;

namespace GraphQL;

public class GraphQLRequest
{
    [JsonProperty("query")]
    public string Query { get; set; }

    [JsonProperty("variables", NullValueHandling = NullValueHandling.Ignore)]
    public object Variables { get; set; }
}
