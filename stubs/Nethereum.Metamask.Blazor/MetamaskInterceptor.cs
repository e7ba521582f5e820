// Stand-in for the Nethereum.Metamask.Blazor package (Nethereum.Metamask), written from this project's callers.
using System;
using System.Linq;
using System.Threading.Tasks;
using Nethereum.JsonRpc.Client;
using Nethereum.JsonRpc.Client.RpcMessages;
using Nethereum.RPC.Eth.DTOs;
using Newtonsoft.Json;

namespace Nethereum.Metamask;

public class MetamaskInterceptor : RequestInterceptor
{
    private static readonly string[] WalletMethods = { "eth_sendTransaction", "eth_sign", "personal_sign", "eth_signTypedData_v4" };

    private static readonly JsonSerializerSettings ResultSettings = DefaultJsonSerializerSettingsFactory.BuildDefaultJsonSerializerSettings();

    private readonly IMetamaskInterop _metamaskInterop;

    public MetamaskInterceptor(IMetamaskInterop metamaskInterop)
    {
        _metamaskInterop = metamaskInterop;
    }

    public override async Task<object> InterceptSendRequestAsync<T>(
        Func<RpcRequest, string, Task<T>> interceptedSendRequestAsync, RpcRequest request, string route = null)
    {
        return await SendAsync<T>(request.Id, request.Method, request.RawParameters);
    }

    public override async Task<object> InterceptSendRequestAsync<T>(
        Func<string, string, object[], Task<T>> interceptedSendRequestAsync, string method, string route = null,
        params object[] paramList)
    {
        return await SendAsync<T>(1, method, paramList);
    }

    private async Task<T> SendAsync<T>(object id, string method, object[] parameters)
    {
        var from = MetamaskHostProvider.Current?.SelectedAccount;
        if (parameters?.FirstOrDefault() is CallInput { From: null } input)
        {
            input.From = from;
        }

        var response = WalletMethods.Contains(method)
            ? await _metamaskInterop.SendTransactionAsync(new MetamaskRpcRequestMessage(id, method, from, parameters))
            : await _metamaskInterop.SendAsync(new RpcRequestMessage(id, method, parameters));

        if (response.HasError)
        {
            throw new RpcResponseException(new Nethereum.JsonRpc.Client.RpcError(response.Error.Code, response.Error.Message, response.Error.Data));
        }

        return response.GetResult<T>(true, ResultSettings);
    }
}
