/*
 * Keeps one Nethereum contract service per game contract and builds them from name-to-address
 * maps. Initialize gets three maps from the cache service, lets a few configuration keys override
 * entries, and creates a service only where an address exists. The string indexer then reads each
 * service's address back by contract name. The deployment checks and the Post methods all go
 * through that indexer, so they see whatever Initialize, later property assignments or Reset left
 * behind. The Post methods write one address into a stored map and send the whole map to the HTTP
 * service.
 */
using System.Collections.Generic;
using Client.Services.Http;
using Domain.IERC20;
using Domain.Models.Entities;
using Domain.Models.HttpModels;
using Microsoft.Extensions.Configuration;
using Nethereum.Web3;

namespace Client.Services.NethereumServiceManager;

public class ServiceManager
{
    /// <summary>
    /// Relative URIs that act as cache keys when Initialize loads the address maps and, for the
    /// first two, as targets when the Post methods send them back.
    /// </summary>
    private const string ContractsCurrentUri = "contracts/current";
    private const string ContractsCurrentccashUri = "contracts/ccash/current";
    private const string ContractsNewccashUri = "contracts/ccash/new";

    private readonly ICacheService _cacheService;
    private readonly IHttpService _httpService;
    private readonly IConfiguration _configuration;
    private readonly ILogger<ServiceManager> _logger;

    /// <summary>
    /// Name-to-address maps read from the cache. They start empty so Post can run before
    /// Initialize, and Initialize and Reset replace them with new instances.
    /// </summary>
    private Dictionary<string, string> _currentAddresses = new();
    private Dictionary<string, string> _currentCCashAddresses = new();

    /// <summary>
    /// The contracts that IsEverythingOnSetupDeployed requires. Each entry must match an indexer
    /// name, because an unknown name yields null and fails the check. CrimeCash is checked
    /// separately by IsEverythingDeployed.
    /// </summary>
    private static readonly string[] SetupContracts =
    {
        "Storage", "CrimeGold", "CrimeGoldStaking", "CrimeGoldPresale", "CrimeCashGame", "CrimeCashGamePools",
        "CrimeBankInteraction", "CrimerInfo", "CrimerInfoStorageFactory", "CrimeMarketplace", "AssetManager",
        "NFTAssetManager", "CCashFortuneWheel"
    };

    public ServiceManager(ICacheService cacheService, IHttpService httpService, IConfiguration configuration,
        ILogger<ServiceManager> logger)
    {
        _cacheService = cacheService;
        _httpService = httpService;
        _configuration = configuration;
        _logger = logger;
    }

    public Domain.Storage.StorageService? StorageService { get; set; }
    public Domain.CrimeGold.CrimeGoldService? CrimeGoldService { get; set; }
    public Domain.CrimeGoldStaking.CrimeGoldStakingService? CrimeGoldStakingService { get; set; }
    public Domain.CrimeGoldPresale.CrimeGoldPresaleService? CrimeGoldPresaleService { get; set; }
    public Domain.CrimerInfoStorageFactory.CrimerInfoStorageFactoryService? CrimerInfoStorageFactoryService { get; set; }
    public Domain.CrimeCashGame.CrimeCashGameService? CrimeCashGameService { get; set; }
    /// <summary>
    /// Alias that returns the same instance as CrimeCashGameService, so it follows every assignment
    /// and Reset of that property.
    /// </summary>
    public Domain.CrimeCashGame.CrimeCashGameService? DorteVikGameService => CrimeCashGameService;
    public Domain.CrimeCashGamePools.CrimeCashGamePoolsService? CrimeCashGamePoolsService { get; set; }
    public Domain.CrimeBankInteraction.CrimeBankInteractionService? CrimeBankInteractionService { get; set; }
    public Domain.AssetManager.AssetManagerService? AssetManagerService { get; set; }
    public Domain.CrimeMarketplace.CrimeMarketplaceService? CrimeMarketplaceService { get; set; }
    public Domain.NFTAssetManager.NFTAssetManagerService? NFTAssetManagerService { get; set; }
    public Domain.CrimerInfo.CrimerInfoService? CrimerInfoService { get; set; }
    public Domain.CrimerInfoStorage.CrimerInfoStorageService? CrimerInfoStorageService { get; set; }
    public Domain.CrimeCash.CrimeCashService? CrimeCashService { get; set; }
    public Domain.CrimeCash.CrimeCashService? NewCrimeCashService { get; set; }
    public Domain.CrimeCashPresale.CrimeCashPresaleService? CrimeCashPresaleService { get; set; }
    public Domain.CrimeCashPresale.CrimeCashPresaleService? NewCrimeCashPresaleService { get; set; }
    public Domain.CCashFortuneWheel.CCashFortuneWheelService? CCashFortuneWheelService { get; set; }
    public Domain.CrimeNFTItem.CrimeNFTItemService? CrimeNFTItemService { get; set; }
    public Domain.Multicall.MulticallService? MulticallService { get; set; }

