/*
 * Registers the client's services for dependency injection and sets up failover across RPC
 * endpoints. AddRpcBalancing keeps a process-wide list of RPC URLs ranked by measured latency,
 * plus an endless cursor over that list. The "Rpc" named HttpClient takes its base address from
 * the cursor's current URL, and the retry policy moves the cursor forward after each failed
 * attempt. When a client is configured after the check time has passed, a background probe
 * re-ranks the URLs and rebuilds the cursor. AddRpcBalancing must run before any "Rpc" client is
 * created, because the cursor is null until then.
 */
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.SessionStorage;
using Blazored.Toast;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Domain.GraphQl;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Extensions.Http;
using Polly.Registry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Client.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Pairs each URL with a latency in milliseconds. long.MaxValue marks an endpoint whose
        /// probe failed.
        /// </summary>
        private static ICollection<KeyValuePair<long, Uri>> RpcUrlsWithLatency { get; set; }
        /// <summary>
        /// Endless cursor over the URLs, sorted fastest first. Current is the endpoint that newly
        /// configured Rpc clients use.
        /// </summary>
        private static IEnumerator<KeyValuePair<long, Uri>> RpcUrlsEnumerator { get; set; }
        /// <summary>
        /// UTC time after which the next Rpc client configured starts a latency probe.
        /// </summary>
        private static DateTime NextRpcLatencyCheck { get; set; }

        public static IServiceCollection AddContracts(this IServiceCollection services, IConfiguration config)
        {
            return services.AddSingleton<ServiceManager>();
        }
        
        public static IServiceCollection AddGraphQlServices(this IServiceCollection services, IConfiguration config)
        {
            // The registration is scoped, so each scope gets its own GraphQL client pointed at the
            // subGraphUrl setting.
            return services
                .AddScoped(_ => new GraphQLHttpClient(config["subGraphUrl"], new NewtonsoftJsonSerializer()))
                .AddScoped<GraphQlQueryService>()
                .AddScoped<SubgraphQueryService>();
        }

        public static IServiceCollection AddBlazored(this IServiceCollection services)
        {
            return services
                .AddBlazoredToast()
                .AddBlazoredModal()
                .AddBlazoredSessionStorage()
                .AddBlazoredLocalStorageAsSingleton();
        }

        public static IServiceCollection AddCache(this IServiceCollection services)
        {
            return services
                .AddMemoryCache()
                .AddSingleton<ICacheService, CacheService>();
        }

        public static IServiceCollection AddHttpService(this IServiceCollection services, IConfiguration configuration)
        {
            // Both named clients use a one-minute timeout. A slash is appended to each base URL so
            // that relative request paths resolve beneath it instead of replacing its last
            // segment.
            return services
                .AddHttpClient("Client", (IServiceProvider serviceProvider, HttpClient client) =>
                {
                    client.BaseAddress = new Uri(configuration["apiUrl"] + "/");
                    client.Timeout = TimeSpan.FromMinutes(1);
                })
                .Services
                .AddHttpClient("BackWallet", (IServiceProvider serviceProvider, HttpClient client) =>
                {
                    client.BaseAddress = new Uri(configuration["apiBackWalletUrl"] + "/");
                    client.Timeout = TimeSpan.FromMinutes(1);
                })
                .Services
                .AddSingleton<IHttpService, HttpService>();
        }
        
        public static IServiceCollection AddRpcBalancing(this IServiceCollection services, IConfiguration configuration)
        {
            // RpcUrls is a semicolon-separated list, and each entry starts with a latency of 1000.
            // If the setting is absent, a single local endpoint on port 8545 is used. A malformed
            // entry throws UriFormatException from the Uri constructor.
            var urlsInput = configuration["RpcUrls"];
            RpcUrlsWithLatency = urlsInput?
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => new KeyValuePair<long, Uri>(1000, new Uri(x)))
                .ToList()
                ?? (ICollection<KeyValuePair<long, Uri>>)new List<KeyValuePair<long, Uri>>()
                {
                    new KeyValuePair<long, Uri>(1000, new Uri("http://localhost:8545/"))
                };
            // MoveNext positions the cursor on the first URL in sorted order, so Current is valid
            // for the first client.
            RpcUrlsEnumerator = RpcUrlsWithLatency.OrderBy(x => x.Key).Cyclic().GetEnumerator();
            RpcUrlsEnumerator.MoveNext();
            // This time is set a minute in the past so that the first Rpc client configured starts
            // a probe immediately.
            NextRpcLatencyCheck = DateTime.UtcNow.AddMinutes(-1);
            
            // Polly's transient errors (5xx, 408, HttpRequestException) and the browser's fetch
            // failure are retried 0.1 s apart, up to one fewer time than there are URLs. With
            // three URLs, a request is attempted at most three times. Each retry advances the
            // shared cursor, so clients configured afterwards get the next URL.
            var retryPolicy = HttpPolicyExtensions
                .HandleTransientHttpError()
                .Or<HttpRequestException>(x => x.Message == "TypeError: Failed to fetch")
                .WaitAndRetryAsync(RpcUrlsWithLatency.Count - 1, _ => TimeSpan.FromSeconds(0.1), (_, _) =>
                {
                    RpcUrlsEnumerator.MoveNext();
                });
            // The policy is registered only in the registry under "RpcPolicy", so code that wants
            // these retries must look it up by that name.
            IPolicyRegistry<string> registry = new PolicyRegistry
            {
                { "RpcPolicy", retryPolicy }
            };
            
            services.AddPolicyRegistry(registry);
            services.AddHttpClient("Rpc", (IServiceProvider serviceProvider, HttpClient client) =>
                {
                    // This runs each time the factory configures an Rpc client. Moving the check
                    // time 30 s ahead before the probe starts stops clients configured in the
                    // meantime from launching further probes.
                    if (DateTime.UtcNow > NextRpcLatencyCheck)
                    {
                        NextRpcLatencyCheck = DateTime.UtcNow.AddSeconds(30);
                        // The probe is fire-and-forget: this client keeps the current ranking, and
                        // later clients see the new order.
                        _ = GetRpcUrlsLatency(serviceProvider.GetRequiredService<IHttpClientFactory>());
                    }
                    
                    // The base address is fixed at configuration time, so this client keeps this
                    // URL even if the cursor moves later.
                    client.BaseAddress = RpcUrlsEnumerator.Current.Value;
                });
            
            return services;
        }

        private static async Task GetRpcUrlsLatency(IHttpClientFactory httpClientFactory)
        {
            // Creating the client runs the configure callback above, which does not start another
            // probe because the check time was already moved ahead. Clearing the base address lets
            // each probe post to an absolute endpoint URL.
            var client = httpClientFactory.CreateClient("Rpc");
            client.BaseAddress = null;
            
            // Probes every endpoint in parallel with an eth_gasPrice JSON-RPC call, and the
            // elapsed milliseconds become the new key. A non-success status or an
            // HttpRequestException ranks the endpoint last with long.MaxValue. For example,
            // replies after 120 ms and 300 ms plus one failure give the order 120, 300, then the
            // failed URL. Any other exception, such as a timeout, ends the probe without changing
            // the ranking, and the 30 s check time lets a later client try again.
            RpcUrlsWithLatency = await Task.WhenAll(RpcUrlsWithLatency.Select(async x =>
            {
                var stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                try
                {
                    var response = await client.PostAsync(x.Value,
                        new StringContent(@"{""method"":""eth_gasPrice"",""params"":[],""id"":1,""jsonrpc"":""2.0""}",
                            Encoding.UTF8, "application/json"));
                    return response.IsSuccessStatusCode
                        ? new KeyValuePair<long, Uri>(stopwatch.ElapsedMilliseconds, x.Value)
                        : new KeyValuePair<long, Uri>(long.MaxValue, x.Value);
                }
                catch (HttpRequestException)
                {
                    return new KeyValuePair<long, Uri>(long.MaxValue, x.Value);
                }
                finally
                {
                    stopwatch.Stop();
                }
            }));
            // The new cursor starts again at the fastest URL, dropping the old position, and the
            // next probe is due in 15 minutes.
            RpcUrlsEnumerator = RpcUrlsWithLatency.OrderBy(x => x.Key).Cyclic().GetEnumerator();
            RpcUrlsEnumerator.MoveNext();
            NextRpcLatencyCheck = DateTime.UtcNow.AddMinutes(15);
        }
    }
}
