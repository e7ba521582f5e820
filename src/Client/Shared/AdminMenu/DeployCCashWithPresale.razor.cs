/*
 * Drives an admin panel that sets up the CrimeCash token and its presale contract on chain through
 * Nethereum and records the resulting addresses with the backend API. Initialization loads the API
 * key, the Web3 instance and the known addresses. RecalculateSteps then fills two maps keyed by
 * contract name: _deployment holds a three-state status and _steps holds the action that creates
 * each service. SetupContract runs one step, posts the addresses and updates the status and the
 * shared AppState flags, while MintCCash mints to the owner account or the presale contract on
 * either the old or the new token service. OnAppStateChange rebuilds both maps whenever AppState
 * does not report everything as deployed.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Hex.HexTypes;
using Nethereum.Web3;
using Client.Pages;
using Client.Services;
using Client.Services.Http;
using Client.Services.WalletService;
using Client.Shared.Components.Loader;
using CrimeCash = Domain.CrimeCash;
using CrimeCashPresale = Domain.CrimeCashPresale;
using Domain.Extensions;
using Nethereum.UI;
using Client.Services.NethereumServiceManager;

namespace Client.Shared.AdminMenu;

public partial class DeployCCashWithPresale : StateDataChangeableBase
{
    #region Constants

    const string ZeroAddress = "0x0000000000000000000000000000000000000000";
    /// <summary>
    /// Decimal places used when the presale price and pay limits are turned into on-chain integers;
    /// CCashDecimals plays the same role for token amounts, and MintCCash and the wallet
    /// registration use the literal 2 to match it.
    /// </summary>
    private const int UsdtDecimals = 6;
    // ReSharper disable once InconsistentNaming
    private const int CCashDecimals = 2;

    #endregion Constants

    #region Injections

    [Inject]
    NavigationManager NavManager { get; set; }
    [Inject]
    private ISyncLocalStorageService LocalStorage { get; set; }
    [Inject]
    private IWalletService WalletService { get; set; }
    [Inject]
    private IToastService ToastService { get; set; }
    [Inject]
    private ILogger Logger { get; set; }
    [Inject]
    private IHttpService Http { get; set; }
    [Inject]
    private ServiceManager ServiceManager { get; set; }
    [Inject]
    private IConfiguration Configuration { get; set; }
    [Inject]
    private IEthereumHostProvider MetamaskHostProvider { get; set; }

    #endregion Injections

    #region Parameters & Public setters

    /// <summary>
    /// Contract names that RecalculateSteps scans to seed _deployment and that SetupContract checks
    /// before posting addresses; each name is also a key of _steps and of the ServiceManager
    /// indexer.
    /// </summary>
    List<string> _contracts = new()
    {
        "CrimeCash",
        "CrimeCashPresale"
    };
    /// <summary>
    /// Maps a contract name to the action that produces its service; OnAppStateChange replaces both
    /// maps with empty ones and RecalculateSteps refills them.
    /// </summary>
    Dictionary<string, Func<Task>> _steps = new();
    /// <summary>
    /// Per-contract status: null means no address is known, false means SetupContract is running
    /// its step, and true means the contract has an address after setup.
    /// </summary>
    Dictionary<string, bool?> _deployment = new();
    // ReSharper disable once InconsistentNaming
    Web3 _web3;
    private string _apiUrl;
    private string _apiKey;

    /// <summary>
    /// Starts true and is set back to true whenever OnAppStateChange resets the deployment state.
    /// </summary>
    bool _notValidApiKey = true;

    /// <summary>
    /// Default amounts, in whole tokens, for the four mint buttons; the presale default is also
    /// sent as totalSupply when the presale is initialized.
    /// </summary>
    decimal _mintCCashToOwnerAmount = 100;
    decimal _mintCCashToPresaleAmount = 50_000_000;
    decimal _mintNewCCashToOwnerAmount = 100;
    decimal _mintNewCCashToPresaleAmount = 50_000_000;

    /// <summary>
    /// Price and pay limit are in stablecoin units; both feed MaxCCashAmount through the property
    /// setters below, so change them through the properties to keep the cap in step.
    /// </summary>
    decimal _pricePerTokenInStable = 0.001m;
    decimal _maxPayWithTokenAmount = 50;

    /// <summary>
    /// Passed unchanged as the start value of InitStartDurationEndTimePresale, with duration and
    /// pause after it; the block read in DeployCrimeCashPresale does not alter it.
    /// </summary>
    ulong _presaleStart = 1648719600;
    ulong _presaleDuration = 2400;
    ulong _presalePause = 300;
    private bool _presaleMode;

    #endregion Parameters & Public setters

    #region Public props

    [CascadingParameter]
    public Error Error { get; set; }
    [CascadingParameter]
    public Loader Loader { get; set; }

    /// <summary>
    /// Addresses of the current and replacement contracts; a deploy method writes the New slot only
    /// when the current address is already set, so the first run fills the current slot.
    /// </summary>
    private string CrimeCashAddress { get; set; }
    private string CrimeCashPresaleAddress { get; set; }
    private string NewCrimeCashAddress { get; set; }
    private string NewCrimeCashPresaleAddress { get; set; }
    bool _deployFinished;
    bool _isDeploymentInProgress;
    
    /// <summary>
    /// Setting the price also sets the minimum pay to one token's price and recomputes the CCash
    /// cap; with the defaults 0.001 and 50 the cap is 50 / 0.001 = 50,000, and a price of zero
    /// makes the decimal division throw DivideByZeroException.
    /// </summary>
    decimal PricePerTokenInStable
    {
        get => _pricePerTokenInStable;
        set
        {
            _pricePerTokenInStable = value;
            MinPayWithTokenAmount = value;
            MaxCCashAmount = _maxPayWithTokenAmount / _pricePerTokenInStable;
        }
    }
    decimal MinPayWithTokenAmount { get; set; }
    /// <summary>
    /// Recomputes MaxCCashAmount from the current price; for example, 100 at a price of 0.001 gives
    /// 100,000.
    /// </summary>
    decimal MaxPayWithTokenAmount
    {
        get => _maxPayWithTokenAmount;
        set
        {
            _maxPayWithTokenAmount = value;
            MaxCCashAmount = _maxPayWithTokenAmount / _pricePerTokenInStable;
        }
    }
    /// <summary>
    /// Minimum presale purchase in whole CCash, later scaled with CCashDecimals.
    /// </summary>
    decimal MinCCashAmount { get; set; } = 1;
    decimal MaxCCashAmount { get; set; }

    #endregion Public props

    #region Private props

    private bool _isComponentLoading = false;

    #endregion Private props

    #region Buttons disabling

    /// <summary>
    /// Each flag is true while its mint call is running.
    /// </summary>
    private bool _isMintCCashToOwnerButtonDisabled = false;
    private bool _isMintCCashToPresaleButtonDisabled = false;
    private bool _isMintNewCCashToOwnerButtonDisabled = false;
    private bool _isMintNewCCashToPresaleButtonDisabled = false;
    private bool _onInitializeCrimerInfoBtn = false;
    private bool _onInitializeCrimeCashGamePoolsBtn = false;

    #endregion Buttons disabling

    /// <summary>
    /// Loader.WaitFor wraps the whole initialization, so the loader stays up until the addresses
    /// and steps are ready.
    /// </summary>
    protected override async Task OnInitializedAsync()
        => await Loader.WaitFor(Initialize());
    private async Task Initialize()
    {
        try
        {
            _isComponentLoading = true;

            // The API key is read synchronously from browser storage and later sent with address
            // posts and with the reset request.
            _apiKey = LocalStorage.GetItem<string>("apiKey");
            
            _web3 = await EthereumHostProvider.GetWeb3Async();

            // The configured proxy address takes precedence; otherwise the address ServiceManager
            // holds for CrimeCash is used, and an empty one becomes null so later IsNullOrEmpty
            // checks treat it as absent.
            CrimeCashAddress = string.IsNullOrEmpty(Configuration["CrimeCashTransparentUpgradeableProxy"]) ?
                string.IsNullOrEmpty(ServiceManager["CrimeCash"]) ? null : ServiceManager["CrimeCash"] :
                Configuration["CrimeCashTransparentUpgradeableProxy"];

            CrimeCashPresaleAddress = ServiceManager["CrimeCashPresale"];

            NewCrimeCashAddress = ServiceManager["NewCrimeCash"];
            NewCrimeCashPresaleAddress = ServiceManager["NewCrimeCashPresale"];
            // ReSharper disable once UseObjectOrCollectionInitializer
            PricePerTokenInStable = _pricePerTokenInStable;
            MaxPayWithTokenAmount = _maxPayWithTokenAmount;

            // ReSharper disable once Virtual member call
            await RecalculateSteps();
        }
        catch (Exception e)
        {
            Logger.LogError("Error occured while initializing 'Setup Game' component");
            throw e;
        }
        finally
        {
            // Cleared in finally so the flag drops whether initialization succeeds or rethrows.
            _isComponentLoading = false;
        }
    }
    async Task RecalculateSteps()
    {
        Logger.LogInformation("----In-----RecalculateSteps");
        
        // The API URL is re-read here because RecalculateSteps also runs after AppState changes,
        // and SetupContract uses it when posting addresses.
        _apiUrl = Configuration["apiUrl"];

        foreach (var contract in _contracts)
        {
            // Status is only ever null or true here; false is set later by SetupContract while a
            // step runs.
            _deployment[contract] = string.IsNullOrEmpty(ServiceManager[contract]) ? null : true;
            Logger.LogInformation(@$"RecalculateSteps.
	Contract:{contract}
	{(_deployment[contract] is not null ? (object)_deployment[contract] : "null")}");
        }

        // Each step marks the user as owner in AppState and stores the created service on
        // ServiceManager, where SetupContract and MintCCash find it.
        _steps["CrimeCash"] = async () =>
        {
            AppState.IsOwner = true;
            ServiceManager.CrimeCashService = await DeployCrimeCash();
        };
        _steps["CrimeCashPresale"] = async () =>
        {
            AppState.IsOwner = true;
            ServiceManager.CrimeCashPresaleService = await DeployCrimeCashPresale();
        };
    }
    /// <summary>
    /// The success toast appears only if the DELETE call to the contracts endpoint returns without
    /// throwing.
    /// </summary>
    async Task ResetAddresses()
    {
        await Http.DeleteAsync<string>("contracts", _apiKey);
        ToastService.ShowSuccess("Successful addresses reset");
    }
    /// <summary>
    /// Builds a CrimeCash service over an existing address without sending a transaction. It
    /// returns null when the storage or crimer-info service is missing and picks the proxy address
    /// the same way Initialize does. It writes the service address into NewCrimeCashAddress when a
    /// current address exists, otherwise into CrimeCashAddress.
    /// </summary>
    async Task<CrimeCash.CrimeCashService> DeployCrimeCash()
    {
        if (ServiceManager.StorageService is null ||
            ServiceManager.CrimerInfoService is null)
            return default;

        var proxyAddress = string.IsNullOrEmpty(Configuration["CrimeCashTransparentUpgradeableProxy"]) ?
                string.IsNullOrEmpty(ServiceManager["CrimeCash"]) ? null : ServiceManager["CrimeCash"] :
                Configuration["CrimeCashTransparentUpgradeableProxy"];

        if (string.Equals(CrimeCashAddress, proxyAddress, StringComparison.InvariantCulture))
        {
            proxyAddress = CrimeCashAddress;
        }

        var service = new CrimeCash.CrimeCashService(_web3, proxyAddress);
        if (!string.IsNullOrEmpty(CrimeCashAddress))
            NewCrimeCashAddress = service.ContractHandler.ContractAddress;
        else
            CrimeCashAddress = service.ContractHandler.ContractAddress;
        ToastService.ShowSuccess($"CCash was deployed: {CrimeCashAddress}");


        return service;
    }
    /// <summary>
    /// Sends the presale deployment, then two initialization transactions in order: Initialize with
    /// the addresses and limits, then the start, duration and pause. Each call waits for its
    /// receipt, so a failure stops the sequence and the exception reaches SetupContract's catch.
    /// </summary>
    async Task<CrimeCashPresale.CrimeCashPresaleService> DeployCrimeCashPresale()
    {
        // Gas price is read once and used only for the deployment transaction.
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

        var deploy = new CrimeCashPresale.ContractDefinition.CrimeCashPresaleDeployment
        {
            FromAddress = AppState.CurrentAccountAddress,
            GasPrice = gasPrice.Value
        };

        var result = await _web3.Eth.GetContractDeploymentHandler<CrimeCashPresale.ContractDefinition.CrimeCashPresaleDeployment>().SendRequestAndWaitForReceiptAsync(deploy);
        var service = new CrimeCashPresale.CrimeCashPresaleService(_web3, result.ContractAddress);
        Logger.LogInformation("CCash Presale address: " + result.ContractAddress);

        // Falls back to an empty string when no storage service is loaded, and that empty value is
        // passed to Initialize as it is.
        var storageAddress = "";
        if (ServiceManager.StorageService is not null)
        {
            storageAddress = ServiceManager.StorageService.ContractHandler.ContractAddress;
        }

        var usdTAddress = "0xEa6C604eE7DbAa9bC2c196B515f38d1624205FA2";
        // The router address comes from configuration; a missing key yields null.
        var routerAddress = Configuration.GetValue<string>("SwapRouterAddress");

        // Stablecoin values are scaled with 6 decimals and CCash values with 2;
        // MinPayWithTokenAmount equals the price set during Initialize.
        var pricePerTokenInStable = _pricePerTokenInStable.ToBigInteger(UsdtDecimals);
        var minPayWithTokenAmount = MinPayWithTokenAmount.ToBigInteger(UsdtDecimals);
        var maxPayWithTokenAmount = _maxPayWithTokenAmount.ToBigInteger(UsdtDecimals);
        var minCCashAmount = MinCCashAmount.ToBigInteger(CCashDecimals);
        var maxCCashAmount = MaxCCashAmount.ToBigInteger(CCashDecimals);
        // The presale total supply is the default presale mint amount of 50,000,000 tokens, scaled
        // with 2 decimals.
        var totalSupply = _mintCCashToPresaleAmount.ToBigInteger(CCashDecimals);

        var blockNumber = await _web3.Eth.Blocks.GetBlockNumber.SendRequestAsync();
        var block = await _web3.Eth.Blocks.GetBlockWithTransactionsByNumber.SendRequestAsync(blockNumber);
        block.Timestamp.ToUlong();
        ulong timeStampStart = _presaleStart;

        // CrimeCashAddress holds whatever Initialize or DeployCrimeCash left there, so setting up
        // CrimeCash first is what gives the presale the token address.
        await service.InitializeRequestAndWaitForReceiptAsync(storageAddress, CrimeCashAddress, usdTAddress, routerAddress,
            pricePerTokenInStable, minPayWithTokenAmount, maxPayWithTokenAmount,
            minCCashAmount, maxCCashAmount, totalSupply);
        Logger.LogInformation($"CCash Presale usdTAddress: {usdTAddress}");
        Logger.LogInformation($"CCash Presale routerAddress: {routerAddress}");
        Logger.LogInformation($"CCash Presale pricePerTokenInStable: {pricePerTokenInStable}");
        Logger.LogInformation($"CCash Presale minPayWithTokenAmount: {minPayWithTokenAmount}");
        Logger.LogInformation($"CCash Presale maxPayWithTokenAmount: {maxPayWithTokenAmount}");
        Logger.LogInformation($"CCash Presale maxCCashAmount: {maxCCashAmount}");
        Logger.LogInformation($"CCash Presale totalSupply: {totalSupply}");

        await service.InitStartDurationEndTimePresaleRequestAndWaitForReceiptAsync(
            timeStampStart, _presaleDuration, _presalePause);
        Logger.LogInformation($"CCash Presale timeStampStart: {timeStampStart}");
        Logger.LogInformation($"CCash Presale presaleDuration: {_presaleDuration}");
        Logger.LogInformation($"CCash Presale presalePause: {_presalePause}");

        // Same rule as for CrimeCash: when a presale address is already known, the new one goes
        // into NewCrimeCashPresaleAddress.
        if (!string.IsNullOrEmpty(CrimeCashPresaleAddress))
            NewCrimeCashPresaleAddress = service.ContractHandler.ContractAddress;
        else
            CrimeCashPresaleAddress = service.ContractHandler.ContractAddress;

        ToastService.ShowSuccess($"CCash Presale was deployed: {CrimeCashPresaleAddress}");

        return service;
    }
    /// <summary>
    /// Writes a status and re-renders so the step indicator updates at once.
    /// </summary>
    void SetStatus(string contract, bool? status)
    {
        _deployment[contract] = status;
        StateHasChanged();
    }
    /// <summary>
    /// Runs the step named by value. The status goes to false while the step runs under the loader,
    /// and addresses are posted for names found in _contracts. The status becomes true only if
    /// ServiceManager then holds an address for the contract; otherwise it returns to null.
    /// </summary>
    async Task SetupContract(string value)
    {
        // Declared outside try so the catch can reset the status of the contract that was being
        // set up; it stays empty if the lookup itself failed.
        string lastContract = "";
        try
        {
            _isDeploymentInProgress = true;

            // An unknown name yields the default pair with a null key and a null step, and the
            // null key makes SetStatus throw ArgumentNullException, which the catch below handles.
            var (contract, step) = _steps.FirstOrDefault((keyValuePair) => string.Equals(keyValuePair.Key, value));
            SetStatus(contract, false);
            lastContract = contract;
            await Loader.WaitFor(step());
            if (_contracts.Contains(contract))
                await ServiceManager.PostCCashAddresses(contract, _apiUrl, _apiKey);
            // A null address after posting means no address is registered for the contract; the
            // status returns to null and no error is raised.
            if (ServiceManager[contract] is null)
            {
                _isDeploymentInProgress = false;
                SetStatus(contract, null);
                return;
            }
            Logger.LogInformation(contract);
            ToastService.ShowSuccess(contract);
            SetStatus(contract, true);
            _isDeploymentInProgress = false;

            // AppState.IsEverythingDeployed is raised once the CrimeCash service exists and has an
            // address, and InvokeStateUpdate notifies AppState subscribers; the next block raises
            // the flag again when the presale is also in place.
            if (ServiceManager.CrimeCashService is not null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeCash"]))
            {
                AppState.IsEverythingDeployed = true;
                AppState.InvokeStateUpdate();
            }

            if (ServiceManager.CrimeCashService is not null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeCash"]) &&
                ServiceManager.CrimeCashPresaleService is not null &&
                !string.IsNullOrEmpty(ServiceManager["CrimeCashPresale"]))
            {
                AppState.IsEverythingDeployed = true;
                AppState.InvokeStateUpdate();
            }

            StateHasChanged();
        }
        catch (Exception e)
        {
            // On failure the in-progress flag and the contract's status are reset, and the
            // exception goes to the cascading Error component instead of propagating.
            _isDeploymentInProgress = false;
            SetStatus(lastContract, null);
            // ReSharper disable once Virtual member call
            Error.ProcessError(e);
        }
    }
    /// <summary>
    /// option picks the old or the new token service, and value picks the recipient: Owner mints
    /// the owner amount to the connected account, and Presale mints the presale amount to the
    /// matching presale contract. Each button flag is set for the call and cleared afterwards.
    /// </summary>
    async Task MintCCash(string option, string value)
    {
        // Gas price is fetched before either branch and reused for the mint.
        var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

        if (string.Equals(option, "Old", StringComparison.OrdinalIgnoreCase))
        {
            // Nothing is minted without a token service; the gas price request above has already
            // been made by this point.
            if (ServiceManager?.CrimeCashService == null)
                return;

            // If value matches neither branch, or Presale is asked for without a presale service,
            // address stays empty and amount stays 0, and the balance query and mint still run
            // with them.
            var address = "";
            decimal amount = 0;

            if (string.Equals("Owner", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintCCashToOwnerButtonDisabled = true;
                address = AppState.CurrentAccountAddress;
                amount = _mintCCashToOwnerAmount;
            }
            else if ((ServiceManager.CrimeCashPresaleService != null) &&
                     string.Equals("Presale", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintCCashToPresaleButtonDisabled = true;
                address = ServiceManager.CrimeCashPresaleService.ContractHandler.ContractAddress;
                amount = _mintCCashToPresaleAmount;
            }

            var balance = await ServiceManager.CrimeCashService.BalanceOfQueryAsync(address);
            // A zero recipient balance triggers registering the token with the wallet, using 2
            // decimals to match CCashDecimals.
            if (balance.IsZero)
            {
                await WalletService.AddToWallet(ServiceManager["CrimeCash"], "CCASH", 2,
                    "https://c.radikal.ru/c41/2109/f4/ac43931224c3.png");
            }

            var deploy = new CrimeCash.ContractDefinition.MintFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                To = address,
                Amount = amount.ToBigInteger(2),
                GasPrice = gasPrice.Value
            };

            // Mint failures are logged and swallowed, so the button flags below are still cleared.
            try
            {
                await ServiceManager.CrimeCashService.MintRequestAndWaitForReceiptAsync(deploy);
                ToastService.ShowInfo($"Successfully minted {amount} Ccash to {value}");
            }
            catch (Exception e)
            {
                Logger.LogError("Exception while minting to " + value + ". " + e.Message);
            }

            if (string.Equals("Owner", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintCCashToOwnerButtonDisabled = false;
            }
            else if ((ServiceManager.CrimeCashPresaleService != null) &&
                     string.Equals("Presale", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintCCashToPresaleButtonDisabled = false;
            }
        }

        // Not an else: the New branch runs the same sequence against NewCrimeCashService and the
        // new presale service, with their own amounts and flags.
        if (string.Equals(option, "New", StringComparison.OrdinalIgnoreCase))
        {
            if (ServiceManager?.NewCrimeCashService == null)
                return;

            var address = "";
            decimal amount = 0;

            if (string.Equals("Owner", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintNewCCashToOwnerButtonDisabled = true;

                address = AppState.CurrentAccountAddress;
                amount = _mintNewCCashToOwnerAmount;
            }
            else if ((ServiceManager.NewCrimeCashPresaleService != null) &&
                     string.Equals("Presale", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintNewCCashToPresaleButtonDisabled = true;

                address = ServiceManager.NewCrimeCashPresaleService.ContractHandler.ContractAddress;
                amount = _mintNewCCashToPresaleAmount;
            }

            var balance = await ServiceManager.NewCrimeCashService.BalanceOfQueryAsync(address);
            if (balance.IsZero)
            {
                await WalletService.AddToWallet(ServiceManager["CrimeCash"], "CCASH", 2,
                    "https://cdn.example/icons/token.svg");
            }

            var deploy = new CrimeCash.ContractDefinition.MintFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                To = address,
                Amount = amount.ToBigInteger(2),
                GasPrice = gasPrice.Value
            };

            try
            {
                await ServiceManager.NewCrimeCashService.MintRequestAndWaitForReceiptAsync(deploy);
                ToastService.ShowInfo($"Successfully minted {amount} New Ccash to {value}");
            }
            catch (Exception e)
            {
                Logger.LogError("Exception while minting to " + value + ". " + e.Message);
            }

            if (string.Equals("Owner", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintNewCCashToOwnerButtonDisabled = false;
            }
            else if ((ServiceManager.NewCrimeCashPresaleService != null) &&
                     string.Equals("Presale", value, StringComparison.OrdinalIgnoreCase))
            {
                _isMintNewCCashToPresaleButtonDisabled = false;
            }
        }
    }
    /// <summary>
    /// While AppState does not report everything as deployed, all step state and flags are dropped
    /// and rebuilt from ServiceManager; once it does, the component only re-renders.
    /// </summary>
    protected override async Task OnAppStateChange(object sender, AppState newAccount)
    {
        if (!AppState.IsEverythingDeployed)
        {
            _deployment = new();
            _steps = new();
            _deployFinished = false;
            _isDeploymentInProgress = false;
            _notValidApiKey = true;

            // ReSharper disable once Virtual member call
            await RecalculateSteps();
        }

        StateHasChanged();
    }
    /// <summary>
    /// Warns and stops when the CrimeCash service has no contract address. Otherwise it marks the
    /// button busy and requests the gas price, clearing the busy flag and logging if that request
    /// throws.
    /// </summary>
    private async Task InitializeCrimeCashGamePoolsAsMinter()
    {
        if (string.IsNullOrEmpty(ServiceManager.CrimeCashService.ContractHandler.ContractAddress))
        {
            ToastService.ShowWarning("The Crimer Cash Address is empty");
            return;
        }

        _onInitializeCrimeCashGamePoolsBtn = true;
        try
        {
            var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();
        }
        catch (Exception e)
        {
            Logger.LogError("Initialize CrimerInfo in CCash Error: " + e.Message);
            _onInitializeCrimeCashGamePoolsBtn = false;
        }
    }

}