    /// <summary>
    /// Stays (null, 0) until Initialize finds a UsdToken address. After a failed decimals query it
    /// holds the address with 0 decimals.
    /// </summary>
    public (string Address, int Decimals) UsdToken { get; private set; }
    /// <summary>
    /// Initialize replaces both router objects with new ones even when no address is found, which
    /// leaves their Address null.
    /// </summary>
    public ContractAddress SwapRouterAddress { get; private set; } = new();
    public ContractAddress SwapRouterFactoryAddress { get; private set; } = new();
    public UserInfo DefaultUserInfo { get; } = new() { Name = "Crimer", Description = "" };

    /// <summary>
    /// Reads the live address from the built service, so later property assignments show up here
    /// too. Returns null both for an unknown name and for a service that was never built; for
    /// example, this["Multicall"] is null when the cached map had no Multicall entry.
    /// </summary>
    public string? this[string contractName] => contractName switch
    {
        "Storage" => StorageService?.ContractHandler.ContractAddress,
        "CrimeGold" => CrimeGoldService?.ContractHandler.ContractAddress,
        "CrimeGoldStaking" => CrimeGoldStakingService?.ContractHandler.ContractAddress,
        "CrimeGoldPresale" => CrimeGoldPresaleService?.ContractHandler.ContractAddress,
        "CrimeCash" => CrimeCashService?.ContractHandler.ContractAddress,
        "NewCrimeCash" => NewCrimeCashService?.ContractHandler.ContractAddress,
        "CrimeCashPresale" => CrimeCashPresaleService?.ContractHandler.ContractAddress,
        "NewCrimeCashPresale" => NewCrimeCashPresaleService?.ContractHandler.ContractAddress,
        "CrimeCashGame" => CrimeCashGameService?.ContractHandler.ContractAddress,
        "CrimeCashGamePools" => CrimeCashGamePoolsService?.ContractHandler.ContractAddress,
        "CrimeBankInteraction" => CrimeBankInteractionService?.ContractHandler.ContractAddress,
        "CrimerInfo" => CrimerInfoService?.ContractHandler.ContractAddress,
        "CrimerInfoStorage" => CrimerInfoStorageService?.ContractHandler.ContractAddress,
        "CrimerInfoStorageFactory" => CrimerInfoStorageFactoryService?.ContractHandler.ContractAddress,
        "CrimeMarketplace" => CrimeMarketplaceService?.ContractHandler.ContractAddress,
        "AssetManager" => AssetManagerService?.ContractHandler.ContractAddress,
        "NFTAssetManager" => NFTAssetManagerService?.ContractHandler.ContractAddress,
        "CCashFortuneWheel" => CCashFortuneWheelService?.ContractHandler.ContractAddress,
        "CrimeNFTItem" => CrimeNFTItemService?.ContractHandler.ContractAddress,
        "Multicall" => MulticallService?.ContractHandler.ContractAddress,
        _ => null
    };

