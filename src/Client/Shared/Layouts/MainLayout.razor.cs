/*
 * Sets up the app's shared state and wallet link before any page body is shown, and keeps them
 * current afterwards. On first render it hides the body, runs Initialize inside the cascading
 * Loader and shows the body once that finishes, even if it failed. Initialize chooses a wallet
 * source: a stored back-wallet account, a Metamask account, or a default Web3 with no account. It
 * then points ServiceManager at the contracts and fills AppState from contract, cache and subgraph
 * queries. The account, network and resize events re-run parts of this, and OnParametersSetAsync
 * re-checks the maintenance flag on each parameter update.
 */
using System;
using System.Numerics;
using System.Threading.Tasks;
using Client.Services;
using Client.Services.BlazorInterop;
using Client.Services.FarmService;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.GraphQl;
using Domain.Models.Entities;
using Domain.Models.HttpModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Nethereum.UI;
using Nethereum.Web3;
using Blazored.LocalStorage;
using Blazored.Toast.Services;
using Nethereum.RPC.TransactionManagers;

namespace Client.Shared.Layouts
{
    /// <summary>
    /// Layout whose main job is its side effects on AppState, ServiceManager and navigation; the
    /// markup it renders is only Body.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        #region Cascading

        /// <summary>
        /// Must be supplied by an ancestor component, because every wallet-driven initialization
        /// goes through its WaitFor.
        /// </summary>
        [CascadingParameter]
        public Loader Loader { get; set; }

        #endregion

        #region Inject

        [Inject]
        private ILocalStorageService LocalStorage { get; set; }
        
        [Inject]
        private AppState AppState { get; set; }

        [Inject]
        private ICacheService Cache { get; set; }

        [Inject]
        private SubgraphQueryService SubgraphQueryService { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private BrowserService BrowserService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }
        
        [Inject]
        private IHttpService Http { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        #endregion

        /// <summary>
        /// Gates rendering of Body: false while InitializeWithLoader is running, then set back to
        /// true in its finally block.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Latest Web3 from the provider; each Initialize or InitializeWithDefaultWeb3 run replaces
        /// it and hands it to ServiceManager.Initialize.
        /// </summary>
        private Web3 _web3;
        
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering
            .RenderTreeBuilder __builder)
        {
            // Until initialization ends nothing is emitted, so pages never render against an
            // AppState that is only partly filled.
            if (_isLoaded)
            {
                __builder.AddContent(0, Body);
            }
        }

