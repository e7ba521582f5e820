/*
 * Drives the admin setup screen that wires the game's smart contracts together and edits
 * server-side game settings. Initialize loads the admin-payment flags, maintenance mode, referral
 * stages and known contract addresses, then RecalculateSteps builds an ordered map from step name
 * to action and marks each step done (true) or pending (null) from the addresses ServiceManager
 * already holds. Setup walks the pending steps in order, deploying or attaching each contract
 * through Nethereum, posting its address to the API and stopping at the first step that yields no
 * address. OnAppStateChange clears both maps and rebuilds them whenever setup is not yet fully
 * deployed.
 */
namespace Client.Shared.AdminMenu;

using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Services.WalletService;
using Microsoft.AspNetCore.WebUtilities;
using Domain.CrimeCashGame;
using Domain.CrimeCashGame.ContractDefinition;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts.ContractHandlers;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.Signer;
using Nethereum.UI;
using Nethereum.Web3;
using Domain.Models.HttpModels;
using Client.Shared;
using Client.Shared.Components.Loader;
using Client.Pages;

public partial class SetupGame : StateDataChangeableBase
{
    [Inject] private ICacheService Cache { get; set; }

    [Inject] private ISyncLocalStorageService LocalStorage { get; set; }

    [Inject] private IWalletService WalletService { get; set; }

    [Inject] private IToastService ToastService { get; set; }

    [Inject] private NavigationManager NavManager { get; set; }

    [Inject] private ILogger Logger { get; set; }

    [Inject] private IHttpService Http { get; set; }

    [Inject] private ServiceManager ServiceManager { get; set; }

    [Inject] private IConfiguration Configuration { get; set; }

    [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

    /// <summary>
    /// Backing value for StageNumber; always written through the setter so it stays clamped and in
    /// step with _currentStage.
    /// </summary>
    private int _stageNumber = 1;

    /// <summary>
    /// Contract names used three ways: as keys into ServiceManager's address indexer, as keys in
    /// _deployment, and as the list of steps whose resulting address Setup posts to the API.
    /// </summary>
    private List<string> _contracts = new()
    {
        "Storage", "CrimeGold", "CrimeGoldStaking", "CrimeGoldPresale", "CrimeCashGame", "CrimeCashGamePools",
        "CrimeBankInteraction", "CrimerInfo", "CrimerInfoStorageFactory", "CrimeMarketplace", "AssetManager",
        "NFTAssetManager", "CCashFortuneWheel"
    };

    /// <summary>
    /// Step name to the action that performs it. Keys are inserted in dependency order, and Setup
    /// relies on the dictionary enumerating them in that order.
    /// </summary>
    Dictionary<string, Func<Task>> _steps = new();

    /// <summary>
    /// Per-step status shown by the UI: null means pending or reset after a failure, false means
    /// running now, true means done.
    /// </summary>
    Dictionary<string, bool?> _deployment = new();

    private bool _notValidApiKey = true;

    private Web3 _web3;
    private string _apiUrl;
    private string _apiKey;

    private string StorageAddress { get; set; }
    private string CrimegoldAddress { get; set; }
    private string CrimeGoldPresaleAddress { get; set; }

    private bool _mintCgoldToOwnerAmount;

    private const string ZeroAddress = "0x0000000000000000000000000000000000000000";

    [CascadingParameter]
    public Error Error { get; set; }

    [CascadingParameter]
    public Loader Loader { get; set; }

    /// <summary>
    /// Clamps into 1.._stages.Count and updates _currentStage to match. For example, with 5 stages,
    /// 0 becomes 1 and 7 becomes 5. _stages must be loaded and non-empty before any assignment,
    /// because the setter indexes it.
    /// </summary>
    private int StageNumber
    {
        get => _stageNumber;
        set
        {
            var temp = value;
            if (value < 1) temp = 1;
            else if (value > _stages.Count) temp = _stages.Count;
            _stageNumber = temp;

            // Stage numbers are 1-based, so stage 3 is _stages[2].
            _currentStage = _stages[temp - 1];
        }
    }

    private List<ReferralStage> _stages;
    private ReferralStage _currentStage;
    private bool _isChangeCurrentStageButtonDisabled;
    private bool _deployFinished = false;
    private bool _isDeploymentInProgress = false;
    private bool _isComponentLoading = false;
    private bool _isMintCGoldToOwnerButtonDisabled = false;
    private bool _maintenanceMode = false;
    private Domain.UniswapV2Router02.UniswapV2Router02Service _swapRouter;
    private Domain.IUniswapV2Factory.IUniswapV2FactoryService _swapFactory;
    private bool _doesAdminPayForCrimerJoin;
    private bool _doesAdminPayForReferralClicks;

    /// <summary>
    /// Runs the whole initialization under the shared Loader so the page shows a loading state
    /// until the data and the Web3 connection are ready.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Loader.WaitFor(Initialize(), true);
    }

