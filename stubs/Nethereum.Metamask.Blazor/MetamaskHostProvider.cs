// Stand-in for the Nethereum.Metamask.Blazor package (Nethereum.Metamask), written from this project's callers.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.JsonRpc.Client;
using Nethereum.UI;

namespace Nethereum.Metamask;

public class MetamaskHostProvider : IEthereumHostProvider
{
    private readonly IMetamaskInterop _metamaskInterop;
    private readonly Web3.Web3 _web3;

    public MetamaskHostProvider(IMetamaskInterop metamaskInterop, MetamaskInterceptor metamaskInterceptor)
    {
        _metamaskInterop = metamaskInterop;
        var client = new RpcClient(new Uri("http://localhost"), new HttpClient())
        {
            OverridingRequestInterceptor = metamaskInterceptor
        };
        _web3 = new Web3.Web3(client);
        _web3.TransactionManager.UseLegacyAsDefault = true;
        Current = this;
    }

    public static MetamaskHostProvider Current { get; private set; }

    public string SelectedAccount { get; private set; }

    public bool Available { get; private set; }

    public event Func<string, Task> SelectedAccountChanged;

    public event Func<int, Task> NetworkChanged;

    public async Task<bool> CheckProviderAvailabilityAsync()
    {
        Available = await _metamaskInterop.CheckMetamaskAvailability();
        return Available;
    }

    public async Task<bool> CheckProviderConnectedAsync()
    {
        var connected = await _metamaskInterop.CheckAccountConnected();
        if (connected)
        {
            SelectedAccount = await _metamaskInterop.GetSelectedAddress();
        }

        return connected;
    }

    public async Task<string> EnableProviderAsync()
    {
        SelectedAccount = await _metamaskInterop.EnableEthereumAsync();
        return SelectedAccount;
    }

    public async Task<string> GetProviderSelectedAccountAsync()
    {
        SelectedAccount = await _metamaskInterop.GetSelectedAddress();
        return SelectedAccount;
    }

    public async Task<int> GetProviderSelectedNetworkAsync()
    {
        return await _metamaskInterop.GetSelectedNetwork();
    }

    public Task<Web3.Web3> GetWeb3Async()
    {
        return Task.FromResult(_web3);
    }

    public async Task<string> SignMessageAsync(string message)
    {
        return await _metamaskInterop.SignAsync(message.ToHexUTF8());
    }

    public Task SwitchChainAsync(int chainId, string chainName, string currencyName, string currencySymbol, string rpcUrl)
    {
        return _metamaskInterop.SwitchChainAsync(chainId, chainName, currencyName, currencySymbol, rpcUrl);
    }

    public void ClearAllEvents()
    {
        SelectedAccountChanged = null;
        NetworkChanged = null;
    }

    public async Task ChangeSelectedAccountAsync(string selectedAccount)
    {
        SelectedAccount = selectedAccount;
        await RaiseAsync(SelectedAccountChanged, selectedAccount);
    }

    public async Task ChangeSelectedNetworkAsync(int chainId)
    {
        await RaiseAsync(NetworkChanged, chainId);
    }

    /// <summary>
    /// The package also raises its AvailabilityChanged event here; this stub has no such event and
    /// only stores the flag.
    /// </summary>
    public Task ChangeMetamaskAvailableAsync(bool available)
    {
        Available = available;
        return Task.CompletedTask;
    }

    private static async Task RaiseAsync<T>(Func<T, Task> handlers, T value)
    {
        if (handlers == null)
        {
            return;
        }

        foreach (Func<T, Task> handler in handlers.GetInvocationList())
        {
            await handler(value);
        }
    }
}
