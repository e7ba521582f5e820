// Stand-in for the Nethereum.Metamask.Blazor package (Nethereum.UI), written from this project's callers.
using System;
using System.Threading.Tasks;

namespace Nethereum.UI;

public interface IEthereumHostProvider
{
    string SelectedAccount { get; }

    event Func<string, Task> SelectedAccountChanged;

    event Func<int, Task> NetworkChanged;

    Task<bool> CheckProviderAvailabilityAsync();

    Task<bool> CheckProviderConnectedAsync();

    Task<string> EnableProviderAsync();

    Task<string> GetProviderSelectedAccountAsync();

    Task<int> GetProviderSelectedNetworkAsync();

    Task<Web3.Web3> GetWeb3Async();

    Task<string> SignMessageAsync(string message);

    Task SwitchChainAsync(int chainId, string chainName, string currencyName, string currencySymbol, string rpcUrl);

    void ClearAllEvents();
}