    /// <summary>
    /// Loads the three address maps first, because the local Address helper reads them. It then
    /// creates each service with the shared web3 instance and finally queries the USD token
    /// decimals on chain. A missing address leaves that service null rather than keeping the
    /// previous one.
    /// </summary>
    public async Task Initialize(Web3 web3, string apiUrl)
    {
        _currentAddresses = await _cacheService.GetCachedAsync<Dictionary<string, string>>(ContractsCurrentUri,
            ServiceConstants.ContractsCurrentCacheExpiration) ?? new Dictionary<string, string>();
        _currentCCashAddresses = await _cacheService.GetCachedAsync<Dictionary<string, string>>(ContractsCurrentccashUri,
            ServiceConstants.ContractsCurrentccashCacheExpiration) ?? new Dictionary<string, string>();
        // The new ccash map lives only in this call: it feeds the two New services and is not kept
        // for the Post methods.
        var newCCashAddresses = await _cacheService.GetCachedAsync<Dictionary<string, string>>(ContractsNewccashUri,
            ServiceConstants.ContractsNewccashCacheExpiration) ?? new Dictionary<string, string>();

        // Configuration wins when a key is given and its value is non-empty; otherwise the map
        // entry is used, and a missing entry gives null. Example: with StorageContractAddress set
        // to value A and the map holding value B for Storage, the result is A; with the setting
        // empty, it is B.
        string Address(Dictionary<string, string> addresses, string name, string? configurationKey = null)
        {
            var configured = configurationKey == null ? null : _configuration[configurationKey];
            return !string.IsNullOrEmpty(configured) ? configured : addresses.GetValueOrDefault(name);
        }

        // Turns a null or empty address into a null service instead of a service bound to no
        // address.
        T? Build<T>(string? address, Func<string, T> create) where T : class =>
            string.IsNullOrEmpty(address) ? null : create(address);

        StorageService = Build(Address(_currentAddresses, "Storage", "StorageContractAddress"), a => new Domain.Storage.StorageService(web3, a));
        CrimeGoldService = Build(Address(_currentAddresses, "CrimeGold", "CrimeGoldContractAddress"), a => new Domain.CrimeGold.CrimeGoldService(web3, a));
        CrimeGoldStakingService = Build(Address(_currentAddresses, "CrimeGoldStaking"), a => new Domain.CrimeGoldStaking.CrimeGoldStakingService(web3, a));
        CrimeGoldPresaleService = Build(Address(_currentAddresses, "CrimeGoldPresale", "CrimeGoldPresaleContractAddress"), a => new Domain.CrimeGoldPresale.CrimeGoldPresaleService(web3, a));
        CrimerInfoStorageFactoryService = Build(Address(_currentAddresses, "CrimerInfoStorageFactory"), a => new Domain.CrimerInfoStorageFactory.CrimerInfoStorageFactoryService(web3, a));
        CrimeCashGameService = Build(Address(_currentAddresses, "CrimeCashGame"), a => new Domain.CrimeCashGame.CrimeCashGameService(web3, a));
        CrimeCashGamePoolsService = Build(Address(_currentAddresses, "CrimeCashGamePools"), a => new Domain.CrimeCashGamePools.CrimeCashGamePoolsService(web3, a));
        CrimeBankInteractionService = Build(Address(_currentAddresses, "CrimeBankInteraction"), a => new Domain.CrimeBankInteraction.CrimeBankInteractionService(web3, a));
        AssetManagerService = Build(Address(_currentAddresses, "AssetManager"), a => new Domain.AssetManager.AssetManagerService(web3, a));
        CrimeMarketplaceService = Build(Address(_currentAddresses, "CrimeMarketplace"), a => new Domain.CrimeMarketplace.CrimeMarketplaceService(web3, a));
        NFTAssetManagerService = Build(Address(_currentAddresses, "NFTAssetManager"), a => new Domain.NFTAssetManager.NFTAssetManagerService(web3, a));
        CrimerInfoService = Build(Address(_currentAddresses, "CrimerInfo"), a => new Domain.CrimerInfo.CrimerInfoService(web3, a));
        CrimerInfoStorageService = Build(Address(_currentAddresses, "CrimerInfoStorage"), a => new Domain.CrimerInfoStorage.CrimerInfoStorageService(web3, a));
        CCashFortuneWheelService = Build(Address(_currentAddresses, "CCashFortuneWheel"), a => new Domain.CCashFortuneWheel.CCashFortuneWheelService(web3, a));
        CrimeNFTItemService = Build(Address(_currentAddresses, "CrimeNFTItem"), a => new Domain.CrimeNFTItem.CrimeNFTItemService(web3, a));
        MulticallService = Build(Address(_currentAddresses, "Multicall"), a => new Domain.Multicall.MulticallService(web3, a));
        // CrimeCash comes from the current ccash map and can be overridden by the
        // CrimeCashTransparentUpgradeableProxy setting.
        CrimeCashService = Build(Address(_currentCCashAddresses, "CrimeCash", "CrimeCashTransparentUpgradeableProxy"), a => new Domain.CrimeCash.CrimeCashService(web3, a));
        CrimeCashPresaleService = Build(Address(_currentCCashAddresses, "CrimeCashPresale"), a => new Domain.CrimeCashPresale.CrimeCashPresaleService(web3, a));
        // These read the same CrimeCash and CrimeCashPresale keys, but from the new ccash map, and
        // the indexer exposes them as NewCrimeCash and NewCrimeCashPresale.
        NewCrimeCashService = Build(Address(newCCashAddresses, "CrimeCash"), a => new Domain.CrimeCash.CrimeCashService(web3, a));
        NewCrimeCashPresaleService = Build(Address(newCCashAddresses, "CrimeCashPresale"), a => new Domain.CrimeCashPresale.CrimeCashPresaleService(web3, a));

        SwapRouterAddress = new ContractAddress { Address = Address(_currentAddresses, "SwapRouter", "SwapRouterAddress") };
        SwapRouterFactoryAddress = new ContractAddress { Address = Address(_currentAddresses, "SwapRouterFactory") };
        var usdTokenAddress = Address(_currentAddresses, "UsdToken");
        // Without a UsdToken address no query is made, and UsdToken keeps its earlier value.
        if (!string.IsNullOrEmpty(usdTokenAddress))
        {
            // ContinueWithException logs a failing decimals call and yields the type's default, so
            // a network error gives 0 decimals instead of aborting Initialize.
            var decimals = await ContinueWithException(() => new IERC20Service(web3, usdTokenAddress).DecimalsQueryAsync());
            UsdToken = (usdTokenAddress, decimals);
        }
    }

