// Stand-in for the game's outside hosts (chain JSON-RPC, game HTTP API, custodial wallet, subgraph, Metamask script).
using Newtonsoft.Json.Linq;

namespace GameHost;

public class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://localhost:5100");
        builder.Services.AddCors();

        var app = builder.Build();
        app.UseCors(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());

        var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
        var chain = new Chain(JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "chain.json"))));
        var api = new GameApi(JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "api.json"))), app.Configuration["AdminApiKey"]!);
        var backWallet = new BackWallet(chain);
        var subgraphs = new Dictionary<string, Subgraph>
        {
            ["/subgraph"] = new(JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "subgraph.json")))),
            ["/subgraph/crimers"] = new(JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "subgraph-crimers.json")))),
            ["/subgraph/crimegold"] = new(JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "subgraph-crimegold.json"))))
        };

        app.MapPost("/rpc", async ctx => await Json(ctx, chain.Handle(JToken.Parse(await Body(ctx)))));
        app.MapGet("/rpc/transactions", ctx => Json(ctx, chain.Transactions()));
        app.MapGet("/api-requests", ctx => Json(ctx, api.Requests()));
        app.Map("/api/{**path}", api.Handle);
        app.MapPost("/backwallet/api/{**path}", backWallet.Handle);
        foreach (var (route, subgraph) in subgraphs)
            app.MapPost(route, async ctx => await Json(ctx, subgraph.Answer(JObject.Parse(await Body(ctx)))));
        app.MapGet("/wallet.js", ctx =>
        {
            ctx.Response.ContentType = "application/javascript";
            return ctx.Response.WriteAsync(WalletScript.Text($"{ctx.Request.Scheme}://{ctx.Request.Host}/rpc", chain.PlayerAddress.ToLowerInvariant(), chain.ChainId));
        });
        return app;
    }

    internal static async Task<string> Body(HttpContext ctx)
    {
        using var reader = new StreamReader(ctx.Request.Body);
        return await reader.ReadToEndAsync();
    }

    internal static Task Json(HttpContext ctx, JToken body, int status = 200)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(body.ToString(Newtonsoft.Json.Formatting.None));
    }
}
