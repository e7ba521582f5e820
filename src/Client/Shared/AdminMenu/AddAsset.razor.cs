/*
 * Admin form component that registers a game asset through the asset manager contract, then posts
 * its image and metadata record to the HTTP API, and can also seed the default asset set.
 * Initialize reads the API URL from configuration, the API key from local storage and a Web3
 * instance from the MetaMask host provider, and the later calls depend on these. Posting checks
 * the type and name, takes the next index from the API's asset list, scales the cost to a
 * two-decimal integer and sends the contract transaction before uploading. The cascading Loader
 * shows its overlay while this work is awaited.
 */
using System.Collections.Concurrent;
using System.Numerics;
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.AssetManager.ContractDefinition;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nethereum.Web3;

namespace Client.Shared.AdminMenu;

using Asset = Domain.Models.Entities.Asset;

public partial class AddAsset: StateDataChangeableBase
{
    //
    // ==================
    // INJECTED FIELDS ==
    // ==================
    //
    [Inject]
    private ISyncLocalStorageService LocalStorage { get; set; } = null!;

    [Inject]
    private IToastService ToastService { get; set; } = null!;

    [Inject]
    private ILogger<AddAsset> Logger { get; set; } = null!;

    [Inject]
    private IEthereumHostProvider MetamaskHostProvider { get; set; } = null!;

    [Inject]
    private Services.NethereumServiceManager.ServiceManager ServiceManager { get; set; } = null!;

    [Inject]
    private IConfiguration Configuration { get; set; } = null!;

    [Inject]
    private IHttpService Http { get; set; } = null!;
    
    //
    // ==================
    // PRIVATE FIELDS ===
    // ===================
    //
    
    private string _type = "1";
    private string _imageMessage = "";
    private string _apiUrl = null!;
    private string _apiKey = null!;

    /// <summary>
    /// Stays false unless Initialize's contract query runs, or until AddDefaultAssets stores its
    /// result.
    /// </summary>
    private bool _defaultAssetsAdded;
    
    /// <summary>
    /// Set while a post is in progress and cleared in OnPostAssetBtnClick's finally block, even
    /// after a validation warning returns early.
    /// </summary>
    private bool _isPostAssetBtnDisabled;
    private bool _isAddDefaultAssetsBtnDisabled;
    private string? _name = null;
    private long _power;
    /// <summary>
    /// Cost in whole units; PostAsset multiplies it by 10^2, so 15 becomes 1500.
    /// </summary>
    private long _cost;
    /// <summary>
    /// Uploaded as the asset's image, but only for types 1 and 2.
    /// </summary>
    private IBrowserFile _file = null!;
    private Web3 _web3 = null!;
    
    //
    // ===================
    // CASCADING FIELDS ==
    // ===================
    //

    [CascadingParameter]
    public Error Error { get; set; } = null!;

    [CascadingParameter]
    public Loader Loader { get; set; } = null!;
    
    //
    // ===================
    // PUBLIC FIELD =======
    // ===================
    //
    
    private string Type
    {
        get => _type;
        // StateHasChanged makes anything rendered from the type refresh as soon as the selection
        // changes.
        set
        {
            _type = value;
            StateHasChanged();
        }
    }
    
    //
    // ================
    // LIFE CYCLE =====
    // ================
    //

    protected override Task OnInitializedAsync()
    {
        // The overlay stays up until Initialize finishes, and any exception is rethrown to the
        // caller.
        return Loader.WaitFor(Initialize());
    }

    private async Task Initialize()
    {
        _apiUrl = Configuration["apiUrl"];
        _apiKey = LocalStorage.GetItem<string?>("apiKey");
        _web3 = await MetamaskHostProvider.GetWeb3Async();
        
        // Without a deployed contract or an asset manager service the query is skipped.
        if(AppState.IsEverythingDeployed && ServiceManager.AssetManagerService is not null)
        {
            _defaultAssetsAdded = await ServiceManager.AssetManagerService
                .IsDefaultAssetsAddedQueryAsync();
        }
    }
    
    //
    // =============
    // EVENT METHODS
    // ===============
    //
    private async Task OnPostAssetBtnClick()
    {
        try
        {
            _isPostAssetBtnDisabled = true;
            
            // Type is bound as text, so non-numeric input makes the parse fail and the method
            // stops with a warning.
            var isCorrectParsed = ulong.TryParse(Type, out var typeAsUlong);
            var trimmedName = _name?.Trim();
            
            if (!isCorrectParsed)
            {
                ToastService.ShowWarning("Asset type is invalid");
                return;
            }
            if(string.IsNullOrEmpty(trimmedName) || string.IsNullOrWhiteSpace(trimmedName))
            {
                ToastService.ShowWarning("Name cannot be empty");
                return;
            }
            // The Loader shows its overlay for the whole post, and any exception it rethrows
            // reaches the catch below.
            await Loader.WaitFor(PostAsset(typeAsUlong, (ulong)_power, trimmedName));
        }
        catch (Exception e)
        {
            Error.ProcessError(e);
        }
        finally
        {
            _isPostAssetBtnDisabled = false;
        }
    }

