/*
 * Caches HTTP responses and other async results in an injected IMemoryCache, with an absolute
 * expiry counted from the moment of storing. Each public method checks the cache synchronously and
 * returns a completed ValueTask on a hit. On a miss it goes through CallRequestAndCachedAsync,
 * which takes a per-key AsyncLock, and LockAndCheckCache checks the cache again before running the
 * call. Concurrent misses on one key therefore run one at a time, and callers queued behind a
 * successful call read its stored result. The lock table is static and shared by every instance,
 * while the cache is per instance.
 */
using Client.Services.Http;
using Microsoft.Extensions.Caching.Memory;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;

namespace Client.Services;

public class CacheService : ICacheService
{
    private readonly Microsoft.Extensions.Caching.Memory.IMemoryCache _cache;
    private readonly IHttpService _http;

    public CacheService(Microsoft.Extensions.Caching.Memory.IMemoryCache cache, IHttpService http)
    {
        _cache = cache;
        _http = http;
    }

    #region For http requests

    public ValueTask<string> GetCachedAsync(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null)
    {
        // The key is only the method prefix plus the URI, so calls that differ only in headers
        // share one entry. The string and typed overloads for the same URI also share it.
        var cachekey = string.Intern($"GET-{uri}");
        if (_cache.TryGetValue(cachekey, out string cached))
        {
            return new ValueTask<string>(cached);
        }
        return new ValueTask<string>(CallRequestAndCachedAsync(cachekey,
            () => _http.GetAsync(uri, headers),
            cacheExpiration));
    }


    public ValueTask<T> GetCachedAsync<T>(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null) where T : class
    {
        var cachekey = string.Intern($"GET-{uri}");
        if (_cache.TryGetValue(cachekey, out T? cached))
        {
            return new ValueTask<T>(cached!);
        }
        return new ValueTask<T>(CallRequestAndCachedAsync(cachekey,
            () => _http.GetAsync<T>(uri, headers),
            cacheExpiration));
    }


    public ValueTask<string> PostCachedAsync(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null)
    {
        
        // POST keys carry their own prefix, so a POST never returns the GET entry for the same
        // URI.
        var cachekey = string.Intern($"POST-{uri}");
        
        if (_cache.TryGetValue(cachekey, out string cached))
        {
            return new ValueTask<string>(cached);
        }
        return new ValueTask<string>(CallRequestAndCachedAsync(cachekey,
            () => _http.PostAsync<object?>(uri, headers: headers),
            cacheExpiration));
    }

    public ValueTask<T> PostCachedAsync<T>(string uri, TimeSpan cacheExpiration, IDictionary<string, string>? headers = null) where T : class
    {
      
        var cachekey = string.Intern($"POST-{uri}");
       
        if (_cache.TryGetValue(cachekey, out T? cached))
        {
            return new ValueTask<T>(cached!);
        }
        return new ValueTask<T>(CallRequestAndCachedAsync(cachekey,
            () => _http.PostAsync<T, object?>(uri, null, headers),
            cacheExpiration));
    }

    #endregion

    #region For any

    public ValueTask<T> CallAndCachedAsync<T>(string cacheKey, TimeSpan cacheExpiration, Func<Task<T?>> callFunc)
    {
        cacheKey = string.Intern(cacheKey);
        
        // A stored null also counts as a hit, so a call whose result was null is not repeated
        // until the entry expires.
        if (_cache.TryGetValue(cacheKey, out T? cached))
        {
            return new ValueTask<T>(cached!);
        }
        return new ValueTask<T>(CallRequestAndCachedAsync(cacheKey, callFunc, cacheExpiration));
    }

    #endregion

    #region Helpers

    private static readonly AsyncLock _mainLock = new();
    /// <summary>
    /// Holds one lock per distinct key, created on the first miss and kept for the life of the
    /// process. Every Add happens under _mainLock, so two callers cannot insert the same key.
    /// </summary>
    private static readonly IDictionary<string, AsyncLock> _lockDict = new ConcurrentDictionary<string, AsyncLock>();
    private async Task<T> CallRequestAndCachedAsync<T>(string cacheKey, Func<Task<T?>> callFunc, TimeSpan cacheExpiration)
    {
        
        if (_lockDict.TryGetValue(cacheKey, out var neededLock))
        {
            return await LockAndCheckCache(neededLock, cacheKey, callFunc, cacheExpiration);
        }

        // The lookup is checked twice because another caller may have created the lock between the
        // lock-free lookup and acquiring _mainLock.
        using (await _mainLock.LockAsync())
        {
            if (!_lockDict.TryGetValue(cacheKey, out neededLock))
            {
                neededLock = new();
                _lockDict.Add(cacheKey, neededLock);
            }
        }
        return await LockAndCheckCache(neededLock, cacheKey, callFunc, cacheExpiration);
    }

    private async Task<T> LockAndCheckCache<T>(AsyncLock @lock, string cacheKey, Func<Task<T?>> callFunc, TimeSpan cacheExpiration)
    {
        using (await @lock.LockAsync())
        {
            // The cache is checked again under the key lock, so a caller that waited while another
            // fetched the same key finds the fresh entry and skips the call.
            if (_cache.TryGetValue(cacheKey, out T? cached))
            {
                return cached!;
            }


            // If callFunc throws, nothing is cached, the using block releases the lock and the
            // exception reaches only this caller. The next waiter then runs the call itself.
            var result = await callFunc();
     
            return _cache.Set(cacheKey, result, cacheExpiration)!;
        }
    }

    #endregion
}