    private async Task Initialize()
    {
        try
        {
            _isComponentLoading = true;

            _apiKey = LocalStorage.GetItem<string>("apiKey");
            // Convert.ToBoolean(string) accepts "True" or "false" in any case and returns false
            // for a null response. Any other text throws a FormatException, which the catch below
            // logs and rethrows.
            _doesAdminPayForCrimerJoin = Convert.ToBoolean(await Http.GetAsync<string>("adminPayments/join"));
            _doesAdminPayForReferralClicks = Convert.ToBoolean(await Http.GetAsync<string>("adminPayments/referral"));

            // The Web3 instance comes from the MetaMask host provider, so every later deployment
            // and transaction is signed through the connected wallet.
            _web3 = await this.MetamaskHostProvider.GetWeb3Async();

            // A null cache result leaves maintenance mode at its default of false.
            var maintenanceCache = await Cache.GetCachedAsync<BooleanResponse>("game/maintenance",
                ServiceConstants.GameMaintenanceCacheExpiration);
            if (maintenanceCache != null) _maintenanceMode = maintenanceCache.Result;

            // The stages list must be assigned before StageNumber, because the setter indexes
            // _stages. When the current-stage request returns null, StageNumber keeps its initial
            // value and _currentStage stays unset.
            _stages = await Http.GetAsync<List<ReferralStage>>("referralstages");
            var stageNumber = await Http.GetAsync<IntegerResponse>("referralstages/current");
            if (stageNumber != null) StageNumber = stageNumber.Result;

            // A configured address wins. Otherwise the address ServiceManager already knows is
            // used. An empty value in both places ends as null, which the Storage step later
            // rejects with a warning.
            StorageAddress = string.IsNullOrEmpty(Configuration["StorageContractAddress"]) ?
                (string.IsNullOrEmpty(ServiceManager["Storage"]) ? null : ServiceManager["Storage"]) :
                Configuration["StorageContractAddress"];

            CrimegoldAddress = string.IsNullOrEmpty(Configuration["CrimeGoldContractAddress"]) ?
                (string.IsNullOrEmpty(ServiceManager["CrimeGold"]) ? null : ServiceManager["CrimeGold"]) :
                Configuration["CrimeGoldContractAddress"];

            CrimeGoldPresaleAddress = string.IsNullOrEmpty(Configuration["CrimeGoldPresaleContractAddress"]) ?
                (string.IsNullOrEmpty(ServiceManager["CrimeGoldPresale"]) ? null : ServiceManager["CrimeGoldPresale"]) :
                Configuration["CrimeGoldPresaleContractAddress"];

            // This runs last because the step actions capture _web3 and the three addresses
            // resolved above.
            await RecalculateSteps();
        }
        catch (Exception e)
        {
            Logger.LogError("Error occured while initializing 'Setup Game' component");
            // The error is rethrown after logging so the Loader and the Blazor lifecycle still see
            // the failure.
            throw e;
        }
        finally
        {
            // The loading flag is cleared whether initialization succeeds or throws.
            _isComponentLoading = false;
        }
    }

    /// <summary>
    /// Sends the already clamped StageNumber to the API as the new current referral stage,
    /// authorized with the stored API key.
    /// </summary>
    private Task ChangeCurrentStage()
    {
        return Http.PostAsync<IntegerResponse>("referralstages", new IntegerResponse
        {
            Result = StageNumber
        }, new Dictionary<string, string>
        {
            {"Authorization", _apiKey}
        });
    }

