/*
 * Builds authentication headers for a wallet address. It fetches a server nonce for the address,
 * has the Ethereum host provider sign that nonce, and packages the address and signature as
 * headers.
 */
using Client.Services.Http;
using Nethereum.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Services.Nonce;

public class NonceService
{
    private readonly IHttpService _httpService;
    private readonly IEthereumHostProvider _ethereumHostProvider;

    public NonceService(IHttpService httpService, IEthereumHostProvider ethereumHostProvider)
    {
        _httpService = httpService;
        _ethereumHostProvider = ethereumHostProvider;
    }
    public async Task<string> GetSignedNonce(string address)
    {
        // The address is appended to the query without encoding. An empty or null reply aborts
        // with an exception before any signing.
        var nonce = await _httpService.GetAsync("nonce?address=" + address);

        if (string.IsNullOrEmpty(nonce))
        {
            throw new Exception("GetSignedNonce: failed to auth");
        }

        return await _ethereumHostProvider.SignMessageAsync(nonce);
    }
    
    /// <summary>
    /// Each call fetches and signs a new nonce; nothing is cached.
    /// </summary>
    public async Task<IDictionary<string, string>> GetHeader(string address)
    {
        var header = new Dictionary<string, string>()
        {
            { "UserAddress", address },
            { "SignedNonce", await GetSignedNonce(address) }
        };
        return header;
    }
}
