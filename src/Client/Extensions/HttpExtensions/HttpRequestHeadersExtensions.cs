/*
 * Fluent helpers that fill an HttpRequestMessage with headers and a body. Each returns the same
 * request, so the calls can be chained.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Forms;
using System.Text;
using System.Threading.Tasks;
using System;

namespace Client.Extensions.HttpExtensions
{
    public static class HttpRequestHeadersExtensions
    {
        public static HttpRequestMessage AddHeaders(this HttpRequestMessage request, IDictionary<string, string> headers)
        {
            // A null header map leaves the request unchanged.
            if (headers == null)
            {
                return request;
            }

            foreach (var (key, value) in headers)
            {
                request.Headers.Add(key, value);
            }

            return request;
        }

        public static async Task<HttpRequestMessage> AddBody<T>(this HttpRequestMessage request, T value)
        {
            // The body is chosen by runtime type. Null adds nothing, an uploaded browser file
            // becomes multipart form data, and any other value is serialized as UTF-8 JSON.
            switch (value)
            {
                case null:
                    return request;

                case IBrowserFile file:
                    // The buffer is sized to the file's reported length, and ReadExactlyAsync
                    // fills all of it. The 2098000 passed to OpenReadStream is the maximum allowed
                    // size, so a larger file throws when opened.
                    var bytes = new byte[file.Size];
                    await file.OpenReadStream(2098000).ReadExactlyAsync(bytes);
                    
                    // The part is named with the quoted form "image" and carries the uploaded
                    // file's name as its file name.
                    request.Content = new MultipartFormDataContent()
                    {
                        { new ByteArrayContent(bytes), @"""image""", file.Name }
                    };
                    return request;
            }
            
            request.Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
            return request;

        }
    }
}