    private async Task SwitchAdminPayForReferralsClicks()
    {
        // The DELETE or POST is chosen from the current local flag: an active payment is removed
        // and an inactive one is created.
        if (_doesAdminPayForReferralClicks)
        {
            await Loader.WaitFor(Http.DeleteAsync<string>("adminPayments/referral", _apiKey), true);
        }
        else
        {
            await Loader.WaitFor(Http.PostAsync<string>("adminPayments/referral", _apiKey), true);
        }

        // The flag flips only after the request completes. If the request throws, this line is
        // skipped, so the UI keeps the old value.
        _doesAdminPayForReferralClicks = !_doesAdminPayForReferralClicks;

        StateHasChanged();
    }

    private async Task SwitchAdminPayForCrimersJoin()
    {
        if (_doesAdminPayForCrimerJoin)
        {
            await Loader.WaitFor(Http.DeleteAsync<string>("adminPayments/join", _apiKey), true);
        }
        else
        {
            await Loader.WaitFor(Http.PostAsync<string>("adminPayments/join", _apiKey), true);
        }

        _doesAdminPayForCrimerJoin = !_doesAdminPayForCrimerJoin;

        StateHasChanged();
    }

    /// <summary>
    /// Rebuilds statuses and step actions from ServiceManager's current addresses. Rerunning it
    /// reassigns existing keys, which keeps their original order.
    /// </summary>
    private async Task RecalculateSteps()
    {
        Logger.LogInformation($"----In-----RecalculateSteps");

        _apiUrl = Configuration["apiUrl"];

        foreach (var contract in _contracts)
        {
            // A contract counts as done (true) as soon as ServiceManager has an address for it,
            // and as pending (null) otherwise. No false status is set here.
            _deployment[contract] = string.IsNullOrEmpty(ServiceManager[contract]) ? null : true;
            Logger.LogInformation($"RecalculateSteps.\n\tContract:{contract}\n\t{(_deployment[contract].HasValue ? _deployment[contract] : "null")}");
        }

        // This must follow the loop, because the check reads the statuses the loop just wrote.
        await CheckIsCrimerInfoSet("Set CrimerInfo addresses");

        // Storage, CrimeGold and CrimeGoldPresale are not deployed. Each wraps an address supplied
        // from configuration or ServiceManager. Task.FromResult only lets the constructor call sit
        // inside an async lambda.
        _steps["Storage"] = async () =>
        {
            if (!string.IsNullOrEmpty(StorageAddress) && StorageAddress.IsAddress())
            {
                ServiceManager.StorageService = await Task.FromResult(new Domain.Storage.StorageService(_web3, StorageAddress));
            }
            else
            {
                // The service is left unchanged on a bad address. Setup's ServiceManager[contract]
                // check afterwards decides whether to stop.
                ToastService.ShowWarning("Please, enter or paste the correct Storage Contract Address.");
            }
        };

        _steps["CrimeGold"] = async () =>
        {
            if (!string.IsNullOrEmpty(CrimegoldAddress) && CrimegoldAddress.IsAddress())
            {
                ServiceManager.CrimeGoldService = await Task.FromResult(new Domain.CrimeGold.CrimeGoldService(_web3, CrimegoldAddress));
            }
            else
            {
                ToastService.ShowWarning("Please, enter or paste the correct CrimeGold Contract Address.");
            }
        };

        // CrimeGoldStaking and CrimerInfoStorageFactory deploy fresh contracts that take no
        // constructor addresses.
        _steps["CrimeGoldStaking"] = async () =>
        {
            ServiceManager.CrimeGoldStakingService = await DeployCrimeGoldStaking();
        };

        _steps["CrimeGoldPresale"] = async () =>
        {
            if (!string.IsNullOrEmpty(CrimeGoldPresaleAddress) && CrimeGoldPresaleAddress.IsAddress())
            {
                ServiceManager.CrimeGoldPresaleService = await Task.FromResult(new Domain.CrimeGoldPresale.CrimeGoldPresaleService(_web3, CrimeGoldPresaleAddress));
            }
            else
            {
                ToastService.ShowWarning("Please, enter or paste the correct CrimeGoldPresale Contract Address.");
            }
        };

        _steps["CrimerInfoStorageFactory"] = async () =>
        {
            ServiceManager.CrimerInfoStorageFactoryService = await DeployCrimerInfoStorageFactory();
        };

        // The lambdas read ServiceManager's addresses when they run, not when they are built. The
        // CrimeGold and Storage steps must therefore have completed before this one.
        _steps["CrimeCashGame"] = async () =>
        {
            ServiceManager.CrimeCashGameService =
                await DeployCrimeCashGame(ServiceManager["CrimeGold"], ServiceManager["Storage"]);
            ;
        };

        _steps["CrimeCashGamePools"] = async () =>
        {
            ServiceManager.CrimeCashGamePoolsService =
                await DeployCrimeCashGamePools(ServiceManager["Storage"], ServiceManager["CrimeCashGame"]);
        };

        _steps["CrimeBankInteraction"] = async () =>
        {
            ServiceManager.CrimeBankInteractionService =
                await DeployCrimeBankInteraction(ServiceManager["Storage"], ServiceManager["CrimeCashGame"]);
        };

        _steps["AssetManager"] = async () =>
        {
            ServiceManager.AssetManagerService =
                await DeployAssetManager(ServiceManager["Storage"], ServiceManager["CrimeCashGame"]);
        };

        _steps["CrimeMarketplace"] = async () =>
        {
            ServiceManager.CrimeMarketplaceService =
                await DeployCrimeMarketplace(ServiceManager["CrimeCashGame"], ServiceManager["Storage"]);
        };

        _steps["NFTAssetManager"] = async () =>
        {
            ServiceManager.NFTAssetManagerService = await DeployNFTAssetManager(ServiceManager["CrimeMarketplace"],
                ServiceManager["Storage"], ServiceManager["CrimeCashGame"]);
        };

        // CrimerInfo is the last deployment because it needs CrimeCashGame, Storage, AssetManager
        // and NFTAssetManager, all set by earlier steps.
        _steps["CrimerInfo"] = async () =>
        {
            ServiceManager.CrimerInfoService = await DeployCrimerInfo(ServiceManager["CrimeCashGame"],
                ServiceManager["Storage"], ServiceManager["AssetManager"], ServiceManager["NFTAssetManager"]);
        };

        // The final step links everything on CrimeCashGame. It is not in _contracts, so Setup
        // neither posts it nor stops on its missing address.
        _steps["Set CrimerInfo addresses"] = async () =>
        {
            await SetCrimerInfoAddress();
        };
    }

