/*
 * Implements the MetaMask interop that Nethereum's host provider calls, and sends wallet actions
 * either to the browser extension through JavaScript or to a server-side back wallet. Plain RPC
 * calls go over HTTP through the named "Rpc" client with a retry policy, and they are refused
 * while AppState reports the wrong network. Transactions and signing check local storage for
 * "backWalletToken" on every call. With a token they are posted with bearer auth to the back
 * wallet's api/rpc; without one they go to MetaMask. Static JS-invokable callbacks forward
 * MetaMask's availability, account and network changes to MetamaskHostProvider.Current.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Nethereum.JsonRpc.Client;
using Nethereum.JsonRpc.Client.RpcMessages;
using Nethereum.Metamask;
using Nethereum.RPC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly.Registry;

namespace Client.Services.BlazorInterop;

public class MetamaskBlazorInterop : IMetamaskInterop
{
    private readonly IJSRuntime _jsRuntime;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IPolicyRegistry<string> _policyRegistry;
    private readonly ILocalStorageService _localStorage;
    private readonly AppState _appState;

    public MetamaskBlazorInterop(IJSRuntime jsRuntime, IHttpClientFactory httpClientFactory, IPolicyRegistry<string> policyRegistry, ILocalStorageService localStorage, AppState appState)
    {
        _jsRuntime = jsRuntime;
        _httpClientFactory = httpClientFactory;
        _policyRegistry = policyRegistry;
        _localStorage = localStorage;
        _appState = appState;
    }
	
	public async ValueTask<string> EnableEthereumAsync()
    {
		// A back-wallet client has no extension to enable, so the account already held in AppState
		// is returned.
		if(_appState.IsBackWalletClient)
		{
			return _appState.CurrentAccountAddress;
		}
		
		return await _jsRuntime.InvokeAsync<string>("NethereumMetamaskInterop.EnableEthereum");
    }
	
	public async ValueTask<bool> CheckMetamaskAvailability()
    {
        return await _jsRuntime.InvokeAsync<bool>("NethereumMetamaskInterop.IsMetamaskAvailable");
    }

    public async ValueTask<bool> CheckAccountConnected()
    {
        return await _jsRuntime.InvokeAsync<bool>("NethereumMetamaskInterop.IsMetamaskConnected");
    }

	public async ValueTask<RpcResponseMessage> SendAsync(RpcRequestMessage rpcRequestMessage)
    {
        // The check runs before anything is serialized or sent, so no RPC traffic leaves while
        // another chain is selected. The thrown error carries NotAcceptable as its status code.
        if (!_appState.RightNetworkUsing)
        {
            throw new HttpRequestException("Wrong network chosen", null, System.Net.HttpStatusCode.NotAcceptable);
        }
		
	    var rpcAsString = JsonConvert.SerializeObject(rpcRequestMessage);
		
		// The policy is looked up by name on each call. It must be registered as "RpcPolicy" with
		// this exact retry-policy type.
		var policy = _policyRegistry.Get<Polly.Retry.AsyncRetryPolicy<HttpResponseMessage>>("RpcPolicy");

        var result = await policy.ExecuteAsync(() =>
        {
            // The client is created inside the delegate, so each retry attempt gets its own
            // client. The null URI sends the request to the client's configured base address.
            var httpClient = _httpClientFactory.CreateClient("Rpc");
            return httpClient.PostAsync((string)null, new StringContent(rpcAsString, Encoding.UTF8, "application/json"));
        });
	    
	   if (result.IsSuccessStatusCode)
       {
           var json = await result.Content.ReadAsStringAsync();
           var responseMessage = JsonConvert.DeserializeObject<RpcResponseMessage>(json);
           // A successful HTTP status can still carry a JSON-RPC error. That error is passed to
           // the shared handler and then rethrown as Nethereum's RpcResponseException.
           if (responseMessage.HasError)
           {
               Shared.Error.HandleJsInteropException(JsonConvert.SerializeObject(responseMessage.Error));
            throw new Nethereum.JsonRpc.Client.RpcResponseException(
                new Nethereum.JsonRpc.Client.RpcError(responseMessage.Error.Code, responseMessage.Error.Message,
                    responseMessage.Error.Data));
        }

        return responseMessage;
	   }
	   else
	   {
		   // A non-success HTTP status surfaces as HttpRequestException, carrying the response's
		   // reason phrase and status code.
		   throw new HttpRequestException(result.ReasonPhrase, null, result.StatusCode);
	   }
	}

	public async ValueTask<RpcResponseMessage> SendTransactionAsync(MetamaskRpcRequestMessage rpcRequestMessage)
	{
	    // The token is reread on every call, so logging in or out of the back wallet takes effect
	    // on the next transaction without rebuilding this service.
	    var token = await _localStorage.GetItemAsStringAsync("backWalletToken");
		if(!string.IsNullOrEmpty(token))
		{
			var httpClient = _httpClientFactory.CreateClient("BackWallet");
			var httpRequest = new HttpRequestMessage(HttpMethod.Post, "api/rpc");
			httpRequest.Content = new StringContent(JsonConvert.SerializeObject(rpcRequestMessage), Encoding.UTF8, "application/json");
			httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

			var result = await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            // On the back-wallet path, a non-success status throws here and the body is never
            // parsed.
            result.EnsureSuccessStatusCode();
            
			var backWalletResult = JsonConvert.DeserializeObject<RpcResponseMessage>(await result.Content.ReadAsStringAsync());
			return backWalletResult;
		}
		
		// MetaMask returns a JSON string, which is parsed into the same response type that the
		// back-wallet path produces.
		var resultString = await _jsRuntime.InvokeAsync<string>("NethereumMetamaskInterop.Request", JsonConvert.SerializeObject(rpcRequestMessage));
		return JsonConvert.DeserializeObject<RpcResponseMessage>(resultString);
	}
	
	public async ValueTask<string> SignAsync(string utf8Hex)
	{
		var token = await _localStorage.GetItemAsStringAsync("backWalletToken");
		if(!string.IsNullOrEmpty(token))
		{
			var httpClient = _httpClientFactory.CreateClient("BackWallet");
			var httpRequest = new HttpRequestMessage(HttpMethod.Post, "api/rpc");
			// Builds an eth_sign request with id 1. Its params are the current account address
			// followed by the hex message.
			httpRequest.Content = new StringContent(JsonConvert.SerializeObject(new RpcRequestMessage(1, ApiMethods.eth_sign.ToString(), _appState.CurrentAccountAddress, utf8Hex)), Encoding.UTF8, "application/json");
			httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

			var result = await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            result.EnsureSuccessStatusCode();
            
			var backWalletResult = JsonConvert.DeserializeObject<RpcResponseMessage>(await result.Content.ReadAsStringAsync());
			return backWalletResult.Result.ToString();
		}
		
        // Any surrounding double quotes are trimmed from the value the JavaScript side returns.
        return (await _jsRuntime.InvokeAsync<string>("NethereumMetamaskInterop.Sign", utf8Hex)).Trim('"');
	}

    public async Task SwitchChainAsync(int chainId, string chainName, string currencyName, string currencySymbol,
        string rpc)
    {
        await _jsRuntime.InvokeVoidAsync("NethereumMetamaskInterop.SwitchChain", chainId, chainName, currencyName, currencySymbol, rpc);
    }
    
    public async Task AddChainAsync(int chainId, string chainName, string currencyName, string currencySymbol,
        string rpc)
    {
        await _jsRuntime.InvokeVoidAsync("NethereumMetamaskInterop.AddChain", chainId,  chainName,  currencyName,  currencySymbol, rpc);
    }

    public async ValueTask<string> GetSelectedAddress()
	{
        return await _jsRuntime.InvokeAsync<string>("NethereumMetamaskInterop.GetSelectedAddress");
	}
    
    public async ValueTask<int> GetSelectedNetwork()
    {
        return await _jsRuntime.InvokeAsync<int>("NethereumMetamaskInterop.GetSelectedNetwork");
    }
    
    /// <summary>
    /// These callbacks are static because JavaScript calls them by name, with no instance. They act
    /// on MetamaskHostProvider.Current.
    /// </summary>
    [JSInvokable]
    public static async Task MetamaskAvailableChanged(bool available)
    {
        await MetamaskHostProvider.Current.ChangeMetamaskAvailableAsync(available);
    }

    [JSInvokable]
    public static async Task SelectedAccountChanged(string selectedAccount)
    {
		await MetamaskHostProvider.Current.ChangeSelectedAccountAsync(selectedAccount);
    }

    [JSInvokable]
    public static async Task SelectedNetworkChanged(string selectedNetwork)
    {
        Console.Write("new network: "+selectedNetwork);
	    // The network arrives as a hex string and is converted to int, so "0x38" becomes 56.
	    await MetamaskHostProvider.Current.ChangeSelectedNetworkAsync(
		    (int)new Nethereum.Hex.HexTypes.HexBigInteger(selectedNetwork).Value);
    }
}
