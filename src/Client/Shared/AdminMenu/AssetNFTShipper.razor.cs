/*
 * Admin component that lists every marketplace NFT and mints one copy of a chosen asset to a typed
 * wallet address. On initialization it first gets a Web3 instance, then loads the assets while the
 * cascaded Loader waits. The selection property and the address property hold the form state.
 * SendNFTToAddress checks both values before it asks for a mint, using the current gas price and
 * the current account as sender.
 */
using System.Numerics;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Pages;
using Client.Services.NethereumServiceManager;
using Domain.CrimeMarketplace.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.Web3;
using CrimeNFTItemService = Domain.CrimeNFTItem.CrimeNFTItemService;

namespace Client.Shared.AdminMenu;

public partial class AssetNFTShipper : StateDataChangeableBase
{
    /// <summary>
    /// Starts disabled and changes only when the address property is set.
    /// </summary>
    private bool _sendNFTBtnDisable = true;
    /// <summary>
    /// A value of -1 means no asset is selected.
    /// </summary>
    private int _idAssetNFT = -1;
    private Web3 _web3;

    [CascadingParameter] public Client.Shared.Components.Loader.Loader Loader { get; set; }
    private IEnumerable<CrimeNFT> _assets;

    [Inject] private ILogger Logger { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private ServiceManager ServiceManager { get; set; }
    private string _userMetaMaskAddress;

    private string UserMetaMaskAddress
    {
        get => _userMetaMaskAddress;
        set
        {
            _userMetaMaskAddress = value;
            // Any non-empty text enables the button; the address format is checked only when
            // sending.
            _sendNFTBtnDisable = string.IsNullOrEmpty(_userMetaMaskAddress);
        }
    }

    private int IdAssetNFt
    {
        get => _idAssetNFT;
        // Setting the same id again clears the selection: choosing 3 and then 3 gives -1, while
        // choosing 3 and then 5 gives 5.
        set => _idAssetNFT = _idAssetNFT == value ? -1 : value;
    }

    protected override async Task OnInitializedAsync()
    {
        // _web3 must be set here because SendNFTToAddress reads the gas price through it.
        _web3 = await EthereumHostProvider.GetWeb3Async();

        await Loader.WaitFor(Task.Run(async () => _assets = await GetAssets()), true);
    }

    private async Task<IEnumerable<CrimeNFT>> GetAssets()
    {
        var assetNfTs = await ServiceManager.CrimeMarketplaceService.GetAllNftsQueryAsync();
        return assetNfTs.ReturnValue1;
    }
    
    private async Task SendNFTToAddress(int idAssetNFT, string userMetaMaskAddress)
    {
        // Rejects the -1 value that means no asset is selected.
        if (idAssetNFT < 0)
        {
            ToastService.ShowWarning("Please, choose the Asset NFT Below.");
            return;
        }
        
        if (!userMetaMaskAddress.IsAddress())
        {
            ToastService.ShowError("Please, write correct MetaMask address");
            return;
        }

        var id = new BigInteger(idAssetNFT);
        
        Logger.LogInformation("id: " + id);
        Logger.LogInformation("address: " + userMetaMaskAddress);
        
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        
        // Mints an amount of 1 of the selected NFT id to the given address.
        await ServiceManager.CrimeNFTItemService.MintItemRequestAsync(new Domain.CrimeNFTItem.ContractDefinition.MintItemFunction
        {
            NftId = new BigInteger(idAssetNFT),
            Amount = 1,
            MintTo = userMetaMaskAddress,
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice
        });
    }
}