        /// <summary>
        /// Returning the task lets Blazor wait for the whole loader-wrapped setup before it calls
        /// OnParametersSetAsync for the first render.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            return InitializeWithLoader();
        }

        private async Task InitializeWithLoader()
        {
            try
            {
                // Hides Body and re-renders at once, so the empty layout shows while the loader
                // runs.
                _isLoaded = false;
                StateHasChanged();

                //Since we will be loading the content of the class
                //pass false to the loader, to not count the resulting state change.   
                await Loader.WaitFor(Initialize(), false);
            }
            catch (Exception ex)
            {
                // Only the message is logged; the stack trace is lost, and any AppState fields set
                // before the failure keep their values.
                Logger.LogError("Error in MainLayout initialization. Ex: " + ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike, so Body always becomes visible, even over
                // a partly initialized AppState.
                _isLoaded = true;
                StateHasChanged();
            }
        }

        //Workaround for redirecting to maintenance page
        private bool UriContains()
        {
            // Returns true only when the lowercased URI contains none of the listed words; these
            // are substring tests, so any URI with "home" or "join" anywhere in it counts as
            // matching.
            var uriLowerCase = NavigationManager.Uri.ToLower();
            return !uriLowerCase.Contains("admin") && !uriLowerCase.Contains("join") &&
                   !uriLowerCase.Contains("maintenance") && !uriLowerCase.Contains("faq") &&
                   !uriLowerCase.Contains("presale") && !uriLowerCase.Contains("contracts") &&
                   !uriLowerCase.Contains("landing") && !uriLowerCase.Contains("home") &&
                   !uriLowerCase.Contains("rules") && !uriLowerCase.Contains("bonus") &&
                   !uriLowerCase.Contains("crimegoldstats") && !uriLowerCase.Contains("leaderboard");
        }

        /// <summary>
        /// Only pages whose URI contains none of the words in UriContains are redirected, so the
        /// maintenance page itself and the admin, join, FAQ and similar pages stay reachable.
        /// </summary>
        private async Task RedirectToMaintenance()
        {
            if (UriContains())
            {
                // The flag comes from the cache under the "game/maintenance" key and is refreshed
                // after GameMaintenanceCacheExpiration, so toggling maintenance shows up with that
                // delay.
                var gameMaintenanceStatus = await Cache.GetCachedAsync<BooleanResponse>("game/maintenance",
                    ServiceConstants.GameMaintenanceCacheExpiration);
                
                    // A missing response is handled like maintenance being on: null or true both
                    // lead to /maintenance.
                    if (gameMaintenanceStatus == null || gameMaintenanceStatus.Result)
                {
                    NavigationManager.NavigateTo("/maintenance");
                }
            }
        }

        /// <summary>
        /// Runs after OnInitializedAsync and on every later parameter update, so on first load the
        /// maintenance check runs twice, once inside Initialize and once here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await RedirectToMaintenance();
        }

        /// <summary>
        /// Handler for BrowserService.Resize; it forces a full page reload only when the width
        /// moves into a different layout band.
        /// </summary>
        private async Task UpdateDimension()
        {
            // Width is kept before the overwrite so the old and new band can be compared.
            var oldWidth = AppState.Dimension.Width;
            AppState.Dimension = await BrowserService.GetDimensions();

            // Bands are above 992, 640 to 992, 400 to 640, and below 400, all with strict bounds.
            // Example: old 1000, new 800 meets the second clause and reloads; old 700, new 800 is
            // in the same band and does not. A width of exactly 400, 640 or 992 falls in no band,
            // so moving onto one of those never reloads.
            if ((AppState.Dimension.Width > 992 && oldWidth <= 992) ||
                (AppState.Dimension.Width > 640 && AppState.Dimension.Width < 992 && !(oldWidth > 640 && oldWidth < 992)) ||
                (AppState.Dimension.Width > 400 && AppState.Dimension.Width < 640 && !(oldWidth > 400 && oldWidth < 640)) ||
                (AppState.Dimension.Width < 400 && oldWidth >= 400))
            {
                // forceLoad true reloads the current URI from the server, which restarts the whole
                // app along with this layout.
                NavigationManager.NavigateTo(NavigationManager.Uri ?? "", true);
            }

            StateHasChanged();
        }


        /// <summary>
        /// Runs once at startup and again from both Metamask change handlers, so every step here
        /// has to be valid to repeat.
        /// </summary>
        private async Task Initialize()
        {
            AppState.Dimension = await BrowserService.GetDimensions();
            // Turns on the browser-side resize callback that raises BrowserService.Resize, which
            // UpdateDimension is then attached to.
            await JsRuntime.InvokeAsync<object>("dimensions.registerResizeCallback");
            BrowserService.Resize += UpdateDimension;
            // Event handlers are added again further down on each run, so existing ones are
            // cleared first.
            MetamaskHostProvider.ClearAllEvents();
            await RedirectToMaintenance();
            var apiUrl = Configuration["apiUrl"];

            // A back-wallet session needs both stored values; with either one missing or empty,
            // the Metamask path is used instead.
            var backWalletToken = await LocalStorage.GetItemAsStringAsync("backWalletToken");
            var account = await LocalStorage.GetItemAsStringAsync("backWalletAccount");
            if (!string.IsNullOrEmpty(backWalletToken) && !string.IsNullOrEmpty(account))
            {
                AppState.IsBackWalletClient = true;
                AppState.CurrentAccountAddress = account;
            }

            // Metamask availability is checked even for back-wallet clients, because the log and
            // the account branch below depend on it.
            AppState.IsMetamaskAvailable = await MetamaskHostProvider.CheckProviderAvailabilityAsync();
            if (AppState.IsMetamaskAvailable || AppState.IsBackWalletClient)
            {
                // Back-wallet clients keep the stored account; otherwise the account comes from
                // the provider and may be empty when Metamask is not connected.
                if (!AppState.IsBackWalletClient)
                {
                    account = await MetamaskHostProvider.GetProviderSelectedAccountAsync();
                }
                // With no account, the full setup is skipped and one of the
                // InitializeWithDefaultWeb3 branches below runs instead.
                if (!string.IsNullOrEmpty(account))
                {
                    if (AppState.IsMetamaskAvailable)
                    {
                        Logger.LogDebug("Metamask is available");
                    }

                    // ServiceManager must be initialized before the deployment checks and before
                    // the contract addresses are read below.
                    _web3 = await MetamaskHostProvider.GetWeb3Async();
                    Logger.LogDebug(apiUrl);
                    await ServiceManager.Initialize(_web3, apiUrl);
                    AppState.IsEverythingOnSetupDeployed = await ServiceManager.IsEverythingOnSetupDeployed();
                    AppState.IsEverythingDeployed = await ServiceManager.IsEverythingDeployed();

                    // The game's network id is cached under "network/current"; a null cached value
                    // converts to 0, and a non-numeric one throws out of Initialize.
                    AppState.GameNetworkId = Convert.ToInt32(await Cache.GetCachedAsync("network/current", ServiceConstants.NetworkCurrentCacheExpiration));

                    // A back-wallet client has no provider network to ask, so its wallet network
                    // is set to the game's own id.
                    if (AppState.IsBackWalletClient)
                    {
                        AppState.MetamaskCurrentNetworkId = AppState.GameNetworkId;
                    }
                    else
                    {
                        AppState.MetamaskCurrentNetworkId = await MetamaskHostProvider.GetProviderSelectedNetworkAsync();
                        // Subscribed only for Metamask users; both handlers re-run Initialize
                        // inside the loader.
                        MetamaskHostProvider.SelectedAccountChanged += MetamaskHostProvider_SelectedAccountChanged_WithLoader;
                        MetamaskHostProvider.NetworkChanged += MetamaskHostProvider_SelectedNetworkChanged_WithLoader;
                    }

                    Logger.LogDebug($"Current network id: {AppState.GameNetworkId}");
                    Logger.LogDebug($"ON INIT IS RIGHT NETWORK: {AppState.RightNetworkUsing}");

                    // A service that is null gives a null address, but a service whose
                    // ContractHandler is null would throw, because only the service access uses ?.
                    var storageAddress = ServiceManager?.StorageService?.ContractHandler.ContractAddress;
                    var cashAddress = ServiceManager?.CrimeCashService?.ContractHandler.ContractAddress;
                    var goldAddress = ServiceManager?.CrimeGoldService?.ContractHandler.ContractAddress;
                    var gameAddress = ServiceManager?.CrimeCashGameService?.ContractHandler.ContractAddress;
                    var bankInteractionAddress = ServiceManager?.CrimeBankInteractionService?.ContractHandler.ContractAddress;
                    var assetManagerAddress = ServiceManager?.AssetManagerService?.ContractHandler.ContractAddress;
                    var marketplaceAddress = ServiceManager?.CrimeMarketplaceService?.ContractHandler.ContractAddress;
                    var nftAssetManagerAddress = ServiceManager?.NFTAssetManagerService?.ContractHandler.ContractAddress;

                    var crimerInfoAddress = ServiceManager?.CrimerInfoService?.ContractHandler.ContractAddress;
                    var crimerInfoStorageAddress = ServiceManager?.CrimerInfoStorageService?.ContractHandler.ContractAddress;
                    var crimerInfoStorageFactoryAddress = ServiceManager?.CrimerInfoStorageFactoryService?.ContractHandler.ContractAddress;
                    var stackingAddress = ServiceManager?.CrimeGoldStakingService?.ContractHandler.ContractAddress;
                    var presaleAddress = ServiceManager?.CrimeGoldPresaleService?.ContractHandler.ContractAddress;
                    var presaleCashAddress = ServiceManager?.CrimeCashPresaleService?.ContractHandler.ContractAddress;
                    var crimeCashGamePoolsAddress = ServiceManager?.CrimeCashGamePoolsService?.ContractHandler.ContractAddress;
                    var crimeCashFortuneWheelAddress = ServiceManager?.CCashFortuneWheelService?.ContractHandler.ContractAddress;
                    

                    // Each address is logged as the text "null" when it is null or empty, so
                    // undeployed contracts show clearly in the log.
                    Logger.LogInformation("Storage: " + (string.IsNullOrEmpty(storageAddress) ? "null" : storageAddress));
                    Logger.LogInformation("Cash: " + (string.IsNullOrEmpty(cashAddress) ? "null" : cashAddress));
                    Logger.LogInformation("Gold: " + (string.IsNullOrEmpty(goldAddress) ? "null" : goldAddress));
                    Logger.LogInformation("Game: " + (string.IsNullOrEmpty(gameAddress) ? "null" : gameAddress));
                    Logger.LogInformation("BankInteraction: " + (string.IsNullOrEmpty(bankInteractionAddress) ? "null" : bankInteractionAddress));
                    Logger.LogInformation("AssetManager: " + (string.IsNullOrEmpty(assetManagerAddress) ? "null" : assetManagerAddress));
                    Logger.LogInformation("nftAssetManager:" + (string.IsNullOrEmpty(nftAssetManagerAddress) ? "null" : nftAssetManagerAddress));
                    Logger.LogInformation("Marketplace: " + (string.IsNullOrEmpty(marketplaceAddress) ? "null" : marketplaceAddress));
                    
                    Logger.LogInformation("Info: " + (string.IsNullOrEmpty(crimerInfoAddress) ? "null" : crimerInfoAddress));
                    Logger.LogInformation("Info Storage: " + (string.IsNullOrEmpty(crimerInfoStorageAddress) ? "null" : crimerInfoStorageAddress));
                    Logger.LogInformation("Info Storage factory: " + (string.IsNullOrEmpty(crimerInfoStorageFactoryAddress) ? "null" : crimerInfoStorageFactoryAddress));
                    Logger.LogInformation("Crime Gold Presale: " + (string.IsNullOrEmpty(presaleAddress) ? "null" : presaleAddress));
                    Logger.LogInformation("Crime Cash Presale: " + (string.IsNullOrEmpty(presaleCashAddress) ? "null" : presaleCashAddress));
                    Logger.LogInformation("Crime Gold Staking: " + (string.IsNullOrEmpty(stackingAddress) ? "null" : stackingAddress));
                    Logger.LogInformation("CrimeCashGamePools: " + (string.IsNullOrEmpty(crimeCashGamePoolsAddress) ? "null" : crimeCashGamePoolsAddress));
                    Logger.LogInformation("CCashFortuneWheel: " + (string.IsNullOrEmpty(crimeCashFortuneWheelAddress) ? "null" : crimeCashFortuneWheelAddress));

                    // A wrong network only redirects; InitializeAppState still runs below and,
                    // finding RightNetworkUsing false, does only the governance check.
                    if (!AppState.RightNetworkUsing)
                    {
                        NavigateToIfNetworkIsInvalid();
                    }

                    // Runs after ServiceManager is initialized and the network ids are set, since
                    // its checks read both.
                    await InitializeAppState();
                }
                else
                {
                    // When the URI contains none of the listed words the page is only watched,
                    // with no redirect to /join.
                    if (UriContains())
                    {
                        await InitializeWithDefaultWeb3();
                        Logger.LogInformation("Watching pages without connected account");
                    }
                    else
                    {
                        // On the admin, join, FAQ and similar pages without an account, the user
                        // is sent to /join unless already on join or a referral page.
                        await InitializeWithDefaultWeb3();
                        NavigateToIfNetworkIsInvalid();
                        Logger.LogDebug("Metamask is installed but account is not connected");
                    }
                }

            }
            else
            {
                // Without Metamask or a stored back-wallet, the app still reads public game data
                // through the default Web3.
                await InitializeWithDefaultWeb3();
                Logger.LogError("Metamask is not available");
            }
        }
        
        /// <summary>
        /// Read-only setup for visitors without an account: only the deployment flags and, when
        /// everything is deployed, the round number and open state are loaded.
        /// </summary>
        private async Task InitializeWithDefaultWeb3()
        {
            _web3 = await MetamaskHostProvider.GetWeb3Async();
            await ServiceManager.Initialize(_web3, Configuration["apiUrl"]);

            AppState.IsEverythingOnSetupDeployed = await ServiceManager.IsEverythingOnSetupDeployed();
            AppState.IsEverythingDeployed = await ServiceManager.IsEverythingDeployed();

            // CrimeCashGameService is only queried once deployment is confirmed, so its contract
            // address is known to exist.
            if (AppState.IsEverythingDeployed)
            {
                AppState.RoundNumber = await ServiceManager.CrimeCashGameService.RoundNumberQueryAsync();
                AppState.IsRoundOpened = await ServiceManager.CrimeCashGameService.IsRoundOpeningQueryAsync();
            }
        }

        /// <summary>
        /// Fills account-specific AppState; it depends on ServiceManager and the network ids set up
        /// earlier in Initialize.
        /// </summary>
        private async Task InitializeAppState()
        {
            // is some reason Metamask return null after initialization
            if (!AppState.IsBackWalletClient)
            {
                AppState.CurrentAccountAddress = await MetamaskHostProvider.GetProviderSelectedAccountAsync();
            }

            // Full player data needs all three conditions: contracts deployed, an account, and the
            // right network.
            if (AppState.IsEverythingDeployed && !string.IsNullOrEmpty(AppState.CurrentAccountAddress) &&
                AppState.RightNetworkUsing)
            {
                Logger.LogInformation("App: deployed");
                if (ServiceManager.CrimeCashGameService != null)
                {
                    AppState.RoundNumber = await ServiceManager.CrimeCashGameService.RoundNumberQueryAsync();
                    if (ServiceManager.StorageService != null)
                    {
                        AppState.IsOwner = await ServiceManager.StorageService
                            .GovernanceQueryAsync(AppState.CurrentAccountAddress);
                    }

                    AppState.IsRoundOpened = await ServiceManager
                        .CrimeCashGameService.IsRoundOpeningQueryAsync();

                    // IsRoundFinished is only refreshed while the round is closed; while it is
                    // open, the last value stays in AppState.
                    if (!AppState.IsRoundOpened)
                    {
                        AppState.IsRoundFinished = await ServiceManager
                            .CrimeCashGameService.IsRoundFinishedQueryAsync();
                    }
                    // Round timing and crimer data are loaded only for an open round.
                    if (AppState.IsRoundOpened)
                    {
                        AppState.RoundStartTimeStamp = await ServiceManager
                            .CrimeCashGameService.RoundStartTimestampQueryAsync();

                        AppState.CurrentRoundDay = await ServiceManager
                            .CrimeCashGameService.RoundDayQueryAsync();

                        if (ServiceManager.CrimerInfoStorageService != null)
                        {
                            // Gets the on-chain crimer record for the account; a record whose
                            // Exist is false is stored as null below.
                            var crimerStructure = (await ServiceManager.CrimerInfoStorageService
                                .GetCrimerQueryAsync(AppState.CurrentAccountAddress)).Crimer;

                            AppState.CurrentCrimer = crimerStructure.Exist != false ? crimerStructure : null;

                            try
                            {
                                // The count is cached under a fixed key for its expiration time;
                                // on failure the error is logged and Criminals keeps its previous
                                // value.
                                AppState.Criminals = await Cache.CallAndCachedAsync<int>(
                                    "GetAllCrimerInfoStoragesBySeasonNumberCount",
                                    ServiceConstants.GetAllCrimerInfoStoragesBySeasonNumberCountCacheExpiration,
                                    () => SubgraphQueryService.
                                        GetAllCrimerInfoStoragesBySeasonNumberCount((int)AppState.RoundNumber)
                                );
                            }
                            catch
                            {
                                Logger.LogError("MainLayout hasn't been counted current \"criminals\" amount \n File: MainLayout.razor, Mthd: InitializeAppState(), code_row: 227");
                            }
                        }

                        Logger.LogInformation($"Current crimer exists: {AppState.CurrentCrimer?.Exist}");
                        Logger.LogInformation($"Current crimer attack: {AppState.CurrentCrimer?.Attack}");
                        Logger.LogInformation($"Current crimer defense: {AppState.CurrentCrimer?.Defense}");
                        Logger.LogInformation($"Current crimer boost: {AppState.CurrentCrimer?.Boost}");
                        Logger.LogInformation($"Current crimer bank: {AppState.CurrentCrimer?.Bank}");
                        Logger.LogInformation($"Current crimer cash: {AppState.CurrentCrimer?.Cash}");
                        Logger.LogInformation($"Current crimer referrals: {AppState.CurrentCrimer?.Referrals}");
                        Logger.LogInformation($"Current crimer protected until: {AppState.CurrentCrimer?.ProtectedUntil}");
                        
                        Logger.LogInformation($"Current crimer protected nft attack: {AppState.CurrentCrimer?.NftPerkAttackBoost}");
                        Logger.LogInformation($"Current crimer protected nft defense: {AppState.CurrentCrimer?.NftPerkDefenseBoost}");
                        Logger.LogInformation($"Current crimer protected nft stake: {AppState.CurrentCrimer?.NftPerkStakeBoost}");
                        Logger.LogInformation($"Current crimer protected nft power: {AppState.CurrentCrimer?.NftPerkPowerBoost}");

                        // If CrimerInfoStorageService was null above, CurrentCrimer still holds
                        // its value from a previous run, so this check can use older data.
                        if (AppState.CurrentCrimer != null && AppState.CurrentCrimer!.Exist != false)
                        {
                            if (ServiceManager.CrimerInfoService != null && ServiceManager.CrimeBankInteractionService != null)
                            {
                                // The daily limit is refreshed only when both services are
                                // present; otherwise the last value of MaxTransactionsPerDay is
                                // used.
                                AppState.MaxTransactionsPerDay = await ServiceManager.CrimeBankInteractionService
                                    .TransactionsPerDayQueryAsync();
                            }
                            
                            if (ServiceManager.CrimerInfoStorageService != null)
                            {
                                // Remaining transactions for today are the limit minus those
                                // already used on CurrentRoundDay; for example, a limit of 10 with
                                // 3 used gives 7.
                                AppState.CurrentTransactions = AppState.MaxTransactionsPerDay -
                                                               (await ServiceManager.CrimerInfoStorageService
                                                                   .GetTransactionsQueryAsync(AppState.CurrentRoundDay,
                                                                       AppState.CurrentAccountAddress));
                            }

                            Logger.LogInformation("Max transactions: " + AppState.MaxTransactionsPerDay.ToString());
                            Logger.LogInformation("Current transactions: " + AppState.CurrentTransactions.ToString());
                            
                            var seasonNumber = AppState.RoundNumber;
                            // A new FarmService is built on each run for the current account, with
                            // the round number used as the season number.
                            var farmService = new FarmService(ServiceManager, AppState.CurrentAccountAddress, Logger, ToastService,
                                Configuration, seasonNumber,
                                Http, MetamaskHostProvider);

                            // Reward data is loaded only for an existing crimer in an open round;
                            // in every other case these AppState fields keep their old values.
                            AppState.IsSeasonUserReward = await farmService.GetSeasonRewardForUser();
                            AppState.UserPoolRewards =
                                await farmService.GetAvailablePoolRewardForUserAsync(AppState.CurrentAccountAddress);
                        }
                    }
                }
            }
            else
            {
                // Fallback path: only the governance flag is refreshed, guarded by both the
                // indexer lookup and the typed property.
                if (ServiceManager["Storage"] != null)
                {
                    if (ServiceManager.StorageService != null)
                    {
                        // With no connected account the query uses an empty string instead of
                        // null.
                        AppState.IsOwner = await ServiceManager.StorageService
                            .GovernanceQueryAsync(AppState.CurrentAccountAddress ?? string.Empty);
                    }
                }
            }

            Logger.LogDebug($"Is current user the owner: {AppState.IsOwner}");
        }

        /// <summary>
        /// Passing true makes the loader count the state change this handler causes, unlike the
        /// false used at startup.
        /// </summary>
        private async Task MetamaskHostProvider_SelectedNetworkChanged_WithLoader(int networkId)
        {
            await Loader.WaitFor(MetamaskHostProvider_SelectedNetworkChanged(networkId), true);
        }

        /// <summary>
        /// Handler for Metamask network switches; it either redirects or runs the full
        /// initialization again.
        /// </summary>
        private async Task MetamaskHostProvider_SelectedNetworkChanged(int networkId)
        {
            Logger.LogDebug($"new network id: {networkId}");
            // Stored before RightNetworkUsing is read, so the check below uses the new network.
            AppState.MetamaskCurrentNetworkId = networkId;

            Logger.LogDebug($"is right network: {AppState.RightNetworkUsing}");

            // On a wrong network only the redirect runs; Initialize is not called again.
            if (!AppState.RightNetworkUsing)
            {
                NavigateToIfNetworkIsInvalid();
            }
            else
            {
                // Navigation to the root happens first, then Initialize rebuilds services and
                // state for the new network.
                NavigationManager.NavigateTo("/");
                await Initialize();
            }

            //Re render components since network changed
            AppState.InvokeStateUpdate();
            // The delay sits inside the task the loader waits for, so the loader stays up at least
            // half a second after the state update.
            await Task.Delay(500);
        }

        /// <summary>
        /// Sends the user to /join, except from referral pages or from join itself.
        /// </summary>
        private void NavigateToIfNetworkIsInvalid()
        {
            // The base-relative path has no leading slash, which is why the tests below use
            // "referral" and "join".
            var page = NavigationManager.ToBaseRelativePath(NavigationManager.Uri);

            Logger.LogDebug("current page: " + page);
            // This is a prefix test, so any page path starting with "referral", including ones
            // with a query or deeper segments, is left where it is.
            if (page.StartsWith("referral"))
            {
                Logger.LogDebug("Page is referral, no redirect");
                return;
            }

            // An exact comparison: "join?x=1" does not equal "join", so such a URI is still
            // navigated to /join.
            if (page == "join")
            {
                return;
            }

            Logger.LogDebug("nav to /join");
            NavigationManager.NavigateTo("/join");
        }

        /// <summary>
        /// Wraps the account handler in the loader with true, the same way as the network handler.
        /// </summary>
        private Task MetamaskHostProvider_SelectedAccountChanged_WithLoader(string account)
        {
            return  Loader.WaitFor(MetamaskHostProvider_SelectedAccountChanged(account), true);  
            
        }

        /// <summary>
        /// Handler for Metamask account switches; it rebuilds the whole state for the new account.
        /// </summary>
        private async Task MetamaskHostProvider_SelectedAccountChanged(string account)
        {
            // Set here as well, although for Metamask users Initialize and InitializeAppState read
            // the account from the provider again.
            AppState.CurrentAccountAddress = account;

            Logger.LogDebug("Metamask account changed!");

            // A full re-run, so ServiceManager, network ids and player data all match the new
            // account.
            await Initialize();
            if (AppState.RightNetworkUsing)
            {
                // The success toast only appears when the new account is on the right network; a
                // wrong network shows no message here.
                ToastService.ShowSuccess("Metamask has set correct network for interaction with website.");
            }
            
            AppState.InvokeStateUpdate();
            // Keeps the loader visible for half a second after the state update, as in the network
            // handler.
            await Task.Delay(500);
        }

    }
}
