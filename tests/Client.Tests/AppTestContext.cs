using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests;

/// The app as Program wires it, its hosts at a fresh stubs/GameHost on a free port, the browser's JS in TestWallet.
public class AppTestContext : BunitContext
{
    private readonly WebApplication _host;

    public string HostUrl { get; }
    public TestWallet Wallet { get; }
    public IConfiguration Configuration { get; }
    /// The JSON-RPC requests that the app sent to the chain.
    public List<string> RpcRequests { get; } = new();
    /// The method whose next request fails, as on a network or provider error.
    public string FailingRpcMethod { get; set; }

    public AppTestContext(string account = Seed.Player)
    {
        _host = GameHost.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
        _host.StartAsync().GetAwaiter().GetResult();
        HostUrl = _host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        var settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.client.json"))
            .Replace("http://localhost:5100", HostUrl);
        Configuration = new ConfigurationBuilder().AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(settings))).Build();

        Wallet = new TestWallet(HostUrl + "/rpc", account, Seed.ChainId);
        Services.AddSingleton(Configuration);
        Services.AddLogging();
        Program.AddServices(Services, Configuration, new LoggingBuilder(Services));
        Services.AddSingleton<IJSRuntime>(Wallet);
        Services.AddHttpClient("Rpc").AddHttpMessageHandler(() => new RpcRecorder(this));

        // The browser runs the app on one thread: the app's timer ticks there, as on the renderer's dispatcher here.
        Services.GetRequiredService<Services.AppState>().Timer.SynchronizingObject = new OnDispatcher(Renderer.Dispatcher);
    }

    static AppTestContext()
    {
        // As in the browser, an exception that escapes one of the app's timer or fire-and-forget handlers is written
        // out and the app goes on: e.g. a re-render from a pool thread, which only a one-threaded browser allows, or a
        // timer of a page still ticking after its test has stopped the host.
        ExceptionHandling.SetUnhandledExceptionHandler(e =>
        {
            Console.WriteLine($"Unhandled in the app: {e.GetType().Name}: {e.Message}");
            return true;
        });
    }

    public IRenderedComponent<App> Open(string path)
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo(path);
        return Render<App>();
    }

    public JArray Transactions() =>
        JArray.Parse(new HttpClient().GetStringAsync(HostUrl + "/rpc/transactions").GetAwaiter().GetResult());

    /// The reads of the game and crimer storage contracts that one tick of the app's timer makes: the state bars and
    /// the info modal read them on each tick. Counted between the next two ticks, half a period after each, when the
    /// reads of the tick have been sent.
    public int GameReadsPerTick()
    {
        var counts = new List<int>();
        System.Timers.ElapsedEventHandler count = (_, _) => Task.Delay(2500).ContinueWith(_ =>
        {
            lock (RpcRequests)
                counts.Add(RpcRequests.Count(r => r.Contains("eth_call") && (r.Contains("0xcc00000000000000000000000000000000000005")
                    || r.Contains("0xcc0000000000000000000000000000000000000a"))));
        });
        var timer = Services.GetRequiredService<Services.AppState>().Timer;
        timer.Elapsed += count;
        SpinWait.SpinUntil(() => counts.Count >= 3, TimeSpan.FromSeconds(30));
        timer.Elapsed -= count;
        lock (RpcRequests) return counts[2] - counts[1];
    }

    public JArray ApiRequests() =>
        JArray.Parse(new HttpClient().GetStringAsync(HostUrl + "/api-requests").GetAwaiter().GetResult());

    /// A write to the stand-in API as the admin, with the admin key.
    public void AdminApi(HttpMethod method, string path, JToken body = null)
    {
        using var request = new HttpRequestMessage(method, $"{HostUrl}/api/{path}");
        request.Headers.TryAddWithoutValidation("Authorization", Seed.AdminApiKey);
        if (body != null) request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
        new HttpClient().Send(request).EnsureSuccessStatusCode();
    }

    public JToken Api(string path) =>
        JToken.Parse(new HttpClient().GetStringAsync($"{HostUrl}/api/{path}").GetAwaiter().GetResult());

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        _host.StopAsync().GetAwaiter().GetResult();
    }

    private class RpcRecorder(AppTestContext app) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = await request.Content!.ReadAsStringAsync(cancellationToken);
            lock (app.RpcRequests) app.RpcRequests.Add(body);
            if (app.FailingRpcMethod == null || !body.Contains($"\"method\":\"{app.FailingRpcMethod}\"")) return await base.SendAsync(request, cancellationToken);
            app.FailingRpcMethod = null;
            return new HttpResponseMessage(System.Net.HttpStatusCode.OK)
                { Content = new StringContent("{\"jsonrpc\":\"2.0\",\"id\":1,\"error\":{\"code\":-32000,\"message\":\"network error\"}}") };
        }
    }

    private class OnDispatcher(Dispatcher dispatcher) : ISynchronizeInvoke
    {
        public bool InvokeRequired => true;
        public IAsyncResult BeginInvoke(Delegate method, object[] args) => dispatcher.InvokeAsync(() => method.DynamicInvoke(args));
        public object EndInvoke(IAsyncResult result) => null;
        public object Invoke(Delegate method, object[] args) => dispatcher.InvokeAsync(() => method.DynamicInvoke(args)).Wait(TimeSpan.FromSeconds(10));
    }

    private class LoggingBuilder(IServiceCollection services) : ILoggingBuilder
    {
        public IServiceCollection Services { get; } = services;
    }
}