    private async Task ChangeMaintenanceMode()
    {
        try
        {
            // Requests the opposite of the current local mode rather than a fixed value.
            var response = await Http.PostAsync<BooleanResponse>("game/maintenance", new BooleanResponse
                {
                    Result = !_maintenanceMode
                },
                new Dictionary<string, string>
                {
                    {"Authorization", _apiKey}
                });

            // A null response is turned into an exception so it takes the same error toast path as
            // a failed request.
            if (response is null) throw new HttpRequestException();

            // The local mode flips only after a non-null response, so a failure leaves the UI
            // showing the server's last known state.
            _maintenanceMode = !_maintenanceMode;

            ToastService.ShowSuccess("Successfully changed!");
        }
        catch (Exception e)
        {
            Logger.LogError(e.Message);
            ToastService.ShowError("Failed during changing the maintenance mode");
        }
    }

    /// <summary>
    /// Each Deploy method follows the same pattern. It reads the network's current gas price,
    /// builds a deployment message sent from the connected account, waits for the mined receipt,
    /// and wraps the receipt's contract address in a typed service.
    /// </summary>
    private async Task<Domain.CrimerInfoStorageFactory.CrimerInfoStorageFactoryService>
        DeployCrimerInfoStorageFactory()
    {
        // Gas price is fetched per deployment, so each transaction uses the price current at that
        // moment.
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage =
            new Domain.CrimerInfoStorageFactory.ContractDefinition.CrimerInfoStorageFactoryDeployment
            {
                FromAddress = AppState.CurrentAccountAddress,
                GasPrice = gasPrice.Value,
            };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.CrimerInfoStorageFactory.ContractDefinition
                .CrimerInfoStorageFactoryDeployment>();
        // Waiting for the receipt makes the step block until the contract is mined. Only then does
        // the receipt carry the new contract's address.
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimerInfoStorageFactory.CrimerInfoStorageFactoryService(_web3,
            transactionReceiptDeployment.ContractAddress);
    }

