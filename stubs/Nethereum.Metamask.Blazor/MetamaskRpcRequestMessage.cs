// Stand-in for the Nethereum.Metamask.Blazor package (Nethereum.Metamask), written from this project's callers.
using Nethereum.JsonRpc.Client.RpcMessages;
using Newtonsoft.Json;

namespace Nethereum.Metamask;

public class MetamaskRpcRequestMessage : RpcRequestMessage
{
    public MetamaskRpcRequestMessage(object id, string method, string from, params object[] parameterList)
        : base(id, method, parameterList)
    {
        From = from;
    }

    [JsonProperty("from")]
    public string From { get; set; }
}
