// Stand-in for the game's HTTP API (apiUrl): seeded JSON from data/api.json, stored bodies, nonce and admin-key checks.
// A seeded POST/PUT reply may be a list of {"when": {field: value}, "reply": ...} chosen by the request body (no "when": default).
// Every POST/PUT/DELETE is listed, in order, by Requests().
using System.Text;
using Nethereum.Signer;
using Newtonsoft.Json.Linq;

namespace GameHost;

public class GameApi
{
    record Stored(byte[] Body, string ContentType);

    readonly object _lock = new();
    readonly Dictionary<string, Stored> _store = new();
    readonly Dictionary<string, JToken> _replies = new();
    readonly Dictionary<string, string> _nonces = new(StringComparer.OrdinalIgnoreCase);
    readonly List<JObject> _requests = new();
    readonly string _adminApiKey;

    public GameApi(JObject seed, string adminApiKey)
    {
        _adminApiKey = adminApiKey;
        foreach (var (key, value) in (JObject)seed["get"]!) _store[Key(key)] = FromJson(value!);
        foreach (var (key, value) in (JObject)seed["post"]!) _replies[Key(key)] = value!;
    }

    static string Key(string pathAndQuery) => pathAndQuery.Trim('/').ToLowerInvariant();

    static Stored FromJson(JToken value) => value.Type == JTokenType.String
        ? new(Encoding.UTF8.GetBytes(value.ToString()), "text/plain")
        : new(Encoding.UTF8.GetBytes(value.ToString(Newtonsoft.Json.Formatting.None)), "application/json");

    public async Task Handle(HttpContext ctx)
    {
        var request = ctx.Request;
        var path = Key(ctx.Request.RouteValues["path"]?.ToString() ?? "");
        var full = path + request.QueryString.Value?.ToLowerInvariant();

        if (path == "nonce" && HttpMethods.IsGet(request.Method))
        {
            var nonce = Random.Shared.NextInt64(100_000_000, 999_999_999).ToString();
            lock (_lock) _nonces[request.Query["address"].ToString()] = nonce;
            await Write(ctx, new Stored(Encoding.UTF8.GetBytes(nonce), "text/plain"));
            return;
        }
        if (request.Headers.ContainsKey("UserAddress") || request.Headers.ContainsKey("SignedNonce"))
        {
            var address = request.Headers["UserAddress"].ToString();
            string? nonce;
            lock (_lock) nonce = _nonces.GetValueOrDefault(address);
            if (nonce == null || !SignedBy(nonce, request.Headers["SignedNonce"].ToString(), address))
            {
                ctx.Response.StatusCode = 401;
                return;
            }
        }
        var authorized = request.Headers.Authorization.ToString() == _adminApiKey;
        if ((request.Headers.ContainsKey("Authorization") || path == "contracts/validate") && !authorized)
        {
            ctx.Response.StatusCode = 401;
            return;
        }

        if (!HttpMethods.IsGet(request.Method))
        {
            request.EnableBuffering();
            var text = await new StreamReader(request.Body, leaveOpen: true).ReadToEndAsync();
            request.Body.Position = 0;
            lock (_lock)
                _requests.Add(new JObject
                {
                    ["method"] = request.Method, ["path"] = ctx.Request.RouteValues["path"]?.ToString(),
                    ["userAddress"] = request.Headers["UserAddress"].ToString(), ["body"] = ParseOrText(text)
                });
        }

        if (HttpMethods.IsGet(request.Method))
        {
            Stored? stored;
            lock (_lock) stored = _store.GetValueOrDefault(full) ?? _store.GetValueOrDefault(path);
            if (stored == null && System.Text.RegularExpressions.Regex.IsMatch(path, @"^clans/\d+$")) stored = FromJson(new JArray()); // a clan without members
            if (stored == null) ctx.Response.StatusCode = 404;
            else await Write(ctx, stored);
        }
        else if (HttpMethods.IsPost(request.Method) || HttpMethods.IsPut(request.Method))
        {
            var body = await ReadBody(request);
            JToken reply;
            lock (_lock)
            {
                if (body != null) Store(path, full, body, request.Query);
                reply = _replies.GetValueOrDefault(full) ?? _replies.GetValueOrDefault(path) ?? new JObject { ["result"] = true };
                if (reply is JArray cases && cases.Count > 0 && cases.All(c => c is JObject o && o.ContainsKey("reply")))
                    reply = cases.FirstOrDefault(c => c["when"] is not JObject when || When(when, body))?["reply"] ?? new JObject { ["result"] = true };
            }
            await Write(ctx, FromJson(reply));
        }
        else if (HttpMethods.IsDelete(request.Method))
        {
            lock (_lock)
                foreach (var key in _store.Keys.Where(k => k == path || k.StartsWith(path + "/") || k.StartsWith(path + "?")).ToList())
                    _store.Remove(key);
            await Write(ctx, FromJson(new JObject { ["result"] = true }));
        }
        else ctx.Response.StatusCode = 405;
    }

