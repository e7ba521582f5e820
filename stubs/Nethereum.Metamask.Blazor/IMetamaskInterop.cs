// Stand-in for the Nethereum.Metamask.Blazor package (Nethereum.Metamask), written from this project's callers.
using System.Threading.Tasks;
using Nethereum.JsonRpc.Client.RpcMessages;

namespace Nethereum.Metamask;

public interface IMetamaskInterop
{
    ValueTask<string> EnableEthereumAsync();

    ValueTask<bool> CheckMetamaskAvailability();

    ValueTask<bool> CheckAccountConnected();

    ValueTask<RpcResponseMessage> SendAsync(RpcRequestMessage rpcRequestMessage);

    ValueTask<RpcResponseMessage> SendTransactionAsync(MetamaskRpcRequestMessage rpcRequestMessage);

    ValueTask<string> SignAsync(string utf8Hex);

    Task SwitchChainAsync(int chainId, string chainName, string currencyName, string currencySymbol, string rpc);

    Task AddChainAsync(int chainId, string chainName, string currencyName, string currencySymbol, string rpc);

    ValueTask<string> GetSelectedAddress();

    ValueTask<int> GetSelectedNetwork();
}
