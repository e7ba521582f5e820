namespace Client.Services.Http
{
    /// <summary>
    /// Custom HTTP Service extension from original HttpClient
    /// </summary>
    public interface IHttpService
    {
        /// <summary>
        /// HTTP(S) GET function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="headers">Headers if given else null</param>
        /// <returns>A string from the response body</returns>
        Task<string?> GetAsync(string uri, IDictionary<string, string>? headers = null);

        /// <summary>
        /// HTTP(S) GET function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="headers">Headers if given else null</param>
        /// <typeparam name="T">Generic type of the data</typeparam>
        /// <returns>An object as T from the response body</returns>
        Task<T?> GetAsync<T>(string uri, IDictionary<string, string>? headers = null) where T : class;

        /// <summary>
        /// HTTP(S) POST function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="value">The object value to set as body</param>
        /// <param name="headers">Additive up on JSON content type</param>
        /// <typeparam name="T">Generic class of the data given</typeparam>
        /// <returns>A string from the response body</returns>
        Task<string?> PostAsync<T>(string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class;

        /// <summary>
        /// HTTP(S) POST with api key
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="apiKey">Api key assigned to this service</param>
        /// <param name="value">The object value to set as body</param>
        /// <typeparam name="T">Generic class of the data given</typeparam>
        /// <returns>A string from the response body</returns>
        Task<string?> PostAsync<T>(string uri, string apiKey, T? value = null) where T : class;

        /// <summary>
        /// HTTP(S) POST function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="value">The object value to set as body</param>
        /// <param name="headers">Additive up on JSON content type</param>
        /// <typeparam name="T1">Generic class of the expected return type</typeparam>
        /// <typeparam name="T2">Generic class of the data given</typeparam>
        /// <returns>An object as T1 from the response body</returns>
        Task<T1?> PostAsync<T1, T2>(string uri, T2? value = null, IDictionary<string, string>? headers = null)
            where T1 : class
            where T2 : class;

        /// <summary>
        /// HTTP(S) PUT function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="value">The object value to set as body</param>
        /// <param name="headers">Additive up on JSON content type</param>
        /// <typeparam name="T">Generic class of the data given</typeparam>
        /// <returns>A string from the response body</returns>
        Task<string?> PutAsync<T>(string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class;

        /// <summary>
        /// HTTP(S) PUT function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="value">The object value to set as body</param>
        /// <param name="headers">Additive up on JSON content type</param>
        /// <typeparam name="T1">Generic class of the expected return type</typeparam>
        /// <typeparam name="T2">Generic class of the data given</typeparam>
        /// <returns>An object as T1 from the response body</returns>
        Task<T1?> PutAsync<T1, T2>(string uri, T2? value = null, IDictionary<string, string>? headers = null)
            where T1 : class
            where T2 : class;

        /// <summary>
        /// HTTP(S) DELETE function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="value">The object value to set as body</param>
        /// <param name="headers">Additive up on JSON content type</param>
        /// <typeparam name="T">Generic class of the data given</typeparam>
        /// <returns>A string from the response body</returns>
        Task<string?> DeleteAsync<T>(string uri, T? value = null, IDictionary<string, string>? headers = null) where T : class;

        /// <summary>
        /// HTTP(S) DELETE function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="apiKey">Api key assigned to this service</param>
        /// <param name="value">The object value to set as body</param>
        /// <typeparam name="T">Generic class of the data given</typeparam>
        /// <returns>A string from the response body</returns>
        Task<string?> DeleteAsync<T>(string uri, string apiKey, T? value = null) where T : class;

        /// <summary>
        /// HTTP(S) DELETE function
        /// </summary>
        /// <param name="uri">The end point's url</param>
        /// <param name="value">The object value to set as body</param>
        /// <param name="headers">Additive up on JSON content type</param>
        /// <typeparam name="T1">Generic class of the expected return type</typeparam>
        /// <typeparam name="T2">Generic class of the data given</typeparam>
        /// <returns>An object as T1 from the response body</returns>
        Task<T1?> DeleteAsync<T1, T2>(string uri, T2? value = null, IDictionary<string, string>? headers = null)
            where T1 : class
            where T2 : class;
    }
}
