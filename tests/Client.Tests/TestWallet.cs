/*
 * Answers the components' JS interop calls in process: wallet queries return the configured
 * account and chain id, RPC requests and personal_sign go as JSON-RPC POSTs to the given URL, and
 * storage calls read and write two dictionaries. Every call, known or not, is appended to Calls,
 * which Called searches by identifier. The async overloads finish at once by delegating to Invoke.
 */
using System.Text;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Client.Tests;

/// The browser's JS as the tests see it: a wallet holding one account on the stand-in chain, the browser's
/// storages, and a record of every other call.
public class TestWallet : IJSInProcessRuntime
{
    /// <summary>
    /// Its base address is the RPC URL, and Rpc posts to that address itself.
    /// </summary>
    private readonly HttpClient _rpc;
    /// <summary>
    /// A null Account makes IsMetamaskConnected answer false.
    /// </summary>
    public string Account { get; set; }
    public int ChainId { get; set; }
    /// <summary>
    /// Reported by dimensions.getDimensions; the height is fixed at 800.
    /// </summary>
    public int Width { get; set; } = 1280;
    public Dictionary<string, string> LocalStorage { get; } = new();
    public Dictionary<string, string> SessionStorage { get; } = new();
    public List<(string Identifier, object[] Args)> Calls { get; } = new();

    public TestWallet(string rpcUrl, string account, int chainId)
    {
        _rpc = new HttpClient { BaseAddress = new Uri(rpcUrl) };
        Account = account;
        ChainId = chainId;
    }

    public TValue Invoke<TValue>(string identifier, params object[] args)
    {
        // Recorded before dispatch, so identifiers with no case below are logged too.
        Calls.Add((identifier, args));
        // localStorage.key indexes the dictionary's enumeration order; Sign returns the "result"
        // field of the personal_sign response.
        object result = identifier switch
        {
            "NethereumMetamaskInterop.IsMetamaskAvailable" => true,
            "NethereumMetamaskInterop.IsMetamaskConnected" => Account != null,
            "NethereumMetamaskInterop.EnableEthereum" or "NethereumMetamaskInterop.GetSelectedAddress" => Account,
            "NethereumMetamaskInterop.GetSelectedNetwork" => ChainId,
            "NethereumMetamaskInterop.Request" => Rpc((string) args[0]),
            "NethereumMetamaskInterop.Sign" => JObject.Parse(Rpc(JsonConvert.SerializeObject(new
                { jsonrpc = "2.0", id = 1, method = "personal_sign", @params = new[] { args[0], Account } })))["result"]!.ToString(),
            "NethereumMetamaskInterop.SwitchChain" => SwitchChain((int) args[0]),
            "dimensions.getDimensions" => new Models.BrowserDimension { Width = Width, Height = 800 },
            "localStorage.getItem" => LocalStorage.GetValueOrDefault((string) args[0]),
            "localStorage.setItem" => Set(LocalStorage, args),
            "localStorage.removeItem" => LocalStorage.Remove((string) args[0]),
            "localStorage.key" => LocalStorage.Keys.ElementAtOrDefault(Convert.ToInt32(args[0])),
            "localStorage.length" => LocalStorage.Count,
            "localStorage.clear" => Clear(LocalStorage),
            "sessionStorage.getItem" => SessionStorage.GetValueOrDefault((string) args[0]),
            "sessionStorage.setItem" => Set(SessionStorage, args),
            "sessionStorage.removeItem" => SessionStorage.Remove((string) args[0]),
            _ => null
        };
        // A null result, or a void call, gives default; setItem returns null and lands here.
        if (result == null || typeof(TValue) == typeof(Microsoft.JSInterop.Infrastructure.IJSVoidResult)) return default;
        // A result not already TValue is converted by a JSON round trip, for example the int
        // ChainId into another numeric type.
        return result is TValue value ? value : JsonConvert.DeserializeObject<TValue>(JsonConvert.SerializeObject(result));
    }

    /// <summary>
    /// Null args become an empty array, so the Invoke cases see an array.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) =>
        ValueTask.FromResult(Invoke<TValue>(identifier, args ?? Array.Empty<object>()));

    /// <summary>
    /// The token is not used.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args) =>
        InvokeAsync<TValue>(identifier, args);

    public bool Called(string identifier) => Calls.Any(c => c.Identifier == identifier);

    private string Rpc(string request)
    {
        // Blocks because Invoke is synchronous; the body is returned whatever the HTTP status.
        var response = _rpc.PostAsync("", new StringContent(request, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
        return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
    }

    private object SwitchChain(int chainId)
    {
        // Later GetSelectedNetwork calls report the new chain.
        ChainId = chainId;
        return true;
    }

    // Like the browser's, setItem answers nothing (InvokeVoid reads no value).
    private static object Set(Dictionary<string, string> storage, object[] args)
    {
        // The indexer overwrites an existing key.
        storage[(string) args[0]] = (string) args[1];
        return null;
    }

    private static object Clear(Dictionary<string, string> storage)
    {
        storage.Clear();
        return true;
    }
}
