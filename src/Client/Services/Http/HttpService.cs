/*
 * Sends HTTP requests through the named "Client" HttpClient from the factory. Each public verb
 * method builds a request with CreateRequestMessage and passes it to SendRequest, which returns
 * the body text or null. The typed overloads deserialize that text with Newtonsoft.Json. Both a
 * non-success status and 204 No Content yield null, so callers cannot tell a failure from an empty
 * result.
 */
using Client.Extensions.HttpExtensions;
using Newtonsoft.Json;

namespace Client.Services.Http;

public class HttpService : IHttpService
{
    private readonly IHttpClientFactory _httpClientFactory;
    public HttpService(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task<string?> GetAsync(string uri, IDictionary<string, string>? headers = null)
    {
        // The object type argument only meets the class constraint; no body value is given.
        var request = await CreateRequestMessage<object>(HttpMethod.Get, uri, headers: headers);
        return await SendRequest(request);
    }

    public async Task<T?> GetAsync<T>(string uri, IDictionary<string, string>? headers = null) where T : class 
    {
        var request = await CreateRequestMessage<object>(HttpMethod.Get, uri, headers: headers);
        return await SendRequest<T>(request);
    }

    public async Task<string?> PostAsync<T>(string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class
    {
        var request = await CreateRequestMessage(HttpMethod.Post, uri, value, headers);
        return await SendRequest(request);
    }

    /// <summary>
    /// The key becomes the Authorization header value exactly as given; no scheme prefix is added
    /// here.
    /// </summary>
    public Task<string?> PostAsync<T>(string uri, string apiKey, T? value = null) where T : class
        => PostAsync(uri, value, new Dictionary<string, string> { {"Authorization", apiKey} });

    public async Task<T1?> PostAsync<T1, T2>(string uri, T2? value = null, IDictionary<string, string>? headers = null) where T1 : class where T2 : class
    {
        var request = await CreateRequestMessage(HttpMethod.Post, uri, value, headers);
        return await SendRequest<T1>(request);
    }

    public async Task<string?> PutAsync<T>(string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class
    {
        var request = await CreateRequestMessage(HttpMethod.Put, uri, value, headers);
        return await SendRequest(request);
    }

    public async Task<T1?> PutAsync<T1, T2>(string uri, T2? value = null, IDictionary<string, string>? headers = null) where T1 : class where T2 : class
    {
        var request = await CreateRequestMessage(HttpMethod.Put, uri, value, headers);
        return await SendRequest<T1>(request);
    }

    public async Task<string?> DeleteAsync<T>(string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class
    {
        var request = await CreateRequestMessage(HttpMethod.Delete, uri, value, headers);
        return await SendRequest(request);
    }

    public Task<string?> DeleteAsync<T>(string uri, string apiKey, T? value = null) where T : class
        => DeleteAsync(uri, value, new Dictionary<string, string> { {"Authorization", apiKey} });

    public async Task<T1?> DeleteAsync<T1, T2>(string uri, T2? value = null, IDictionary<string, string>? headers = null) where T1 : class where T2 : class
    {
        var request = await CreateRequestMessage(HttpMethod.Delete, uri, value, headers);
        return await SendRequest<T1>(request);
    }

    private async Task<HttpRequestMessage> CreateRequestMessage<T>(HttpMethod method, string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class
    {
        // Headers are attached first, then the body is added asynchronously and the finished
        // message is returned.
        var httpRequest = new HttpRequestMessage(method, uri)
            .AddHeaders(headers);
            
        return await httpRequest.AddBody(value);
    }

    private async Task<string?> SendRequest(HttpRequestMessage request)
    {
        // A client is created from the factory for each request, and the response is disposed once
        // its content has been read.
        using var response = await _httpClientFactory.CreateClient("Client").SendAsync(request);

        // A successful response with an empty body returns an empty string, not null.
        return response.StatusCode is System.Net.HttpStatusCode.NoContent || !response.IsSuccessStatusCode 
            ? null 
            : await response.Content.ReadAsStringAsync();
    }

    private async Task<T?> SendRequest<T>(HttpRequestMessage request) where T : class
    {
        var result = await SendRequest(request);
        // A JSON body of null also deserializes to null, which matches the result of a failed
        // request.
        return result is not null
            ? JsonConvert.DeserializeObject<T>(result)
            : default;
    }
}