    private async Task PostAsset(ulong type, ulong power, string name)
    {
        // Must match the Decimals value sent by AddDefaultAssetsFunction so that costs use one
        // scale.
        var precision = 2;
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        // Gives a hex string, e.g. 15 → 1500 → "0x5dc"; the string is stored on the record and
        // parsed back into a number for the contract message.
        var cost = new HexBigInteger( _cost * BigInteger.Pow(10, precision)).HexValue;
        // The index is fetched first so that the contract call, the image file name and the API
        // record all use the same value.
        var index = await GetLastIndex(type);
        
        var asset = new Asset
        {
            Name = name,
            Index = index,
            Type = (long)type,
            Power = (long)power,
            Cost = cost
        };

        var message = new AddAssetToGameFunction
        {
            Type   = (byte)type,
            Index  = index,
            Value  = power,
            Cost   = new HexBigInteger(cost).Value,
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice,
        };

        // Only types 1 and 2 go to the contract and get an image; other types post just the
        // metadata record.
        if (type is 1 or 2)
        {
            // When the service is null the transaction is skipped, but the image and record are
            // still posted.
            if (ServiceManager.AssetManagerService is not null)
            {
                var receipt = await ServiceManager.AssetManagerService
                    .AddAssetToGameRequestAndWaitForReceiptAsync(message);
                // HasErrors returns a nullable bool, so this matches only a non-null true; in that
                // case nothing is uploaded and no toast is shown.
                if (receipt.HasErrors() is not null and true)
                {
                    return;
                }

                var decodedReceipt = receipt.DecodeAllEvents<AddAssetToGameEventDTO>();
                foreach (var e in decodedReceipt.Select(e => e.Event))
                {
                    Logger.LogInformation("Asset created");
                    Logger.LogInformation($"Type: {e.AssetType.ToString()}");
                    Logger.LogInformation($"Index: {e.AssetIndex.ToString()}");
                    Logger.LogInformation($"Value: {e.AssetValue.ToString()}");
                    Logger.LogInformation($"Cost: {e.AssetCost.ToString()}");
                }
            }
            
            var body = new Dictionary<string, string>
            {
                {"Authorization", $"{_apiKey}"}
            };
            // The file name comes from type and index, e.g. type 1, index 4 gives
            // "images/1-4.png".
            var response = await Http.PostAsync($"images/{type}-{index}.png", _file,
                body);
            
            // A null response counts as a failure and stops before the metadata record is posted.
            if (response is null)
            {
                ToastService.ShowError("Failed to add image");
                return;
            }
        }
        
        var assetBody = new Dictionary<string, string>
        {
            {"Authorization", $"{_apiKey}"}
        };
        var assetResponse = await Http.PostAsync("assets", asset, assetBody);
        
        if (assetResponse is null)
        {
            ToastService.ShowError("Failed to add info");
            return;
        }
        ToastService.ShowSuccess("Asset created");
    }

    private async Task<long> GetLastIndex(ulong type)
    {
        var body = new Dictionary<string, string>
        {
            {"Authorization", $"{_apiKey}"}
        };
        // With no list the result is 0; with no assets of this type it is 1; otherwise it is the
        // Index of the last asset in the returned order plus one, e.g. indexes 1, 2, 5 give 6.
        var assets =  await Http.GetAsync<IEnumerable<Asset>>("assets", body);
        if(assets is null)
        {
            return 0;
        }

        var assetsArray = assets
            .Where(a => a.Type == (long)type).ToArray();
        return assetsArray.Any() 
            ? assetsArray.Last().Index + 1 
            : 1;
    }

    private async Task AddDefaultAssets()
    {
        _isAddDefaultAssetsBtnDisabled = true;
            // The result from AddDefaultAssetsFunction overwrites the flag, and StateHasChanged
            // re-renders after the await.
            _defaultAssetsAdded = await Loader
            .WaitFor(AddDefaultAssetsFunction());
            StateHasChanged();
    }

    private async Task<bool> AddDefaultAssetsFunction()
    {
        try
        {
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
            _isAddDefaultAssetsBtnDisabled = true;

            // The two decimals match the precision that PostAsset uses to scale costs.
            var message = new AddDefaultAssetsFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                Decimals = 2,
                GasPrice = gasPrice
            };
            
            // With no service the contract call is skipped, but the HTTP seeding requests still
            // run.
            if (ServiceManager.AssetManagerService is not null)
            {
                await ServiceManager.AssetManagerService
                    .AddDefaultAssetsRequestAndWaitForReceiptAsync(message);   
            }

            var body = new Dictionary<string, string>
            {
                {"Authorization", $"{_apiKey}"}
            };
            // A null response is turned into a FormatException so that it lands in the first catch
            // as a toast instead of going to the Error component.
            var imagesResponse = await Http.PostAsync<string>($"images/assets/default", null, body);
            if(imagesResponse is null)
            {
                throw new FormatException();
            }
            var assetsResponse = await Http.PostAsync<string>($"assets/default", null, body);
            if(assetsResponse is null)
            {
                throw new FormatException();
            }
            
            _defaultAssetsAdded = true;
            ToastService.ShowSuccess("Default assets successfully added");
        }
        catch (FormatException e)
        {
            ToastService.ShowError($"Failed to add default assets: {e}");
            return false;
        }
        catch (Exception e)
        {
            // Any other failure goes to the cascading Error handler, and false is stored as the
            // added flag.
            Error.ProcessError(e);
            return false;
        }

        ToastService.ShowSuccess("Default assets successfully added");
        return true;
    }
}