    // A write kept where the client reads it: the profile (userinfo?id=&name=&desc=) at userinfo/{id} and in the userinfo list,
    // an avatar (images/user/{acc}.jpeg) at images/{acc}.jpeg, the referral stage (posted to the stage list) at referralstages/current.
    // An item written to a list is added to it, in place of the item with its ContractId; anything else is kept at its path.
    void Store(string path, string full, Stored body, IQueryCollection query)
    {
        if (path == "userinfo" && query.ContainsKey("id"))
        {
            body = FromJson(new JObject { ["Name"] = query["name"].ToString(), ["Description"] = query["desc"].ToString(), ["ContractId"] = query["id"].ToString() });
            _store[Key("userinfo/" + query["id"])] = body;
        }
        if (path.StartsWith("images/user/")) path = full = "images/" + path["images/user/".Length..];
        if (path == "referralstages") path = full = "referralstages/current";
        if (_store.GetValueOrDefault(path) is { } stored && Parse(stored) is JArray list && Parse(body) is JObject item)
        {
            var id = item.GetValue("ContractId", StringComparison.OrdinalIgnoreCase)?.ToString();
            list.Where(i => id != null && string.Equals(i["ContractId"]?.ToString(), id, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(i => i.Remove());
            list.Add(item);
            _store[path] = FromJson(list);
        }
        else _store[full] = body;
    }

    static JToken? Parse(Stored stored) =>
        stored.ContentType.StartsWith("application/json") ? ParseOrText(Encoding.UTF8.GetString(stored.Body)) : null;

    public JArray Requests()
    {
        lock (_lock) return new JArray(_requests.Select(r => r.DeepClone()));
    }

    static JToken? ParseOrText(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        try { return JToken.Parse(text); }
        catch { return text; }
    }

    static bool When(JObject when, Stored? body)
    {
        var fields = body == null ? null : ParseOrText(Encoding.UTF8.GetString(body.Body)) as JObject;
        return fields != null && when.Properties().All(w =>
            string.Equals(fields.GetValue(w.Name, StringComparison.OrdinalIgnoreCase)?.ToString(), w.Value.ToString(), StringComparison.OrdinalIgnoreCase));
    }

    static bool SignedBy(string nonce, string signature, string address)
    {
        try { return string.Equals(new EthereumMessageSigner().EncodeUTF8AndEcRecover(nonce, signature), address, StringComparison.OrdinalIgnoreCase); }
        catch { return false; }
    }

    // The body as sent; an uploaded file as itself; a body-less call with a query string stores its query parameters,
    // one without stores true (a switch turned on, as adminPayments/join; DELETE turns it off).
    static async Task<Stored?> ReadBody(HttpRequest request)
    {
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            if (form.Files.Count == 0) return null;
            using var memory = new MemoryStream();
            await form.Files[0].CopyToAsync(memory);
            return new Stored(memory.ToArray(), form.Files[0].ContentType ?? "application/octet-stream");
        }
        using var buffer = new MemoryStream();
        await request.Body.CopyToAsync(buffer);
        if (buffer.Length > 0 && Encoding.UTF8.GetString(buffer.ToArray()).Trim() is not ("" or "null"))
            return new Stored(buffer.ToArray(), request.ContentType ?? "application/json");
        if (request.Query.Count == 0) return FromJson("true");
        return FromJson(new JObject(request.Query.Select(q => new JProperty(q.Key, q.Value.ToString()))));
    }

    static Task Write(HttpContext ctx, Stored stored)
    {
        ctx.Response.ContentType = stored.ContentType;
        return ctx.Response.Body.WriteAsync(stored.Body).AsTask();
    }
}
