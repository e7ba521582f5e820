/*
 * A Blazor page where a connected player chooses which owned NFT weapons and perks fill a limited
 * number of active slots, and then writes that choice to the chain. Initialization reads the slot
 * limits and the currently active ids from the asset manager contract. It pads the chosen lists to
 * the slot count with empty placeholders, loads the owned inventory through subgraph ids plus
 * marketplace lookups, and removes the chosen items from each tab's inventory. The child
 * NftAssetsBody reports edits through Update, which compares the slots with the on-chain snapshot
 * in _oldAssets to enable Save. A separate check against a previous round's contracts offers a
 * button that creates a new crimer there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Client.Services.Http;
using Client.Shared;
using Client.Shared.Components.Button;
using Client.Shared.Dashboard;
using Domain.CrimeNFTItem.ContractDefinition;
using Domain.CrimerInfo;
using Domain.CrimerInfo.ContractDefinition;
using Domain.CrimerInfoStorage;
using Domain.Enums;
using Domain.GraphQl;
using Domain.NFTAssetManager;
using Domain.NFTAssetManager.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Web3;
using NftAssetInfo = Client.Shared.Components.NftAsset.NftAssetComponent.NftAssetInfo;

namespace Client.Pages
{
    [Layout(typeof(Dashboard))]
    [Route("/dashboard/nft-assets")]
    public class DashboardNftAssets : StateDataChangeableBase
    {
        /// <summary>
        /// Blazor sets these injected services before OnInitializedAsync runs, so the null!
        /// initializers only quiet nullable warnings.
        /// </summary>
        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private Client.Services.NethereumServiceManager.ServiceManager ServiceManager { get; set; } = null!;
        [Inject] private Blazored.Modal.Services.IModalService ModalService { get; set; } = null!;
        [Inject] private Nethereum.Metamask.IMetamaskInterop MetamaskInterop { get; set; } = null!;
        [Inject] private Blazored.Toast.Services.IToastService ToastService { get; set; } = null!;
        [Inject] private ILogger Logger { get; set; } = null!;
        [Inject] private IConfiguration Configuration { get; set; } = null!;
        [Inject] private Nethereum.UI.IEthereumHostProvider MetamaskHostProvider { get; set; } = null!;
        [Inject] private IHttpService HttpService { get; set; } = null!;

        /// <summary>
        /// Assigned in Initialize from the Metamask host provider, so SaveAsync and
        /// UnsetFromPreviousRoundAsync, which read the gas price through it, depend on Initialize
        /// having got that far.
        /// </summary>
        private Web3 _web3 = null!;

        /// <summary>
        /// The baseline Update compares against: the active weapon ids followed by the active perk
        /// ids, as last read from the contract by LoadSelectedAssets or after a successful save.
        /// </summary>
        private List<BigInteger> _oldAssets = new List<BigInteger>(); //list of selected ids for weapons and perks

        /// <summary>
        /// A snapshot of the perk slot ids, with -1 placeholders included, taken at load and each
        /// time Update detects a change. Comparing it with the current perk slots catches a slot
        /// turning empty or filled even when the non-placeholder ids compare equal.
        /// </summary>
        private List<BigInteger> _refreshWeaponsList = null!; //used to trigger hasChanges update
        /// <summary>
        /// Each chosen list is a slot array sized to the slot maximum, and each current inventory
        /// list holds owned items not placed in a slot. These instances are handed to NftAssetsBody
        /// on every render, and LoadSelectedAssets and SetupInventories replace them with new
        /// lists.
        /// </summary>
        private List<NftAssetInfo> _currentInventoryWeapons = new List<NftAssetInfo>();
        private List<NftAssetInfo> _chosenAssetsWeapons = new List<NftAssetInfo>();
        private List<NftAssetInfo> _currentInventoryPerks = new List<NftAssetInfo>();
        private List<NftAssetInfo> _chosenAssetsPerks = new List<NftAssetInfo>();

        /// <summary>
        /// Every owned weapon and perk resolved to full details, before SetupInventories splits it
        /// by IsPerk.
        /// </summary>
        private List<NftAssetInfo> _inventory = new List<NftAssetInfo>();

        /// <summary>
        /// While true, the render shows only a loading span; Initialize clears it on both of its
        /// completing paths.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Drives the Save button's disabled state; set by Update, cleared after a save completes
        /// without throwing, and cleared by OnLeave.
        /// </summary>
        private bool _hasChanges;

        /// <summary>
        /// Read from the current asset manager contract; they stay zero when that service is
        /// missing, and then SetCurrentlyActiveNfts adds no placeholders.
        /// </summary>
        private int _maxSlotsForPerks;
        private int _maxSlotsForWeapons;

        private AssetsTabType _selectedTab;
        /// <summary>
        /// Services and fixed contract addresses for the previous round, used only to detect NFTs
        /// still set there and to send the unset transaction.
        /// </summary>
        private CrimerInfoService _previousRoundCrimerInfo = null!;
        private string _previousRoundNFTAssetManagerAddress = "0xBAA3EE0E31FA0178125FBA0FDA916F115544F358";
        private string _previousRoundCrimerInfoAddress = "0x0811F09ED9AA1926A6BBE92E7C524CD9A568EB56";
        /// <summary>
        /// True only when the previous-round asset manager still lists active weapons or perks for
        /// the account and the previous-round crimer storage reports that crimer as not existing;
        /// it controls the unset button.
        /// </summary>
        private bool _haveSettedNFTsInPrevRound;

        /// <summary>
        /// Supplied by an ancestor component; initialization, save and unset all run through its
        /// WaitFor.
        /// </summary>
        [CascadingParameter] public Client.Shared.Components.Loader.Loader Loader { get; set; } = null!;

        /// <summary>
        /// Guards run in a fixed order and the first failing one renders only its message. Sequence
        /// numbers are literals so Blazor's diff can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!AppState.IsMetamaskConnected)
            {
                builder.AddMarkupContent(0, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Connect Metamask before using this page</h2></div>");
                return;
            }

            if (!AppState.IsEverythingDeployed)
            {
                builder.AddMarkupContent(1, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Deploy everything before using this page</h2></div>");
                return;
            }

            if (!AppState.IsRoundOpened)
            {
                builder.AddMarkupContent(2, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Round is not opened yet</h2></div>");
                return;
            }

            if (AppState.CurrentCrimer is null || !AppState.CurrentCrimer.Exist)
            {
                builder.AddMarkupContent(3, "<div class=\"row justify-content-around\"><h2 class=\"text-white\">Please Join the Game.</h2></div>");
                return;
            }

            if (_isLoading)
            {
                builder.AddMarkupContent(4, "<span>Loading...</span>");
                return;
            }

            // Header row with the two tab links and the tips button.
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row mb-30px text-saria-condensed asset-title-text justify-content-center ml-5px");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col col-h asset-title-border-bottom asset-title me-30px " + (_selectedTab == AssetsTabType.Weapons ? "active-link" : ""));
            // ChangeTab runs Update before switching, so edits made on the tab being left are
            // counted in _hasChanges.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ChangeTab(AssetsTabType.Weapons); StateHasChanged(); }));
            builder.AddMarkupContent(10, "<a>attack & defense</a>");
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col col-h asset-title-border-bottom asset-title me-30px " + (_selectedTab == AssetsTabType.Perks ? "active-link" : ""));
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ChangeTab(AssetsTabType.Perks); StateHasChanged(); }));
            builder.AddMarkupContent(14, "<a>perks</a>");
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col tips");
            builder.AddAttribute(17, "style", "display: flex; justify-content: flex-end;");
            builder.OpenComponent<TipsButtonComponent>(18);
            // The tips button calls back through the TipsTogglerEventHandler delegate, to which
            // Initialize attaches TipToggler.
            builder.AddAttribute(19, "TipsTogglerEventHandler", new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
            builder.AddAttribute(20, "TipsArray", GetTipsType(_selectedTab));
            builder.AddAttribute(21, "StyleTipsModal", "margin-top: 3em; height: 60%");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // The two branches use different sequence numbers (22 and 27), so Blazor treats a tab
            // switch as a different NftAssetsBody instance rather than passing new parameters to
            // the same one.
            if (_selectedTab == AssetsTabType.Weapons)
            {
                builder.OpenComponent<NftAssetsBody>(22);
                builder.AddAttribute(23, "ChosenAssets", _chosenAssetsWeapons);
                builder.AddAttribute(24, "MaxSlots", _maxSlotsForWeapons);
                builder.AddAttribute(25, "CurrentInventory", _currentInventoryWeapons);
                // Each edit in the body calls Update, which recomputes whether the Save button is
                // enabled.
                builder.AddAttribute(26, "OnUpdate", EventCallback.Factory.Create(this, Update));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<NftAssetsBody>(27);
                builder.AddAttribute(28, "ChosenAssets", _chosenAssetsPerks);
                builder.AddAttribute(29, "MaxSlots", _maxSlotsForPerks);
                builder.AddAttribute(30, "CurrentInventory", _currentInventoryPerks);
                builder.AddAttribute(31, "OnUpdate", EventCallback.Factory.Create(this, Update));
                builder.CloseComponent();
            }

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row mt-50px");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "col text-center");
            builder.OpenElement(36, "button");
            builder.AddAttribute(37, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative");
            builder.AddAttribute(38, "type", "button");
            // Blazor omits the disabled attribute when the value is false, so the button is
            // enabled exactly when _hasChanges is true.
            builder.AddAttribute(39, "disabled", !_hasChanges);
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs _) => { await Loader.WaitFor(SaveAsync(), true); }));
            builder.AddMarkupContent(41, "\n    save\n    <img class=\"finger-print\" src=\"/icons/fingerprint.svg\" alt=\"fingerprint\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Offered only when Initialize found NFTs still set in the previous round for an
            // account with no crimer there.
            if (_haveSettedNFTsInPrevRound)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "row mt-50px");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "col text-center");
                builder.OpenElement(46, "button");
                builder.AddAttribute(47, "class", "btn btn-interaction text-barlow-condensed btn-text position-relative");
                builder.AddAttribute(48, "type", "button");
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs _) => { await Loader.WaitFor(UnsetFromPreviousRoundAsync(), true); }));
                builder.AddMarkupContent(50, "\n    unset from previous round\n    <img class=\"finger-print\" src=\"/icons/fingerprint.svg\" alt=\"fingerprint\">");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Initialization runs inside the Loader so the page shows its loader until Initialize
        /// finishes.
        /// </summary>
        protected override Task OnInitializedAsync() => Loader.WaitFor(Initialize(), true);

        private async Task Initialize()
        {
            // Returns early only when both flags are false; if just one is false, loading
            // continues and the render guards hide the content instead.
            if (!AppState.IsEverythingDeployed && !AppState.IsRoundOpened)
            {
                return;
            }

            _web3 = await MetamaskHostProvider.GetWeb3Async();
            TipsTogglerEventHandler += TipToggler!;
            // The location handler lets OnLeave warn about unsaved edits when the user navigates
            // away.
            NavigationManager.LocationChanged += OnLeave!;

            _isLoading = true;

            var previousRoundNFTAssetManagerService = new NFTAssetManagerService(_web3, _previousRoundNFTAssetManagerAddress);
            _previousRoundCrimerInfo = new CrimerInfoService(_web3, _previousRoundCrimerInfoAddress);

            // Despite its name this first checks active weapons and queries perks only when there
            // are none, so it becomes true if either list is non-empty.
            var havePerks = (await previousRoundNFTAssetManagerService.GetCurrentlyActiveNFTWeaponsQueryAsync(AppState.CurrentAccountAddress)).Any();
            if (!havePerks)
            {
                havePerks = (await previousRoundNFTAssetManagerService.GetCurrentlyActiveNFTPerksQueryAsync(AppState.CurrentAccountAddress)).Any();
            }

            _haveSettedNFTsInPrevRound = havePerks;

            // Reads the storage contract address from the previous-round CrimerInfo, then asks
            // that storage for the account's crimer. An existing crimer there clears the flag, so
            // the unset button is not offered.
            var currentPlayer = (await new CrimerInfoStorageService(_web3, await _previousRoundCrimerInfo.CrimerInfoStorageQueryAsync()).GetCrimerQueryAsync(AppState.CurrentAccountAddress)).Crimer;
            if (currentPlayer.Exist)
            {
                _haveSettedNFTsInPrevRound = false;
            }

            _selectedTab = AssetsTabType.Weapons;
            if (ServiceManager.NFTAssetManagerService is not null)
            {
                // The BigInteger results are cast to int, which throws OverflowException for
                // values outside the int range. The limits must be read before LoadSelectedAssets
                // because they set how many placeholders pad each slot list.
                _maxSlotsForPerks = (int)await ServiceManager.NFTAssetManagerService.MaximumActiveNFTPerksQueryAsync();
                _maxSlotsForWeapons =
                    (int)await ServiceManager.NFTAssetManagerService.MaximumActiveNFTWeaponsQueryAsync();

                Logger.LogWarning($"_maxSlotsForPerks {_maxSlotsForPerks}");
                Logger.LogWarning($"_maxSlotsForWeapons {_maxSlotsForWeapons}");
            }

            _inventory = new List<NftAssetInfo>();

            // Selecting and putting Weapons and Perks onto Slots section.
            await LoadSelectedAssets();

            // Owned ids come from the subgraph, using the lowercased account address, while item
            // details come from the marketplace contract one id at a time.
            var assetStats =
                await SubgraphQueryService.GetNftAssetsStatisticByUser(AppState.CurrentAccountAddress
                    .ToLowerInvariant());

            // On this path SetupInventories is skipped, so the slots show their loaded items but
            // both inventory lists stay as they were, empty on first load.
            if (ServiceManager?.CrimeMarketplaceService is null || assetStats is null)
            {
                Logger.LogWarning($"ServiceManager?.CrimeMarketplaceService is null {ServiceManager?.CrimeMarketplaceService == null}");
                Logger.LogWarning($"assetStats == null {assetStats == null}");
                _isLoading = false;

                return;
            }

            // Weapon and perk ids are resolved sequentially with one contract query each, so
            // loading time grows with the number of owned assets; IsPerk from the result decides
            // the tab later.
            foreach (var weaponId in assetStats.WeaponIds.Concat(assetStats.PerkIds))
            {
                var nft = await ServiceManager.CrimeMarketplaceService.NftsQueryAsync(weaponId);

                var inventoryItem = new NftAssetInfo
                {
                    Id = nft.Id,
                    Description = nft.Description,
                    Image = nft.Image,
                    Name = nft.Name,
                    Power = nft.Power,
                    From = nft.From,
                    To = nft.To,
                    PerkType = nft.PerkType,
                    WeaponType = nft.WeaponType,
                    IsPerk = nft.IsPerk,
                    IsEmpty = false
                };

                _inventory.Add(inventoryItem);
            }

            // Runs after LoadSelectedAssets so the items already in slots can be subtracted from
            // the inventories.
            SetupInventories();
            _isLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Drops placeholders (IsEmpty or negative id) and keeps order and duplicates; for example
        /// slots [7, -1, 7] give [7, 7].
        /// </summary>
        private List<BigInteger> GetChosenIdsAndUpdateState(IEnumerable<NftAssetInfo> chosenAssets) =>
            chosenAssets.Where(a => !a.IsEmpty && a.Id >= 0).Select(a => a.Id).ToList();

        /// <summary>
        /// Approves the asset manager as operator if needed, sends one SetNfts transaction with
        /// both id lists, then re-reads the active ids as the new baseline. Any exception is logged
        /// and leaves _hasChanges true, because its reset comes last.
        /// </summary>
        private async Task SaveAsync()
        {
            try
            {
                // One gas price is fetched and used for both the approval and the SetNfts
                // transaction.
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

                // setApprovalForAll is requested only when the current account has not yet
                // approved the NFTAssetManager address as an operator; a missing address is passed
                // as an empty string.
                if (ServiceManager.CrimeNFTItemService is not null &&
                    !await ServiceManager.CrimeNFTItemService.IsApprovedForAllQueryAsync(AppState.CurrentAccountAddress,
                        ServiceManager["NFTAssetManager"] ?? string.Empty))
                {
                    var setApprovalForAllFunction = new SetApprovalForAllFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        Operator = ServiceManager["NFTAssetManager"] ?? string.Empty,
                        Approved = true,
                        GasPrice = gasPrice,
                    };

                    await ServiceManager.CrimeNFTItemService.SetApprovalForAllRequestAndWaitForReceiptAsync(
                        setApprovalForAllFunction);
                }

                var activeNFTWeaponsIds = GetChosenIdsAndUpdateState(_chosenAssetsWeapons);
                var activeNFTPerksIds = GetChosenIdsAndUpdateState(_chosenAssetsPerks);

                if (ServiceManager.NFTAssetManagerService is not null)
                {
                    await ServiceManager.NFTAssetManagerService.SetNftsRequestAndWaitForReceiptAsync(
                        new SetNftsFunction
                        {
                            FromAddress = AppState.CurrentAccountAddress,
                            NftPerkIds = activeNFTPerksIds,
                            NftWeaponIds = activeNFTWeaponsIds,
                            GasPrice = gasPrice
                        });

                    // The ids are read back after the receipt so _oldAssets matches what the
                    // contract now holds, in the same weapons-then-perks order as
                    // LoadSelectedAssets.
                    var assetsWeaponsIds = await ServiceManager.NFTAssetManagerService
                        .GetCurrentlyActiveNFTWeaponsQueryAsync(AppState.CurrentAccountAddress);

                    var assetsPerksIds = await ServiceManager.NFTAssetManagerService
                        .GetCurrentlyActiveNFTPerksQueryAsync(AppState.CurrentAccountAddress);

                    _oldAssets = assetsWeaponsIds.Concat(assetsPerksIds).ToList();
                }

                // Reached only when no call above threw.
                _hasChanges = false;
            }
            catch (Exception ex)
            {
                Logger.LogError($"Save changes ex: {ex}");
            }
        }

        /// <summary>
        /// Sends CreateNewCrimer to the previous-round CrimerInfo contract; exceptions are logged,
        /// and the button stays visible unless the receipt succeeds.
        /// </summary>
        private async Task UnsetFromPreviousRoundAsync()
        {
            try
            {
                var gasPrice = await _web3.Eth.GasPrice.SendRequestAsync();

                var receiptCreateNewCrimer = await _previousRoundCrimerInfo.CreateNewCrimerRequestAndWaitForReceiptAsync(
                    new CreateNewCrimerFunction
                    {
                        FromAddress = AppState.CurrentAccountAddress,
                        GasPrice = gasPrice
                    });


                // A receipt status of 1 means the transaction succeeded; any other status leaves
                // the flag set.
                if (receiptCreateNewCrimer.Status == BigInteger.Parse("1"))
                {
                    _haveSettedNFTsInPrevRound = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"UnsetFromPreviousRoundAsync: {ex}");
            }
        }

        /// <summary>
        /// Update runs before the tab changes so the change flag reflects edits made on the tab
        /// being left.
        /// </summary>
        private void ChangeTab(AssetsTabType type)
        {
            Update();
            _selectedTab = type;
            StateHasChanged();
        }

        /// <summary>
        /// Replaces both slot lists with freshly padded ones and resets the _oldAssets and
        /// _refreshWeaponsList baselines; when the asset manager service is missing, both lists are
        /// left empty.
        /// </summary>
        private async Task LoadSelectedAssets()
        {
            _chosenAssetsWeapons.Clear();
            _chosenAssetsPerks.Clear();

            if (ServiceManager.NFTAssetManagerService is not null)
            {
                var assetsWeaponsIds = await ServiceManager.NFTAssetManagerService
                    .GetCurrentlyActiveNFTWeaponsQueryAsync(AppState.CurrentAccountAddress);

                var assetsPerksIds = await ServiceManager.NFTAssetManagerService
                    .GetCurrentlyActiveNFTPerksQueryAsync(AppState.CurrentAccountAddress);


                _oldAssets = assetsWeaponsIds.Concat(assetsPerksIds).ToList();

                _chosenAssetsWeapons = await SetCurrentlyActiveNfts(assetsWeaponsIds, _maxSlotsForWeapons);
                _chosenAssetsPerks = await SetCurrentlyActiveNfts(assetsPerksIds, _maxSlotsForPerks);
                _refreshWeaponsList = new List<BigInteger>();
                // Only perk slot ids, placeholders included, form this snapshot.
                _refreshWeaponsList.AddRange(_chosenAssetsPerks.Select(p => p.Id).ToList());
            }
        }

        /// <summary>
        /// Resolves each id to its details and then pads with empty entries of Id -1 up to
        /// maxAssets. For example, 2 ids and maxAssets 8 give 2 items plus 6 placeholders. More ids
        /// than maxAssets are not trimmed, and if the marketplace service is missing, every slot is
        /// a placeholder.
        /// </summary>
        private async Task<List<NftAssetInfo>> SetCurrentlyActiveNfts(List<BigInteger> selectedIds, int maxAssets)
        {
            var selectedAssetInfos = new List<NftAssetInfo>();
            if (ServiceManager.CrimeMarketplaceService is not null)
            {
                foreach (var id in selectedIds)
                {
                    var nft = await ServiceManager.CrimeMarketplaceService.NftsQueryAsync(id);
                    selectedAssetInfos.Add(
                        new NftAssetInfo
                        {
                            Id = nft.Id,
                            Description = nft.Description,
                            Image = nft.Image,
                            Name = nft.Name,
                            Power = nft.Power,
                            From = nft.From,
                            To = nft.To,
                            PerkType = nft.PerkType,
                            WeaponType = nft.WeaponType,
                            IsPerk = nft.IsPerk,
                            IsEmpty = false
                        });
                }
            }

            while (selectedAssetInfos.Count < maxAssets)
            {
                selectedAssetInfos.Add(new NftAssetInfo
                {
                    IsEmpty = true,
                    Id = -1,
                });
            }

            return selectedAssetInfos;
        }

        private void SetupInventories()
        {
            // Weapons sort by WeaponType ascending, then by Power descending, so the strongest
            // item of each type comes first; perks sort the same way by PerkType.
            _currentInventoryWeapons = _inventory
                .Where(item => !item.IsPerk)
                .OrderBy(x => x.WeaponType)
                .ThenByDescending(x => x.Power)
                .ToList();

            _currentInventoryPerks = _inventory
                .Where(item => item.IsPerk)
                .OrderBy(x => x.PerkType)
                .ThenByDescending(x => x.Power)
                .ToList();

            // removing chosen weapons from inventory
            _chosenAssetsWeapons.ForEach(asset =>
            {
                // Removes one inventory entry per chosen slot, the first with a matching Id, so
                // two slots holding the same id remove two entries when two exist. The range check
                // skips removal when IndexOf finds nothing, as for placeholder slots.
                int index =
                    _currentInventoryWeapons.IndexOf(_currentInventoryWeapons.FirstOrDefault(a => a.Id == asset.Id) ??
                                                     new NftAssetInfo());
                if (index >= 0 && index < _currentInventoryWeapons.Count)
                {
                    _currentInventoryWeapons.RemoveAt(index);
                }
            });
            _currentInventoryWeapons.ForEach(asset => { Logger.LogInformation("Asset: " + asset.WeaponType); });

            // removing chosen perks from inventory
            _chosenAssetsPerks.ForEach(asset =>
            {
                int index =
                    _currentInventoryPerks.IndexOf(_currentInventoryPerks.FirstOrDefault(a => a.Id == asset.Id) ??
                                                   new NftAssetInfo());
                if (index >= 0 && index < _currentInventoryPerks.Count)
                {
                    _currentInventoryPerks.RemoveAt(index);
                }
            });
            _currentInventoryPerks.ForEach(asset => { Logger.LogInformation("Asset: " + asset.PerkType); });
        }

        /// <summary>
        /// Unsaved edits are not kept: leaving the page only shows a warning and clears the flag.
        /// </summary>
        private void OnLeave(object sender, LocationChangedEventArgs args)
        {
            if (!_hasChanges) return;
            ToastService.ShowWarning("You have unsaved changes. Make your changes again and save them.");
            _hasChanges = false;
        }

        /// <summary>
        /// Compares non-placeholder slot ids with _oldAssets by membership and count, plus the perk
        /// slot snapshot, then rerenders. Order is ignored: old [4, 9] against new [9, 4] reports
        /// no change, while old [3, 3] against new [3] differs by count.
        /// </summary>
        private void Update()
        {
            var newAssets = _chosenAssetsPerks.Concat(_chosenAssetsWeapons).Where(a => a.Id != -1 && !a.IsEmpty)
                .Select(a => a.Id).ToList();
            Logger.LogWarning($"Update._chosenAssetsPerks.Count = {_chosenAssetsPerks.Count}");
            Logger.LogWarning($"Update._chosenAssetsWeapons.Count = {_chosenAssetsWeapons.Count}");
            Logger.LogWarning($"Update.newAssets.Count = {newAssets.Count}");
            Logger.LogWarning($"Update._oldAssets.Count = {_oldAssets.Count}");

            Logger.LogDebug("Old assets: ");
            foreach (var c in _oldAssets)
            {
                Logger.LogDebug(c.ToString());
            }

            Logger.LogDebug("New assets: ");
            foreach (var c in newAssets)
            {
                Logger.LogDebug(c.ToString());
            }

            if (_oldAssets.Any(id => !newAssets.Contains(id)) ||
                newAssets.Any(id => !_oldAssets.Contains(id)) ||
                _oldAssets.Count != newAssets.Count ||
                _refreshWeaponsList.Except(_chosenAssetsPerks.Select(p => p.Id).ToList()).Any() ||
                _chosenAssetsPerks.Select(p => p.Id).ToList().Except(_refreshWeaponsList).Any())
            {
                // After a detected change the perk snapshot moves to the current perk slots;
                // _hasChanges stays true through the other checks as long as the ids still differ
                // from _oldAssets.
                _hasChanges = true;
                _refreshWeaponsList = new List<BigInteger>();
                _refreshWeaponsList.AddRange(_chosenAssetsPerks.Select(p => p.Id).ToList());
            }
            else
            {
                _hasChanges = false;
            }

            StateHasChanged();
        }

        private void OnTabChange()
        {
            StateHasChanged();
        }

        public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

        /// <summary>
        /// Initialize attaches TipToggler here; the tips button invokes the delegate through the
        /// lambda built in BuildRenderTree.
        /// </summary>
        public TipsToggled TipsTogglerEventHandler;

        private bool IsTipsDisplayed { get; set; }

        /// <summary>
        /// Flips IsTipsDisplayed and returns the new value.
        /// </summary>
        private Task<bool> TipToggler(MouseEventArgs eventArg)
        {
            return Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);
        }

        /// <summary>
        /// Returns fixed tip text for each tab; any other tab value gives the single entry "none".
        /// </summary>
        private string[] GetTipsType(AssetsTabType type)
        {
            string[] tipsArray = type switch
            {
                AssetsTabType.Weapons => new string[]
                {
                    "To arm yourself and activate your NFT weapons you need to add them into your open NFT slots. Push + to add an NFT weapon.",
                    "Add maximum 8 items into your 8 slots and don’t forget to push “SAVE” after you are done. You can add same or different items.",
                    "Each time you move NFTs there is a transaction cost. You can move up to 8 NFT weapons at one time for a single transaction.",
                    "Weapons increase your attack power, enabling you to loot players who have a weaker defense than your attack power.",
                    "Defense increases your defense making it more difficult for other criminals to steal your loot."
                },
                AssetsTabType.Perks => new string[]
                {
                    "To arm yourself and activate your NFT weapons you need to add them into your open NFT slots. Push + to add an NFT perk.",
                    "Add maximum 3 items into your 3 slots and don’t forget to push “SAVE” after you are done. You can add same or different items.",
                    "Each time you move NFTs there is a transaction cost. You can move up to 3 NFT perks at one time for a single transaction.",
                    "Weapons increase your attack power, enabling you to loot players who have a weaker defense than your attack power.",
                    "Defense increases your defense making it more difficult for other criminals to steal your loot."
                },
                _ => new[] { "none" }
            };

            return tipsArray;
        }
    }
}