    /// <summary>
    /// Runs synchronously inside a completed task. Returns true only when each of the 13 setup
    /// names resolves to a non-empty address through the indexer.
    /// </summary>
    public Task<bool> IsEverythingOnSetupDeployed()
    {
        return Task.FromResult(SetupContracts.All(contract => !string.IsNullOrEmpty(this[contract])));
    }

    /// <summary>
    /// Adds the CrimeCash address to the setup check. The &amp;&amp; skips the CrimeCash lookup
    /// when the setup check already failed.
    /// </summary>
    public async Task<bool> IsEverythingDeployed()
    {
        return await IsEverythingOnSetupDeployed() && !string.IsNullOrEmpty(this["CrimeCash"]);
    }

    /// <summary>
    /// Clears all 20 service properties and both stored maps, so the indexer returns null and both
    /// deployment checks return false until Initialize runs again. UsdToken and the router
    /// addresses are left as they were.
    /// </summary>
    public void Reset()
    {
        StorageService = null;
        CrimeGoldService = null;
        CrimeGoldStakingService = null;
        CrimeGoldPresaleService = null;
        CrimerInfoStorageFactoryService = null;
        CrimeCashGameService = null;
        CrimeCashGamePoolsService = null;
        CrimeBankInteractionService = null;
        AssetManagerService = null;
        CrimeMarketplaceService = null;
        NFTAssetManagerService = null;
        CrimerInfoService = null;
        CrimerInfoStorageService = null;
        CrimeCashService = null;
        NewCrimeCashService = null;
        CrimeCashPresaleService = null;
        NewCrimeCashPresaleService = null;
        CCashFortuneWheelService = null;
        CrimeNFTItemService = null;
        MulticallService = null;
        _currentAddresses = new Dictionary<string, string>();
        _currentCCashAddresses = new Dictionary<string, string>();
    }

    /// <summary>
    /// Copies the contract's current address from the indexer into the current map, then posts the
    /// whole map, not just that entry. Example: Post("CrimeGold", ...) after Initialize sends the
    /// CrimeGold entry plus every key loaded from the cache, such as SwapRouter. The map keeps the
    /// new entry even if the post fails.
    /// </summary>
    public Task Post(string contract, string apiUrl, string apiKey)
    {
        _currentAddresses[contract] = this[contract];
        return _httpService.PostAsync(ContractsCurrentUri, apiKey, _currentAddresses);
    }

    /// <summary>
    /// Same flow as Post, but for the current ccash map and its URI.
    /// </summary>
    public Task PostCCashAddresses(string contract, string apiUrl, string apiKey)
    {
        _currentCCashAddresses[contract] = this[contract];
        return _httpService.PostAsync(ContractsCurrentccashUri, apiKey, _currentCCashAddresses);
    }

    /// <summary>
    /// Catches every exception from the awaited call, logs only its message as an error, and
    /// returns default(T), which is null for reference types and zero for numbers. A null or zero
    /// result may therefore mean the call failed.
    /// </summary>
    public async Task<T> ContinueWithException<T>(Func<Task<T>> func)
    {
        try
        {
            return await func();
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return default;
        }
    }
}
