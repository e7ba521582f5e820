// Stand-in for the custodial wallet service (apiBackWalletUrl): accounts with their own keys, signing and handing on to the stand-in chain.
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Hex.HexTypes;
using Nethereum.Signer;
using Newtonsoft.Json.Linq;

namespace GameHost;

public class BackWallet
{
    record Account(string Email, string Password, EthECKey Key);

    readonly object _lock = new();
    readonly Chain _chain;
    readonly List<Account> _accounts = new();
    readonly Dictionary<string, Account> _tokens = new();

    public BackWallet(Chain chain) => _chain = chain;

    public async Task Handle(HttpContext ctx)
    {
        var path = ctx.Request.RouteValues["path"]?.ToString()?.Trim('/').ToLowerInvariant();
        var body = JToken.Parse(await Program.Body(ctx) is { Length: > 0 } text ? text : "{}");
        Account? account;
        string? token = null;
        lock (_lock)
        {
            if (path == "user")
            {
                if (_accounts.Any(a => a.Email == Field(body, "Email")))
                {
                    ctx.Response.StatusCode = 409;
                    return;
                }
                account = new Account(Field(body, "Email")!, Field(body, "Password")!, EthECKey.GenerateKey());
                _accounts.Add(account);
            }
            else if (path == "user/login")
            {
                account = _accounts.FirstOrDefault(a => a.Email == Field(body, "Email") && a.Password == Field(body, "Password"));
                if (account != null)
                {
                    token = Guid.NewGuid().ToString("N");
                    _tokens[token] = account;
                }
            }
            else
            {
                var header = ctx.Request.Headers.Authorization.ToString();
                account = header.StartsWith("Bearer ") ? _tokens.GetValueOrDefault(header.Substring(7)) : null;
            }
        }
        if (account == null)
        {
            ctx.Response.StatusCode = 401;
            return;
        }
        switch (path)
        {
            case "user/login":
                await Program.Json(ctx, new JObject { ["Token"] = token });
                break;
            case "user":
                await Program.Json(ctx, new JObject { ["Address"] = account.Key.GetPublicAddress() });
                break;
            case "user/privatekey":
                await Program.Json(ctx, new JObject { ["PrivateKey"] = account.Key.GetPrivateKey() });
                break;
            case "rpc":
                await Program.Json(ctx, Rpc(account, body));
                break;
            default:
                ctx.Response.StatusCode = 404;
                break;
        }
    }

    JToken Rpc(Account account, JToken request)
    {
        var method = request["method"]?.ToString();
        var p = request["params"] as JArray ?? new JArray();
        if (method == "eth_sign" || method == "personal_sign")
        {
            var message = (method == "eth_sign" ? p[1] : p[0])!.ToString();
            return new JObject
            {
                ["jsonrpc"] = "2.0", ["id"] = request["id"],
                ["result"] = new EthereumMessageSigner().Sign(message.HexToByteArray(), account.Key)
            };
        }
        if (method == "eth_sendTransaction")
        {
            var tx = p[0]!;
            var from = account.Key.GetPublicAddress();
            var raw = new LegacyTransactionSigner().SignTransaction(account.Key.GetPrivateKey(), _chain.ChainId,
                tx["to"]?.ToString() ?? "", Hex(tx["value"]), _chain.Nonce(from),
                tx["gasPrice"] != null ? Hex(tx["gasPrice"]) : new HexBigInteger("0x3b9aca00").Value,
                tx["gas"] != null ? Hex(tx["gas"]) : new HexBigInteger("0x7a120").Value,
                (tx["data"] ?? tx["input"])?.ToString() ?? "");
            request = new JObject { ["jsonrpc"] = "2.0", ["id"] = request["id"], ["method"] = "eth_sendRawTransaction", ["params"] = new JArray(raw.EnsureHexPrefix()) };
        }
        return _chain.Handle(request);
    }

    // PostAsJsonAsync writes the LoginRequest in camelCase.
    static string? Field(JToken body, string name) => (body as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();

    static System.Numerics.BigInteger Hex(JToken? value) => value == null || value.Type == JTokenType.Null ? 0 : Abi.ToBigInteger(value);
}
