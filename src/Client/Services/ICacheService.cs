namespace Client.Services;

/// <summary>
/// Every method returns a ValueTask, which should be awaited only once. The GET and POST pairs take
/// only a uri, an expiration and optional headers. The POST methods have no request body parameter,
/// so only the uri and headers can differ between calls. CallAndCachedAsync takes a caller-chosen
/// cacheKey instead and puts no class constraint on T. For a value type, T? there is plain T and
/// cannot hold null.
/// </summary>
public interface ICacheService
{
    /// <summary>
    /// Get cached call of main persistent call
    /// </summary>
    /// <param name="uri">The uri for endpoint call</param>
    /// <param name="cacheExpiration">Amount of time before expire (cache hit)</param>
    /// <param name="headers">Headers of the call (can be null)</param>
    /// <returns>JSON value as string</returns>
    ValueTask<string?> GetCachedAsync(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null);

    /// <summary>
    /// Get cached call of main persistent call
    /// </summary>
    /// <param name="uri">The uri for endpoint call</param>
    /// <param name="cacheExpiration">Amount of time before expire (cache hit)</param>
    /// <param name="headers">Headers of the call (can be null)</param>
    /// <typeparam name="T">Expected value T of type class</typeparam>
    /// <returns>Value as T</returns>
    ValueTask<T?> GetCachedAsync<T>(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null) where T : class;

    /// <summary>
    /// Cache of the persistent POST call data
    /// </summary>
    /// <param name="uri">The uri for endpoint call</param>
    /// <param name="cacheExpiration">Amount of time before expire (cache hit)</param>
    /// <param name="headers">Headers of the call (can be null)</param>
    /// <returns>JSON value as string</returns>
    ValueTask<string?> PostCachedAsync(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null);

    /// <summary>
    /// Cache of the persistent POST call data
    /// </summary>
    /// <param name="uri">The uri for endpoint call</param>
    /// <param name="cacheExpiration">Amount of time before expire (cache hit)</param>
    /// <param name="headers">Headers of the call (can be null)</param>
    /// <typeparam name="T">Expected value T of type class</typeparam>
    /// <returns>Value as T</returns>
    ValueTask<T?> PostCachedAsync<T>(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null) where T : class;

    /// <summary>
    /// Similar to FusionCache TryGetOrSetAsync. You can specify
    /// the function to call to retrieve the item value if not already
    /// in cache.
    /// You can also control for how long it must be cached.
    /// </summary>
    /// <param name="cacheKey">An unique key of the call</param>
    /// <param name="cacheExpiration">Amount of time before expire (cache hit)</param>
    /// <param name="callFunc">The function when processing the data</param>
    /// <typeparam name="T">Expected value T of type class</typeparam>
    /// <returns>Value as T</returns>
    ValueTask<T?> CallAndCachedAsync<T>(string cacheKey, TimeSpan cacheExpiration, Func<Task<T?>> callFunc);
}