    private async Task<Domain.CrimeGoldStaking.CrimeGoldStakingService> DeployCrimeGoldStaking()
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage = new Domain.CrimeGoldStaking.ContractDefinition.CrimeGoldStakingDeployment
        {
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice.Value,
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.CrimeGoldStaking.ContractDefinition
                .CrimeGoldStakingDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimeGoldStaking.CrimeGoldStakingService(_web3,
            transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// Decides whether the final linking step is already done. It stays null unless CrimeCashGame
    /// reports the same CrimerInfo address that ServiceManager holds.
    /// </summary>
    private async Task CheckIsCrimerInfoSet(string crimerInfoDeploymentKey)
    {
        // The key is reset first so it exists in _deployment even on early return. Setup indexes
        // _deployment for every step key and would throw on a missing one.
        _deployment[crimerInfoDeploymentKey] = null;
        if (!_deployment.ContainsKey("CrimeCashGame") ||
            !_deployment.ContainsKey("CrimerInfo") ||
            !_deployment.ContainsKey("CrimeBankInteraction") ||
            !_deployment.ContainsKey("NFTAssetManager")) return;

        // Every status set by RecalculateSteps is null or true, so HasValue here means all four
        // contracts are already deployed.
        if (_deployment["CrimeCashGame"].HasValue &&
            _deployment["CrimerInfo"].HasValue &&
            _deployment["CrimeBankInteraction"].HasValue &&
            _deployment["NFTAssetManager"].HasValue)
        {
            Logger.LogDebug("CrimerInfo fetched from CashGame is: " +
                            await ServiceManager.CrimeCashGameService.CrimerInfoQueryAsync());
            // The comparison is case-insensitive because hex addresses may differ only in checksum
            // capitalization. For example, "0xAb12" and "0xab12" match. Any mismatch leaves the
            // step pending.
            _deployment[crimerInfoDeploymentKey] =
                string.Equals(await ServiceManager.CrimeCashGameService.CrimerInfoQueryAsync(),
                    ServiceManager.CrimerInfoService.ContractHandler.ContractAddress,
                    StringComparison.OrdinalIgnoreCase)
                    ? true
                    : null;
        }
    }

    /// <summary>
    /// Registers six deployed addresses on CrimeCashGame in a single transaction. Every referenced
    /// service in ServiceManager must be set, which the earlier steps ensure when Setup runs them
    /// in order.
    /// </summary>
    private async Task SetCrimerInfoAddress()
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        Logger.LogInformation("CrimerInfo: " + ServiceManager.CrimerInfoService.ContractHandler.ContractAddress);
        Logger.LogInformation("CrimerInfoStorageFactory :" +
                              ServiceManager.CrimerInfoStorageFactoryService.ContractHandler.ContractAddress);
        Logger.LogInformation("CrimeBankInteraction:  " +
                              ServiceManager.CrimeBankInteractionService.ContractHandler.ContractAddress);
        Logger.LogInformation("NftAssetManager:" +
                              ServiceManager.NFTAssetManagerService.ContractHandler.ContractAddress);
        Logger.LogDebug($"SetCrimerInfoAddress()");
        var setCrimerInfoAddressMessage = new SetCrimerInfoAddressFunction
        {
            FromAddress = AppState.CurrentAccountAddress,
            CrimerInfo = ServiceManager.CrimerInfoService.ContractHandler.ContractAddress,
            CrimerInfoStorageFactory = ServiceManager.CrimerInfoStorageFactoryService.ContractHandler.ContractAddress,
            CrimeBankInteraction = ServiceManager.CrimeBankInteractionService.ContractHandler.ContractAddress,
            NftAssetManager = ServiceManager.NFTAssetManagerService.ContractHandler.ContractAddress,
            CrimeCashGamePools = ServiceManager.CrimeCashGamePoolsService.ContractHandler.ContractAddress,
            CrimeGoldStaking = ServiceManager.CrimeGoldStakingService.ContractHandler.ContractAddress,
            GasPrice = gasPrice.Value,
        };
        await ServiceManager.CrimeCashGameService.SetCrimerInfoAddressRequestAndWaitForReceiptAsync(
            setCrimerInfoAddressMessage);
    }

    /// <summary>
    /// Writes a status and rerenders immediately, so the list updates while a long deployment step
    /// is still awaiting.
    /// </summary>
    private void SetStatus(string contract, bool? status)
    {
        _deployment[contract] = status;
        StateHasChanged();
    }

    /// <summary>
    /// Runs each pending step in order, posts each new contract address to the API, and marks the
    /// app fully deployed once every step succeeds.
    /// </summary>
    private async Task Setup()
    {
        string lastContract = "";
        try
        {
            _isDeploymentInProgress = true;
            foreach (var (contract, func) in _steps)
            {
                // Steps already marked true are skipped, so rerunning Setup after a stop resumes
                // at the first unfinished step.
                if (!_deployment[contract].HasValue)
                {
                    // A status of false marks the step as running. lastContract records it so the
                    // catch block can reset the right entry.
                    SetStatus(contract, false);
                    lastContract = contract;
                    await Loader.WaitFor(func(), true);
                    // Only real contracts are posted. The linking step has no address of its own
                    // to store.
                    if (_contracts.Contains(contract))
                    {
                        await ServiceManager.Post(contract, _apiUrl, _apiKey);
                    }

                    // A step that produced no address, such as an invalid Storage address, resets
                    // to pending and ends the run so later dependent steps never start.
                    if (ServiceManager[contract] == null && contract != "Set CrimerInfo addresses")
                    {
                        _isDeploymentInProgress = false;
                        SetStatus(contract, null);
                        return;
                    }

                    Logger.LogInformation(contract ?? "");
                    ToastService.ShowSuccess(contract ?? "");

                    SetStatus(contract, true);
                }
            }

            // These flags are reached only after every step succeeded. IsEverythingOnSetupDeployed
            // then stops OnAppStateChange from rebuilding the steps.
            _isDeploymentInProgress = false;
            AppState.IsEverythingDeployed = true;
            AppState.IsEverythingOnSetupDeployed = true;
            AppState.IsOwner = true;
            AppState.InvokeStateUpdate();
            StateHasChanged();
        }
        catch (Exception e)
        {
            _isDeploymentInProgress = false;
            SetStatus(lastContract, null);
            Error.ProcessError(e);
        }
    }

    /// <summary>
    /// Passes the CrimeGold token and Storage addresses to the CrimeCashGame constructor.
    /// </summary>
    private async Task<Domain.CrimeCashGame.CrimeCashGameService> DeployCrimeCashGame(string goldAddress,
        string storageAddress)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage = new CrimeCashGameDeployment
        {
            CrimeGoldToken = goldAddress,
            FromAddress = AppState.CurrentAccountAddress,
            Store = storageAddress,
            GasPrice = gasPrice.Value,
        };

        var deploymentHandler = _web3.Eth.GetContractDeploymentHandler<CrimeCashGameDeployment>();
        var transactionReceiptDeployment = await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimeCashGame.CrimeCashGameService(_web3, transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// The deployment message carries only sender and gas price, so neither address argument
    /// reaches the contract.
    /// </summary>
    private async Task<Domain.CrimeCashGamePools.CrimeCashGamePoolsService> DeployCrimeCashGamePools(
        string storageAddress, string crimeCashGameAddress)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage = new Domain.CrimeCashGamePools.ContractDefinition.CrimeCashGamePoolsDeployment()
        {
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice.Value
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.CrimeCashGamePools.ContractDefinition
                .CrimeCashGamePoolsDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimeCashGamePools.CrimeCashGamePoolsService(_web3,
            transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// CrimeBankInteraction is constructed with the Storage and CrimeCashGame addresses.
    /// </summary>
    private async Task<Domain.CrimeBankInteraction.CrimeBankInteractionService> DeployCrimeBankInteraction(
        string storageAddress, string crimeCashGameAddress)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage = new Domain.CrimeBankInteraction.ContractDefinition.CrimeBankInteractionDeployment()
        {
            Store = storageAddress,
            CrimeCashGameAddress = crimeCashGameAddress,
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice.Value
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.CrimeBankInteraction.ContractDefinition
                .CrimeBankInteractionDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimeBankInteraction.CrimeBankInteractionService(_web3,
            transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// AssetManager receives Storage and CrimeCashGame through its deployment message.
    /// </summary>
    private async Task<Domain.AssetManager.AssetManagerService> DeployAssetManager(string storageAddress,
        string crimeCashGameAddress)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage = new Domain.AssetManager.ContractDefinition.AssetManagerDeployment()
        {
            FromAddress = AppState.CurrentAccountAddress,
            Storage = storageAddress,
            Crimecashgameaddress = crimeCashGameAddress,
            GasPrice = gasPrice.Value,
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.AssetManager.ContractDefinition.AssetManagerDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.AssetManager.AssetManagerService(_web3, transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// Only sender and gas price go into this deployment message.
    /// </summary>
    private async Task<Domain.CrimeMarketplace.CrimeMarketplaceService> DeployCrimeMarketplace(
        string crimeCashGameAddress, string storageAddress)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        var deploymentMessage = new Domain.CrimeMarketplace.ContractDefinition.CrimeMarketplaceDeployment()
        {
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice.Value,
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.CrimeMarketplace.ContractDefinition
                .CrimeMarketplaceDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimeMarketplace.CrimeMarketplaceService(_web3, transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// The constructor takes CrimeCashGame as its game engine, plus the Storage, AssetManager and
    /// NFTAssetManager addresses.
    /// </summary>
    private async Task<Domain.CrimerInfo.CrimerInfoService> DeployCrimerInfo(string gameAddress,
        string storageAddress,
        string assetManager,
        string nftAssetManager)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        Logger.LogInformation("marketplaceAddress: " + gameAddress);
        Logger.LogInformation("crimerInfo: " + storageAddress);
        Logger.LogInformation("crimeCashGame: " + assetManager);
        var deploymentMessage = new Domain.CrimerInfo.ContractDefinition.CrimerInfoDeployment()
        {
            FromAddress = AppState.CurrentAccountAddress,
            GameEngine = gameAddress,
            AssetManager = assetManager,
            NftAssetManager = nftAssetManager,
            Store = storageAddress,
            GasPrice = gasPrice.Value,
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.CrimerInfo.ContractDefinition.CrimerInfoDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.CrimerInfo.CrimerInfoService(_web3, transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// NFTAssetManager is constructed with the CrimeMarketplace, Storage and CrimeCashGame
    /// addresses, so the marketplace step must come first.
    /// </summary>
    private async Task<Domain.NFTAssetManager.NFTAssetManagerService> DeployNFTAssetManager(
        string marketplaceAddress, string storage, string crimeCashGame)
    {
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        Logger.LogInformation("marketplaceAddress: " + marketplaceAddress);
        Logger.LogInformation("storage: " + storage);
        Logger.LogInformation("crimeCashGame: " + crimeCashGame);
        var deploymentMessage = new Domain.NFTAssetManager.ContractDefinition.NFTAssetManagerDeployment
        {
            FromAddress = AppState.CurrentAccountAddress,
            CrimeMarketplace = marketplaceAddress,
            Store = storage,
            CrimeCashGame = crimeCashGame,
            GasPrice = gasPrice.Value,
        };
        var deploymentHandler =
            _web3.Eth.GetContractDeploymentHandler<Domain.NFTAssetManager.ContractDefinition
                .NFTAssetManagerDeployment>();
        var transactionReceiptDeployment =
            await deploymentHandler.SendRequestAndWaitForReceiptAsync(deploymentMessage);
        return new Domain.NFTAssetManager.NFTAssetManagerService(_web3, transactionReceiptDeployment.ContractAddress);
    }

    /// <summary>
    /// Runs on any app-state change, such as a wallet account switch. Until setup has fully
    /// completed, all progress is rebuilt from ServiceManager's current addresses.
    /// </summary>
    protected override async Task OnAppStateChange(object sender, AppState newAccount)
    {
        if (!AppState.IsEverythingOnSetupDeployed)
        {
            // Fresh dictionaries replace the old ones, so statuses and step actions come only from
            // the rerun of RecalculateSteps.
            _deployment = new Dictionary<string, bool?>();
            _steps = new Dictionary<string, Func<Task>>();
            _deployFinished = false;
            _isDeploymentInProgress = false;
            _notValidApiKey = true;
            await RecalculateSteps();
        }

        // Rerenders on every state change, including when no reset was needed.
        StateHasChanged();
    }
}
