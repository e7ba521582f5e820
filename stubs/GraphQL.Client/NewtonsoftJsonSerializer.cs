// Stand-in for the GraphQL.Client.Serializer.Newtonsoft package, written from this project's callers.
using GraphQL;
using Newtonsoft.Json;

namespace GraphQL.Client.Serializer.Newtonsoft;

public class NewtonsoftJsonSerializer
{
    public string SerializeToString(GraphQLRequest request) => JsonConvert.SerializeObject(request);

    public GraphQLResponse<T> DeserializeFromString<T>(string json) => JsonConvert.DeserializeObject<GraphQLResponse<T>>(json);
}
