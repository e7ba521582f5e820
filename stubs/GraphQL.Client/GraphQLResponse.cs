// Stand-in for the GraphQL.Client package, written from this project's callers.
namespace GraphQL;

public class GraphQLResponse<T>
{
    public T Data { get; set; }

    public GraphQLError[] Errors { get; set; }
}

public class GraphQLError
{
    public string Message { get; set; }
}
