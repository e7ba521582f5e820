/*
 * Blazor page for an on-chain prize wheel with three modes. Two modes roll a weapon or perk NFT
 * through the marketplace contract and are paid in the token held by CrimeGoldService. The third
 * rolls a CCASH multiplier with a per-account cooldown. OnInitializedAsync loads roll counts,
 * prices and the cooldown from the contracts, builds shuffled weapon and perk lists and a 24-slot
 * multiplier list, then fills the wheel and the swiper through JS-backed services. A spin sends a
 * transaction, reads the winning id from a receipt event, finds that prize's index in the list on
 * show, animates both widgets to it, waits, highlights it and shows a result modal.
 * BuildRenderTree reads private fields directly, so every change is followed by StateHasChanged.
 */
using System.Numerics;
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Client.Extensions;
using Client.Models;
using Client.Services;
using Client.Services.FortuneWheel;
using Client.Services.NethereumServiceManager;
using Client.Shared;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Client.Shared.Components.NftAsset;
using Client.Shared.Modals;
using Domain.CCashFortuneWheel.ContractDefinition;
using Domain.CrimeGold.ContractDefinition;
using Domain.CrimeMarketplace.ContractDefinition;
using Domain.Enums;
using Domain.Extensions;
using Domain.GraphQl;
using Domain.GraphQl.Models;
using Domain.Models.Nft;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Nethereum.ABI;
using Nethereum.Contracts;
using Error = Client.Shared.Error;
using Nethereum.Hex.HexTypes;
using Nethereum.RPC.Eth.DTOs;

namespace Client.Pages
{
    /// <summary>
    /// The page is reachable at this route; its markup is built by hand in BuildRenderTree rather
    /// than from a .razor template.
    /// </summary>
    [Route("/fortune-wheel")]
    public class FortuneWheel : StateDataChangeableBase
    {
        #region Properties

        /// <summary>
        /// Weapon prizes in shuffled order. A prize's index in this list is its slot on the wheel
        /// and in the swiper, so StartRouletteNft looks the winner up here by id.
        /// </summary>
        private IList<AssetNFT>? NftWeapons { get; set; }

        /// <summary>
        /// Perk prizes in shuffled order, used the same way as NftWeapons when the perk wheel is
        /// shown.
        /// </summary>
        private IList<AssetNFT>? NftPerks { get; set; }

        /// <summary>
        /// The 24 cash-wheel slots built by InitializeAssets. Several slots can share a multiplier
        /// name, and SpinMultiplier picks the first slot with the winning name.
        /// </summary>
        private IList<AssetNFT>? Multipliers { get; set; }

        [Inject]
        private SubgraphQueryService SubgraphQueryService { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private ServiceManager ServiceManager { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private Services.Http.IHttpService HttpService { get; set; }
        
        [Inject]
        private IJSRuntime Js { get; set; }
        
        [CascadingParameter]
        public Loader Loader { get; set; }
        
        [CascadingParameter]
        public Error? Error { get; set; }
        
        /// <summary>
        /// Signature shared with TipsButtonComponent. The handler returns the tips panel's new
        /// visibility.
        /// </summary>
        public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);

        /// <summary>
        /// Subscribed to TipToggler in OnInitializedAsync. BuildRenderTree invokes it from a
        /// lambda, and that lambda exists only in the branch that needs deployment and an open
        /// round, the same conditions under which the subscription is made.
        /// </summary>
        public TipsToggled TipsTogglerEventHandler;

        #endregion

        #region Public fields

        /// <summary>
        /// NFTs the account may burn for a re-spin, shown in NFTAssetListModal.
        /// GetActualReSpinNftsAsync sets it to null when its lookup fails.
        /// </summary>
        public List<NftAssetComponent.NftAssetInfo> AvailableReSpinNFTs { get; set; } = new();

        #endregion

        #region Private fields

        /// <summary>
        /// Scope attribute added to every element this class builds. It lets Blazor's isolated CSS
        /// selectors match markup that is not produced from a .razor file.
        /// </summary>
        private const string CssScope = "b-x3tkus5g0p";

        private Nethereum.Web3.Web3 _web3;
        /// <summary>
        /// True from the moment a winner is known until its modal closes. While true, the three
        /// wheel-type buttons are disabled.
        /// </summary>
        private bool _isSpinning;
        /// <summary>
        /// Toggles rendering of the re-spin selection modal. ShowAvailableAssetNft flips it, both
        /// from the page button and from the modal's close callback.
        /// </summary>
        private bool _isShowAssetInInventory;
        /// <summary>
        /// Prices in whole tokens, converted from 18-decimal integers. Initialize sets both to 0
        /// when the price query fails.
        /// </summary>
        private decimal _weaponRollPrice;
        private decimal _perkRollPrice;
        /// <summary>
        /// Marketplace roll counters for the current round day. The Spin button is disabled once
        /// the made count reaches the maximum.
        /// </summary>
        private BigInteger _rollsMadeCurrentDay;
        private BigInteger _maximumRollsPerDay;
        private List<CrimeNFT> _assets;
        private List<Multiplier> _multipliers;
        private FortuneWheelService _fortuneWheelService;
        private SwiperService _swiperService;
        private FortuneWheelType _fortuneWheelType;
        /// <summary>
        /// Counters for the cash wheel, kept apart from the marketplace counters and shown only in
        /// Cash mode.
        /// </summary>
        private BigInteger _cCashRollsMadeCurrentDay;
        private BigInteger _cCashMaximumRollsPerDay;
        /// <summary>
        /// Both values are Unix-second quantities read from the cash-wheel contract and truncated
        /// to long when the cooldown end is computed.
        /// </summary>
        private decimal _waitTime; 
        private decimal _lastSpinTime;
        /// <summary>
        /// Remaining cooldown stored as an offset from the Unix epoch: 100 seconds left is 00:01:40
        /// on 1 Jan 1970, so Minute and Second read as the countdown.
        /// </summary>
        private DateTimeOffset _freeSpinDateTimeOffset;
        /// <summary>
        /// The Unix epoch, used as the zero point the countdown is compared against.
        /// </summary>
        private readonly DateTimeOffset _defaultDateTimeOffset = new(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
        /// <summary>
        /// One-second ticker that counts the cooldown down. It is created anew on each Initialize
        /// call that finds the cash-wheel service.
        /// </summary>
        private System.Timers.Timer? _rollTimer;
        /// <summary>
        /// Empty or null means no cooldown is pending. A non-empty value also disables the cash
        /// Spin button.
        /// </summary>
        private string? _freeSpinTimerText;
        #endregion

        /// <summary>
        /// Render sequence numbers are fixed literals for each call site, as Blazor's diffing
        /// needs. Reusing or reordering them would make updates patch the wrong nodes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Branches are checked in order: deployment, then an open round, then loaded assets.
            // Only the last branch renders the wheel, so a page with no NFTs shows just a message.
            if (!AppState.IsEverythingDeployed)
            {
                __builder.AddMarkupContent(0, $"<div class=\"row justify-content-around\" {CssScope}><h2 class=\"text-white\" {CssScope}>Deploy everything before access to this page</h2></div>");
            }
            else if (!AppState.IsRoundOpened)
            {
                __builder.AddMarkupContent(1, $"<div class=\"row justify-content-around\" {CssScope}><h2 class=\"text-white\" {CssScope}>Start the round before access to Balance page</h2></div>");
            }
            else if (_assets == null || !_assets.Any())
            {
                __builder.AddMarkupContent(2, $"<div class=\"row justify-content-around\" {CssScope}><h2 class=\"text-white\" {CssScope}>There is no nfts to roll</h2></div>");
            }
            else
            {
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "container container-fluid");
                __builder.AddAttribute(5, CssScope);

                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "fortune-wheel-spacing");
                __builder.AddAttribute(8, CssScope);

                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "row");
                __builder.AddAttribute(11, CssScope);

                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", "btn-tips-container");
                __builder.AddAttribute(14, CssScope);

                __builder.OpenElement(15, "button");
                __builder.AddAttribute(16, "type", "button");
                __builder.AddAttribute(17, "class", "btn btn-tips text-saria-condensed btn-tips-text btn-tips-re-roll-nft");
                // Opens or closes the re-spin selection modal rendered at the end of this method.
                __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAvailableAssetNft));
                __builder.AddAttribute(19, CssScope);
                __builder.AddContent(20, "ReSpin Old NFT");
                __builder.CloseElement();

                __builder.AddMarkupContent(21, "\n");

                __builder.OpenComponent<TipsButtonComponent>(22);
                // Wraps the delegate field in a lambda, so the field is read when the button is
                // clicked rather than when the tree is built.
                __builder.AddAttribute(23, "TipsTogglerEventHandler", new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
                __builder.AddAttribute(24, "TipsArray", CurrentTipsFortuneWheelType(_fortuneWheelType));
                __builder.AddAttribute(25, "Title", GetCurrentNameTips(_fortuneWheelType));
                __builder.AddAttribute(26, "StyleTipsModal", "margin-top: 3em; height: 30%;");
                __builder.CloseComponent();

                __builder.CloseElement();

                __builder.AddMarkupContent(27, "\n");

                __builder.OpenElement(28, "div");
                __builder.AddAttribute(29, "class", "col-12 col-md-8 col-xl-4 offset-md-2 offset-xl-4 text-center");
                __builder.AddAttribute(30, "style", "margin-top: -2.8em;");
                __builder.AddAttribute(31, CssScope);

                // Cash mode shows the cash-wheel counters; weapon and perk modes share the
                // marketplace counters. Example: a maximum of 5 with 2 made shows 3 rolls left.
                if (_fortuneWheelType == FortuneWheelType.Cash)
                {
                    __builder.OpenElement(32, "div");
                    __builder.AddAttribute(33, "class", "d-flex flex-column see");
                    __builder.AddAttribute(34, CssScope);

                    __builder.OpenElement(35, "span");
                    __builder.AddAttribute(36, "class", "text-white");
                    __builder.AddAttribute(37, CssScope);
                    __builder.AddContent(38, "Maximum NFT Rolls per day: ");
                    __builder.AddContent(39, _cCashMaximumRollsPerDay);
                    __builder.CloseElement();

                    __builder.AddMarkupContent(40, "\n");

                    __builder.OpenElement(41, "span");
                    __builder.AddAttribute(42, "class", "text-white");
                    __builder.AddAttribute(43, CssScope);
                    __builder.AddContent(44, "Rolls left for current day: ");
                    __builder.AddContent(45, _cCashMaximumRollsPerDay - _cCashRollsMadeCurrentDay);
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(46, "div");
                    __builder.AddAttribute(47, "class", "d-flex flex-column see");
                    __builder.AddAttribute(48, CssScope);

                    __builder.OpenElement(49, "span");
                    __builder.AddAttribute(50, "class", "text-white");
                    __builder.AddAttribute(51, CssScope);
                    __builder.AddContent(52, "Maximum NFT Rolls per day: ");
                    __builder.AddContent(53, _maximumRollsPerDay);
                    __builder.CloseElement();

                    __builder.AddMarkupContent(54, "\n");

                    __builder.OpenElement(55, "span");
                    __builder.AddAttribute(56, "class", "text-white");
                    __builder.AddAttribute(57, CssScope);
                    __builder.AddContent(58, "Rolls left for current day: ");
                    __builder.AddContent(59, _maximumRollsPerDay - _rollsMadeCurrentDay);
                    __builder.CloseElement();

                    __builder.CloseElement();
                }

                __builder.OpenElement(60, "div");
                __builder.AddAttribute(61, "class", "btn-group small-btn");
                __builder.AddAttribute(62, CssScope);

                __builder.OpenElement(63, "button");
                __builder.AddAttribute(64, "type", "button");
                __builder.AddAttribute(65, "class", "btn btn-border-orange s-btn " + (_fortuneWheelType.Equals(FortuneWheelType.Weapon) ? "active" : ""));
                // Each tab reloads the wheel and swiper contents for its type, then re-renders so
                // the active class moves to the tab just clicked.
                __builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await ChangeRoulettePrizes(FortuneWheelType.Weapon);
                    StateHasChanged();
                }));
                __builder.AddAttribute(67, "disabled", _isSpinning);
                __builder.AddAttribute(68, CssScope);
                __builder.AddMarkupContent(69, "\n    weapons\n");
                __builder.CloseElement();

                __builder.AddMarkupContent(70, "\n");

                __builder.OpenElement(71, "button");
                __builder.AddAttribute(72, "type", "button");
                __builder.AddAttribute(73, "class", "btn btn-border-orange s-btn " + (_fortuneWheelType.Equals(FortuneWheelType.Perk) ? "active" : ""));
                __builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await ChangeRoulettePrizes(FortuneWheelType.Perk);
                    StateHasChanged();
                }));
                __builder.AddAttribute(75, "disabled", _isSpinning);
                __builder.AddAttribute(76, "style", "border-radius: 0px 0px 0px 0px;");
                __builder.AddAttribute(77, CssScope);
                __builder.AddMarkupContent(78, "\n    perks\n");
                __builder.CloseElement();

                __builder.AddMarkupContent(79, "\n");

                __builder.OpenElement(80, "button");
                __builder.AddAttribute(81, "type", "button");
                __builder.AddAttribute(82, "class", "btn btn-border-orange s-btn " + (_fortuneWheelType.Equals(FortuneWheelType.Cash) ? "active" : ""));
                __builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await ChangeRoulettePrizes(FortuneWheelType.Cash);
                    StateHasChanged();
                }));
                __builder.AddAttribute(84, "disabled", _isSpinning);
                __builder.AddAttribute(85, CssScope);
                __builder.AddMarkupContent(86, "\n    cash\n");
                __builder.CloseElement();

                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.AddMarkupContent(87, "\n");

                __builder.OpenElement(88, "div");
                __builder.AddAttribute(89, "class", "row mt-60px m-t");
                __builder.AddAttribute(90, CssScope);

                __builder.OpenElement(91, "div");
                __builder.AddAttribute(92, "class", "col text-center");
                __builder.AddAttribute(93, CssScope);

                // The cash Spin button shows the cooldown text in place of a price. The NFT Spin
                // button shows the current type's price in whole tokens.
                if (_fortuneWheelType == FortuneWheelType.Cash)
                {
                    __builder.OpenElement(94, "button");
                    __builder.AddAttribute(95, "type", "button");
                    __builder.AddAttribute(96, "class", "btn btn-spin small-btn");
                    __builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await SpinMultiplier()));
                    // Disabled when the daily cash limit is reached or while a cooldown countdown
                    // is running.
                    __builder.AddAttribute(98, "disabled", _cCashRollsMadeCurrentDay >= _cCashMaximumRollsPerDay || !string.IsNullOrEmpty(_freeSpinTimerText));
                    __builder.AddAttribute(99, CssScope);
                    __builder.AddMarkupContent(100, "\n    Spin ");
                    __builder.AddContent(101, _freeSpinTimerText ?? "");
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(102, "button");
                    __builder.AddAttribute(103, "type", "button");
                    __builder.AddAttribute(104, "class", "btn btn-spin small-btn");
                    __builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await StartRouletteNft()));
                    // Only the daily limit is checked here. Balance and allowance are checked in
                    // StartRouletteNft when the button is clicked.
                    __builder.AddAttribute(106, "disabled", _rollsMadeCurrentDay >= _maximumRollsPerDay);
                    __builder.AddAttribute(107, CssScope);
                    __builder.AddMarkupContent(108, "\n    Spin ");
                    __builder.AddContent(109, $"({(_fortuneWheelType == FortuneWheelType.Weapon ? _weaponRollPrice : _perkRollPrice)}) Crime");
                    __builder.CloseElement();
                }

                __builder.CloseElement();
                __builder.CloseElement();

                __builder.AddMarkupContent(110, "\n\n");

                // The swiper and wheel containers are left empty here. The JS-backed services fill
                // them later, and since this is raw markup, Blazor's diffing does not touch the
                // inserted items.
                __builder.AddMarkupContent(111,
                    $"<div class=\"fortune-wheel-slider-wrapper\" {CssScope}>" +
                    $"<div class=\"fortune-wheel-slider swiper\" {CssScope}>" +
                    $"<div id=\"swiper-list\" class=\"swiper-wrapper\" {CssScope}></div>" +
                    "</div></div>\n\n");

                __builder.AddMarkupContent(112,
                    $"<div class=\"row justify-content-center fortune-wheel-wrapper\" style=\"margin-top: 40px;\" {CssScope}>" +
                    $"<div id=\"fortune-wheel-block\" class=\"fortune-wheel\" {CssScope}><ul id=\"fortune-wheel-list\" {CssScope}></ul></div>\n" +
                    $"<div class=\"fortune-wheel-arrow\" {CssScope}>" +
                    $"<svg width=\"224\" height=\"520\" viewBox=\"0 0 224 520\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" {CssScope}>" +
                    $"<path d=\"M112 263.999L138.399 299.199C138.399 299.199 127.999 295.999 111.999 295.999C95.9991 295.999 85.5991 299.199 85.5991 299.199L112 263.999Z\" fill=\"#EB9735\" {CssScope}></path>\n" +
                    $"<circle cx=\"112\" cy=\"408\" r=\"112\" fill=\"url(#paint0_linear_11:8)\" {CssScope}></circle>\n" +
                    $"<path opacity=\"0.5\" d=\"M111.837 263.999L150.401 -7.15256e-05H75.2012L111.837 263.999Z\" fill=\"url(#paint1_linear_11:8)\" {CssScope}></path>\n" +
                    $"<defs {CssScope}>" +
                    $"<linearGradient id=\"paint0_linear_11:8\" x1=\"15.5949\" y1=\"311.508\" x2=\"248.202\" y2=\"351.852\" gradientUnits=\"userSpaceOnUse\" {CssScope}>" +
                    $"<stop stop-color=\"#292929\" offset {CssScope}></stop>\n" +
                    $"<stop offset=\"1\" stop-color=\"#6F6F6F\" {CssScope}></stop></linearGradient>\n" +
                    $"<linearGradient id=\"paint1_linear_11:8\" x1=\"76.7404\" y1=\"263.999\" x2=\"161.344\" y2=\"260.444\" gradientUnits=\"userSpaceOnUse\" {CssScope}>" +
                    $"<stop stop-color=\"#EB9735\" offset {CssScope}></stop>\n" +
                    $"<stop offset=\"1\" stop-color=\"#53504D\" stop-opacity=\"0\" {CssScope}></stop></linearGradient>" +
                    "</defs></svg></div></div>");

                __builder.CloseElement();
                __builder.CloseElement();
            }

            // Rendered outside the branches above. The prices shown are half the roll prices,
            // matching the halving GetRollPrice applies to a re-spin.
            if (_isShowAssetInInventory)
            {
                __builder.OpenComponent<NFTAssetListModal>(113);
                __builder.AddAttribute(114, "NFTAssetInfoList", AvailableReSpinNFTs);
                __builder.AddAttribute(115, "CurrenItem", EventCallback.Factory.Create<NftAssetComponent.NftAssetInfo>(this, ChoseItem));
                __builder.AddAttribute(116, "IsClose", EventCallback.Factory.Create<bool>(this, ShowAvailableAssetNft));
                __builder.AddAttribute(117, "OnConfirmationWindow", true);
                __builder.AddAttribute(118, "PricePerks", (_perkRollPrice / 2).ToString("0.000000"));
                __builder.AddAttribute(119, "PriceWeapons", (_weaponRollPrice / 2).ToString("0.000000"));
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Returns the countdown text only when a last spin is recorded, the cooldown end lies
        /// after the epoch, and minutes or seconds are non-zero. Example: last spin 1000, wait 300,
        /// now 1200 leaves 100 seconds, giving "(in 1 Mins 40 Seconds)". Once that time is past,
        /// the offset falls at or before the epoch and the result is "".
        /// </summary>
        private string IsFreeSpinTimerTextShow()
        {
            if (_lastSpinTime != decimal.Zero && 
                _freeSpinDateTimeOffset.UtcDateTime > _defaultDateTimeOffset.UtcDateTime &&
                (_freeSpinDateTimeOffset.Minute != 0 || _freeSpinDateTimeOffset.Second != 0))
            {
                return $"(in {_freeSpinDateTimeOffset.Minute} Mins {_freeSpinDateTimeOffset.Second} Seconds)";
            }

            return "";
        }

        protected override async Task OnInitializedAsync()
        {
            // Leaves everything unloaded when the game is not ready. BuildRenderTree shows only a
            // message in that case, so no field set below is needed.
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened)
            {
                return;
            }

            _web3 = await EthereumHostProvider.GetWeb3Async();
            _fortuneWheelService = new FortuneWheelService(Js);
            _swiperService = new SwiperService(Js);
            
            TipsTogglerEventHandler += TipToggler;

            // Contract state and asset lists are both loaded under the Loader before the first
            // full render.
            await Loader.WaitForAll(Initialize(),
                                    InitializeAssets());

            // Renders with the loaded assets so the wheel and swiper containers, which appear only
            // when _assets is non-empty, are in the page before the services fill them.
            StateHasChanged();

            if (_assets != null && _assets.Any())
            {
                await DisplayImageOnSwiper(NftWeapons);
                await DisplayImageOnPage(NftWeapons);
                // we want to initialize our swiper only when it's fill in with images.
                await _swiperService.InitializeSwiper();
            }

            // The weapon tab starts active, matching the weapon lists loaded into the wheel just
            // above.
            _fortuneWheelType = FortuneWheelType.Weapon;
            StateHasChanged();
        }

        /// <summary>
        /// Builds every prize list from the marketplace NFTs and the cash-wheel multipliers. Image
        /// paths come from the configured apiUrl.
        /// </summary>
        private async Task InitializeAssets()
        {
            _assets = (await GetAssets()).ToList();

            // Weapons are the non-perk NFTs except ids 0, 1, 15 and 16. Shuffling changes only
            // slot positions, because spins locate the winner by id.
            NftWeapons = _assets.Where(x => x.IsPerk is false && x.Id != 0 && x.Id != 1 && x.Id != 15 && x.Id != 16)
                                .Select(x => new AssetNFT { Id = x.Id, Name = x.Name, ImagePath = $"{Configuration["apiUrl"]}/images/nft-{x.Id}.png" })
                                .ToList()
                                .Shuffle();

            NftPerks = _assets.Where(x => x.IsPerk)
                              .Select(x => new AssetNFT { Id = x.Id, Name = x.Name, ImagePath = $"{Configuration["apiUrl"]}/images/nft-{x.Id}.png" })
                              .ToList()
                              .Shuffle();

            // Runs after _assets is set, since the re-spin list is built from entries of _assets.
            AvailableReSpinNFTs = await GetActualReSpinNftsAsync();

            _multipliers = (await GetMultipliers()).ToList();

            Multipliers = new List<AssetNFT>();

            // Counts the multipliers named neither 0x nor 40x. That count shifts the id lookups in
            // the slot loop below.
            var assetsToRemove = _multipliers.Where(multiplier => multiplier.Name.ToLower() != "0x" && multiplier.Name.ToLower() != "40x").ToList();

            // Slot 1 is always 0x and slot 12 is always 40x. The other slots reuse ids in runs: 2
            // to 7 take ids 2 to 7; 8 to 11 take i minus the count; 13 to 18 take i plus 1 minus
            // twice the count; 19 to 24 take i plus 1 minus three times it. With a count of 6,
            // slots 8 to 11 get ids 2 to 5, slots 13 to 18 and 19 to 24 get ids 2 to 7. First
            // throws if an id or name is missing.
            for (int i = 1; i <= 24; i++)
            {
                var multiplier = i switch
                { 
                    1 => _multipliers.First(multiplier => multiplier.Name.ToLower() == "0x"),
                    <= 7 and > 1 => _multipliers.First(multiplier => multiplier.Id == i),
                    <= 11 and >= 8 => _multipliers.First(multiplier => multiplier.Id == i - assetsToRemove.Count),
                    12 => _multipliers.First(multiplier => multiplier.Name.ToLower() == "40x"),
                    >= 13 and <= 18 => _multipliers.First(multiplier => multiplier.Id == i + 1 - assetsToRemove.Count * 2),
                    <= 24 => _multipliers.First(multiplier => multiplier.Id == i + 1 - assetsToRemove.Count * 3),
                    _ => new Multiplier()
                };

                var assetNft = new AssetNFT
                {
                    Id = i,
                    Name = multiplier.Name,
                    ImagePath = Configuration["apiUrl"] + "/" + multiplier.Image
                };

                Logger.LogWarning("mult " + multiplier.Image);

                Multipliers.Add(assetNft);
            }
        }

        /// <summary>
        /// Reloads the counters, prices and cooldown from the contracts. SpinMultiplier calls it
        /// after each cash spin, and the timer calls it when the cooldown ends.
        /// </summary>
        private async Task Initialize()
        {
            try
            {
                // Only the marketplace reads sit in the try. A failure here zeroes both prices and
                // leaves the roll counters as they were.
                if (ServiceManager.CrimeMarketplaceService != null)
                {
                    _rollsMadeCurrentDay = await ServiceManager
                        .CrimeMarketplaceService
                        .RollsAtDayQueryAsync(AppState.RoundNumber, AppState.CurrentRoundDay);
                    _maximumRollsPerDay = await ServiceManager
                        .CrimeMarketplaceService
                        .MaximumRollsPerDayQueryAsync();
                    // ToDecimal(18) shifts the integer price by 18 decimal places, so
                    // 1500000000000000000 becomes 1.5.
                    _weaponRollPrice = (await ServiceManager.CrimeMarketplaceService.GetRollRandomWeaponCostQueryAsync())
                        .ToDecimal(18);
                    _perkRollPrice = (await ServiceManager.CrimeMarketplaceService.GetRollRandomPerkCostQueryAsync()).ToDecimal(18);
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical($"Cannot get roll cost." +
                                    $"Set default values. Ex message: {e}");
                _weaponRollPrice = 0;
                _perkRollPrice = 0;
            }

            if (ServiceManager.CCashFortuneWheelService != null)
            {
                _cCashRollsMadeCurrentDay = await ServiceManager
                    .CCashFortuneWheelService
                    .RollsAtDayQueryAsync(AppState.RoundNumber, AppState.CurrentRoundDay);
                _cCashMaximumRollsPerDay = await ServiceManager
                    .CCashFortuneWheelService
                    .MaxRollsPerDayQueryAsync();
                _rollTimer = new System.Timers.Timer(1000);
                
                
                // The last spin time and the wait time are contract integers converted with no
                // decimal shift, so they stay in seconds.
                _lastSpinTime = (await ServiceManager.CCashFortuneWheelService.SpinTimeByAddressQueryAsync(AppState.CurrentAccountAddress)).ToDecimal(0);
                _waitTime = (await ServiceManager.CCashFortuneWheelService.GetWaitTimeQueryAsync(new GetWaitTimeFunction(){ FromAddress = AppState.CurrentAccountAddress })).ToDecimal(0);
                // Stores the seconds left until the next free spin as an epoch offset. A negative
                // remainder lands before 1970, which both IsFreeSpinTimerTextShow and the check
                // below treat as no cooldown.
                _freeSpinDateTimeOffset = 
                    DateTimeOffset.FromUnixTimeSeconds((long)_lastSpinTime + (long)_waitTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                _freeSpinTimerText = IsFreeSpinTimerTextShow();

                // Starts the countdown only when time remains and the timer is not already
                // running.
                if (_freeSpinDateTimeOffset > _defaultDateTimeOffset && !_rollTimer.Enabled)
                {
                    _rollTimer.Start();
                    _rollTimer.Elapsed += async (_, _) =>
                    {
                        // Each tick takes one second off the remaining time. At or below the
                        // epoch, the timer is stopped and disposed and Initialize reloads the
                        // state.
                        var timestamp = _freeSpinDateTimeOffset.ToUnixTimeSeconds() - 1;

                        if (timestamp <= _defaultDateTimeOffset.ToUnixTimeSeconds())
                        {
                            _rollTimer?.Stop();
                            _rollTimer?.Dispose();
                            StateHasChanged();
                            await Initialize();
                        }
                        
                        // The decremented value is stored after the end-of-cooldown branch as
                        // well. IsFreeSpinTimerTextShow then returns "" for it, which re-enables
                        // the Spin button.
                        _freeSpinDateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
                        _freeSpinTimerText = IsFreeSpinTimerTextShow();
                        
                        
                        StateHasChanged();
                    };
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Returns an empty list when the marketplace service is missing, which makes
        /// BuildRenderTree show the no-NFTs message.
        /// </summary>
        private async Task<IEnumerable<CrimeNFT>> GetAssets()
        {
            List<CrimeNFT> returnList = new();

            if (ServiceManager.CrimeMarketplaceService != null)
            {
                returnList = (await ServiceManager.CrimeMarketplaceService?.GetAllNftsQueryAsync()!).ReturnValue1;
            }

            return returnList;
        }

        /// <summary>
        /// Returns an empty list when the cash-wheel service is missing. In that case
        /// InitializeAssets' First calls throw while building the slots.
        /// </summary>
        private async Task<IEnumerable<Multiplier>> GetMultipliers()
        {
            var returnList = new List<Multiplier>();

            if (ServiceManager.CCashFortuneWheelService != null)
            {
                returnList = (await ServiceManager.CCashFortuneWheelService?.GetMultipliersQueryAsync()!).ReturnValue1;
            }

            return returnList;
        }

        /// <summary>
        /// Loads the given prizes into the wheel through the JS-backed service, then requests a
        /// render.
        /// </summary>
        private async Task DisplayImageOnPage(IEnumerable<AssetNFT> assetNfTs)
        {
            await _fortuneWheelService.LoadAssetNFTOnPage(assetNfTs);
            StateHasChanged();
        }

        /// <summary>
        /// Loads the given prizes into the swiper. The swiper must be initialized again after this,
        /// as the callers do.
        /// </summary>
        private async Task DisplayImageOnSwiper(IEnumerable<AssetNFT> assetNfTs)
        {
            await _swiperService.FillSwiper(assetNfTs);
            StateHasChanged();
        }

        /// <summary>
        /// Cash spin: sends the roll transaction, finds the winning slot by multiplier name,
        /// animates it and shows the payout. On a failed roll it logs and returns before
        /// _isSpinning is set, so the tabs stay enabled.
        /// </summary>
        private async Task SpinMultiplier()
        {
            Multiplier winnerNft;
            BigInteger amount;

            try
            {
                var result = await Loader.WaitFor(RollRandomMultiplier());
                winnerNft = result.Multiplier.ReturnValue1;
                amount = result.Amount;
            }
            catch (Exception e)
            {
                Logger.LogError($"Error occured in FortuneWheel. Ex message: {e}");
                return;
            }

            var winningId = (int)winnerNft.Id;
            Logger.LogDebug($"Winner NFT id: {winningId}");
            _isSpinning = true;

            // Matches by name, so the winner lands on the first of the slots that share that
            // multiplier.
            var take_randomAssetNFT = Multipliers.First(v => v.Name == winnerNft.Name);
            var randomAssetNftIndex = Multipliers.IndexOf(take_randomAssetNFT);

            await _fortuneWheelService.SpinTheWheel(Multipliers, randomAssetNftIndex);
            await _swiperService.SwipeTheSwiper(take_randomAssetNFT.ImagePath!, randomAssetNftIndex);

            StateHasChanged();

            // The winning card is highlighted only after this fixed 10.2-second pause that follows
            // the start of both animations.
            await Task.Delay(10200);
            
            await _fortuneWheelService.ActiveWinningCard(randomAssetNftIndex);
            await _swiperService.SwiperActiveWinningCard(randomAssetNftIndex);

            // Updates the count shown at once. Initialize below then reloads it and the cooldown
            // from the contract.
            _cCashRollsMadeCurrentDay++;

            await DisplayModalMultiplierNft(take_randomAssetNFT, amount);
            _isSpinning = false;
            await Initialize();
        }

        /// <summary>
        /// Weapon or perk roll, or a re-spin when isReSpin is set. It checks membership, balance
        /// and allowance, sends the transaction, then animates and reports the winner. A re-spin
        /// passes the id of the NFT that the contract burns.
        /// </summary>
        private async Task StartRouletteNft(bool isReSpin = false, int reSpinNftId = 0)
        {
            var crimerInfo = AppState.CurrentCrimer;

            if (crimerInfo == null || !crimerInfo.Exist)
            {
                ToastService.ShowInfo("Please, Join To The Game to get accessible to The Fortune Wheel.");
                return;
            }

            if (ServiceManager.CrimeGoldService == null)
            {
                return;
            }

            var userBalance = await ServiceManager.CrimeGoldService.BalanceOfQueryAsync(AppState.CurrentAccountAddress);
            // A re-spin needs only half the roll price, as GetRollPrice computes.
            var weaponPrice = await GetRollPrice(isReSpin);

            // Not enough tokens: a modal is shown and no transaction is sent.
            if (userBalance < weaponPrice)
            {
                await DisplayModalPancakeSwap();
                return;
            }

            var crimeAllowed = await GetCrimeApprovedAmount();

            // When the allowance is zero or below the price, the marketplace is approved for the
            // maximum uint256 amount, so later rolls skip this step until that allowance is used
            // up.
            if (crimeAllowed == BigInteger.Zero || crimeAllowed < weaponPrice)
            {
                var gasPriceApprove = await _web3.Eth.GasPrice.SendRequestAsync();

                var approveFunction = new ApproveFunction
                {
                    Amount = IntType.MAX_UINT256_VALUE,
                    Spender = ServiceManager["CrimeMarketplace"] ?? string.Empty,
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPriceApprove
                };

                try
                {
                    // The roll goes ahead only after the approval receipt arrives; a failed
                    // approval ends the method.
                    await Loader.WaitFor(ServiceManager.CrimeGoldService.ApproveRequestAndWaitForReceiptAsync(approveFunction));
                }
                catch (Exception e)
                {
                    Logger.LogError(e.Message);
                    return;
                }
            }

            CrimeNFT? assetNft;

            try
            {
                if (isReSpin && reSpinNftId >= 0)
                {
                    assetNft = await Loader.WaitFor(ReSpinRandomNFT(reSpinNftId));
                }
                else
                {
                    // The Cash type has no NFT roll and throws here. The throw is caught below,
                    // logged, and the method returns.
                    assetNft = _fortuneWheelType switch
                    {
                        FortuneWheelType.Weapon => await Loader.WaitFor(RollRandomWeapon()),
                        FortuneWheelType.Perk => await Loader.WaitFor(RollRandomPerk()),
                        _ => throw new ArgumentOutOfRangeException()
                    };
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"Error occured in FortuneWheel. Ex message: {e}");
                return;
            }

            // RollRandomWeapon and RollRandomPerk return null when the balance is too low, and the
            // Find calls return null for an unknown id.
            if (assetNft == null)
            {
                Logger.LogError("Winner NFT obj is null");
                return;
            }

            Logger.LogDebug($"Winner NFT id: {assetNft.Id}");
            _isSpinning = true;

            var randomAssetNft = (int)assetNft.Id;
            Logger.LogInformation("randomAssetNft: " + randomAssetNft);

            int randomAssetNftIndex;

            // The winner's slot is its index in the shuffled list for the current type. First
            // throws if the rolled id is not in that list.
            if (_fortuneWheelType == FortuneWheelType.Weapon)
            {
                var take_randomAssetNFT = NftWeapons.First(v => v.Id == randomAssetNft);
                randomAssetNftIndex = NftWeapons.IndexOf(take_randomAssetNFT);

                await _fortuneWheelService.SpinTheWheel(NftWeapons, randomAssetNftIndex);
                await _swiperService.SwipeTheSwiper(take_randomAssetNFT.ImagePath!, randomAssetNftIndex);
            }
            else
            {
                var take_randomAssetNFT = NftPerks.First(v => v.Id == randomAssetNft);
                randomAssetNftIndex = NftPerks.IndexOf(take_randomAssetNFT);

                await _fortuneWheelService.SpinTheWheel(NftPerks, randomAssetNftIndex);
                await _swiperService.SwipeTheSwiper(take_randomAssetNFT.ImagePath!, randomAssetNftIndex);
            }

            StateHasChanged();

            Logger.LogWarning($"active index = {randomAssetNftIndex}");

            await Task.Delay(10200);

            await _fortuneWheelService.ActiveWinningCard(randomAssetNftIndex);
            await _swiperService.SwiperActiveWinningCard(randomAssetNftIndex);

            // Counts the roll locally. Unlike the cash spin, nothing reloads the counter from the
            // contract here.
            _rollsMadeCurrentDay++;

            // The modal can start another re-spin itself, so the code after this line runs only
            // once that chain ends.
            await DisplayModalWinningNft(_assets, randomAssetNft);


            _isSpinning = false;

            // Refreshes the re-spin list because a roll or re-spin adds or burns an NFT.
            AvailableReSpinNFTs = await GetActualReSpinNftsAsync();
        }

        /// <summary>
        /// Sends the re-roll transaction that burns reRollNftId. The prize is read from the first
        /// ReRollRandomItem event in the receipt and matched in _assets.
        /// </summary>
        private async Task<CrimeNFT> ReSpinRandomNFT(int reRollNftId)
        {
            var reRollRandomaHadler = _web3.Eth.GetContractTransactionHandler<ReRollRandomItemFunction>();
            var gasPriceRoll = await _web3.Eth.GasPrice.SendRequestAsync();
            
            var reRollRandomItemFunction = new ReRollRandomItemFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                GasPrice = gasPriceRoll,
                BurnItemId = reRollNftId
            };
            
            
            var gasEstimateRoll = await reRollRandomaHadler.EstimateGasAsync(ServiceManager["CrimeMarketplace"], reRollRandomItemFunction);
            // The gas limit is set to three times the node's estimate, leaving room above the
            // estimate.
            reRollRandomItemFunction.Gas = gasEstimateRoll.Value * 3;

            Logger.LogWarning($"rollRandomWeaponFunction.Gas = {reRollRandomItemFunction.Gas}");

            var rollResult = await ServiceManager.CrimeMarketplaceService!
                .ReRollRandomItemRequestAndWaitForReceiptAsync(reRollRandomItemFunction);

            var ev = rollResult.DecodeAllEvents<ReRollRandomItemEventDTO>().First().Event;
            return _assets.Find(item => item.Id == ev.NftId);
        }

        /// <summary>
        /// Checks the weapon price against the balance again, then sends the roll and returns the
        /// asset whose id matches the event's WeaponId.
        /// </summary>
        private async Task<CrimeNFT?> RollRandomWeapon()
        {
            var weaponRollCostPrice = await ServiceManager
                .CrimeMarketplaceService
                .GetRollRandomWeaponCostQueryAsync();
            Logger.LogDebug($"weapon roll cost price: {weaponRollCostPrice}");
            var crimeBalance = await ServiceManager.CrimeGoldService
                                .BalanceOfQueryAsync(AppState.CurrentAccountAddress);
            // Returns null, with an error toast, when the balance is below the price; the caller
            // then logs and stops.
            if (crimeBalance < weaponRollCostPrice)
            {
                ToastService.ShowError($"Insufficient ETH balance. Roll price is: {weaponRollCostPrice.ToDecimal(18)} ETH");
                return null;
            }


            var rollRandomWeaponHandler = _web3.Eth.GetContractTransactionHandler<RollRandomWeaponFunction>();
            var gasPriceRoll = await _web3.Eth.GasPrice.SendRequestAsync();
            var rollRandomWeaponFunction = new RollRandomWeaponFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                GasPrice = gasPriceRoll
            };

            var gasEstimateRoll = await rollRandomWeaponHandler.EstimateGasAsync(ServiceManager["CrimeMarketplace"],
                rollRandomWeaponFunction);
            rollRandomWeaponFunction.Gas = gasEstimateRoll.Value * 3;

            Logger.LogWarning($"rollRandomWeaponFunction.Gas = {rollRandomWeaponFunction.Gas}");

            var rollResult = await ServiceManager.CrimeMarketplaceService!
                .RollRandomWeaponRequestAndWaitForReceiptAsync(rollRandomWeaponFunction);

            var ev = rollResult.DecodeAllEvents<RollRandomItemEventDTO>().First().Event;
            return _assets.Find(item => item.Id == ev.WeaponId);
        }

        /// <summary>
        /// Same steps as RollRandomWeapon using the perk cost and function. The prize id is still
        /// read from the event's WeaponId field.
        /// </summary>
        private async Task<CrimeNFT?> RollRandomPerk()
        {
            var perkRollCostPrice = await ServiceManager
                .CrimeMarketplaceService
                .GetRollRandomPerkCostQueryAsync();
            Logger.LogDebug($"perk roll cost price: {perkRollCostPrice}");
            var crimeBalance = await ServiceManager.CrimeGoldService
                                .BalanceOfQueryAsync(AppState.CurrentAccountAddress);
            if (crimeBalance < perkRollCostPrice)
            {
                ToastService.ShowError($"Insufficient ETH balance. Roll price is: {perkRollCostPrice.ToDecimal(18)} ETH");
                return null;
            }

            var rollRandomPerkHandler = _web3.Eth.GetContractTransactionHandler<RollRandomPerkFunction>();
            var gasPriceRoll = await _web3.Eth.GasPrice.SendRequestAsync();
            var rollRandomPerkFunction = new RollRandomPerkFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                GasPrice = gasPriceRoll
            };

            var gasEstimateRoll =
                await rollRandomPerkHandler.EstimateGasAsync(ServiceManager["CrimeMarketplace"], rollRandomPerkFunction);
            rollRandomPerkFunction.Gas = gasEstimateRoll.Value * 3;

            var rollResult = await ServiceManager.CrimeMarketplaceService!
                .RollRandomPerkRequestAndWaitForReceiptAsync(rollRandomPerkFunction);

            var ev = rollResult.DecodeAllEvents<RollRandomItemEventDTO>().First().Event;
            return _assets.Find(item => item.Id == ev.WeaponId);
        }

        /// <summary>
        /// Sends the cash-wheel roll with twice the gas estimate, then reads the multiplier NFT and
        /// the paid amount from the first RollRandom event. When the service is missing it returns
        /// a new model without sending anything.
        /// </summary>
        private async Task<MultiplierModel> RollRandomMultiplier()
        {
            var returnResult = new MultiplierModel();
            
            if (ServiceManager.CCashFortuneWheelService != null)
            {
                var gasPriceRoll = await _web3.Eth.GasPrice.SendRequestAsync();
                var rollRandomFortuneWheelFunction = new RollRandomFunction
                {
                    FromAddress = AppState.CurrentAccountAddress,
                    GasPrice = gasPriceRoll
                };

                var gasEstimateRoll =
                    await _web3.Eth.GetContractTransactionHandler<RollRandomFunction>()
                        .EstimateGasAsync(ServiceManager["CCashFortuneWheel"], rollRandomFortuneWheelFunction);
                rollRandomFortuneWheelFunction.Gas = gasEstimateRoll.Value * 2;

                var rollResult = await ServiceManager.CCashFortuneWheelService!
                    .RollRandomRequestAndWaitForReceiptAsync(rollRandomFortuneWheelFunction);

                var ev = rollResult.DecodeAllEvents<RollRandomEventDTO>().First().Event;

                returnResult.Multiplier = await ServiceManager.CCashFortuneWheelService.GetMultiplierNftByIdQueryAsync(ev.Id);
                returnResult.Amount = ev.Amount;
            }

            return returnResult;
        }

        /// <summary>
        /// Switches the wheel type and reloads the wheel and swiper with that type's list. Every
        /// branch initializes the swiper again after filling it.
        /// </summary>
        private async Task ChangeRoulettePrizes(FortuneWheelType fortuneWheelType)
        {
            _fortuneWheelType = fortuneWheelType;

            switch (fortuneWheelType)
            {
                case FortuneWheelType.Weapon:
                    await DisplayImageOnPage(NftWeapons);
                    await DisplayImageOnSwiper(NftWeapons);
                    await _swiperService.InitializeSwiper();
                    break;
                case FortuneWheelType.Perk:
                    await DisplayImageOnPage(NftPerks);
                    await DisplayImageOnSwiper(NftPerks);
                    await _swiperService.InitializeSwiper();
                    break;
                case FortuneWheelType.Cash:
                    await DisplayImageOnPage(Multipliers);
                    await DisplayImageOnSwiper(Multipliers);
                    await _swiperService.InitializeSwiper();
                    break;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Shows the cash result, with a caption chosen by multiplier name and an empty caption for
        /// any other name.
        /// </summary>
        private async Task DisplayModalMultiplierNft(AssetNFT multiplier, BigInteger amount)
        {
            try
            {
                var options = new ModalOptions()
                {
                    HideHeader = true,
                    Class = "fortune-wheel-modal",
                    Animation = new ModalAnimation(ModalAnimationType.FadeInOut, 1)
                };

                // Skips the modal when the user has left this page while the spin was running.
                if (!NavigationManager.Uri.Contains("fortune-wheel"))
                    return;

                var parameters = new ModalParameters();

                string text = multiplier.Name switch
                {
                    "0x" => "Leave the gun. Take the cannoli!",
                    "1x" => "Dang, your knife wasn't sharp enough!",
                    "2x" => "You are a first-year thief!",
                    "4x" => "You are natural burn sniper!",
                    "8x" => "By Order Of The Peaky Crimers!",
                    "12x" => "Someone said hello to your little friend!",
                    "20x" => "Wow, what a bloody heist!",
                    "40x" => "You are the best example of capitalism we have!",
                    _ => ""
                };
                
                
                parameters.Add("WinningText", text);
                // The amount is shifted by two decimal places and printed with no decimals. For
                // example, 123456 becomes 1234.56 and is shown rounded, as 1,235 CCASH with group
                // separators.
                parameters.Add("TitleAssetNFT", $"{(amount.ToDecimal(2)):n0} CCASH");
                parameters.Add("PathOfImageAssetNFT", multiplier.ImagePath ?? "");
                parameters.Add("IsCash", true);

                // Waits until the modal closes; any exception is logged at debug level and
                // dropped.
                await ModalService.Show<FortuneWheelWinningAssetNFT>("", parameters, options).Result;
            }
            catch (Exception e)
            {
                Logger.LogDebug("Couldnt find image: " + e.Message);
            }
        }

        /// <summary>
        /// Shows the won NFT by reading assetNfTs at position winningId.
        /// </summary>
        private async Task DisplayModalWinningNft(List<CrimeNFT> assetNfTs, int winningId)
        {
            try
            {
                var options = new ModalOptions()
                {
                    HideHeader = true,
                    Class = "fortune-wheel-modal",
                    Animation = new ModalAnimation(ModalAnimationType.FadeInOut, 1)
                };

                if (!NavigationManager.Uri.Contains("fortune-wheel"))
                    return;

                var parameters = new ModalParameters();

                parameters.Add("WinningText", "Congratulations!");
                parameters.Add("TitleAssetNFT", assetNfTs.ElementAt(winningId).Name + " NFT");
                parameters.Add("PathOfImageAssetNFT", $"{Configuration["apiUrl"]}/images/nft-{assetNfTs.ElementAt(winningId).Id}.png");
                parameters.Add("IsCash", false);

                var result = await ModalService.Show<FortuneWheelWinningAssetNFT>("", parameters, options).Result;

                // A cancelled modal ends the flow. Any other close starts a re-spin that burns the
                // NFT just shown.
                if (result is { Cancelled: true })
                {
                    Logger.LogInformation("ReRoll was cancelled");
                    return;
                }

                // Re-enters StartRouletteNft, so accepting each result modal can chain further
                // paid re-spins.
                await StartRouletteNft(true, winningId);
            }
            catch (Exception e)
            {
                Logger.LogDebug("Couldnt find image: " + e.Message);
            }
        }

        /// <summary>
        /// Shown when the balance cannot cover a roll, and waits for the modal to close.
        /// </summary>
        private async Task DisplayModalPancakeSwap()
        {
            var options = new ModalOptions()
            {
                HideHeader = true,
                Class = "fortune-wheel-modal",
            };
            var parameters = new ModalParameters();

            var result = await ModalService.Show<FortuneWheelPancakeswapModal>(string.Empty, parameters, options).Result;
        }

        /// <summary>
        /// Reads how much the marketplace may spend from the current account, and returns 0 when
        /// the token service is missing.
        /// </summary>
        private async Task<BigInteger> GetCrimeApprovedAmount()
        {
            var allowedAmount = new BigInteger(0);

            if (ServiceManager.CrimeGoldService != null)
            {
                var gasPriceApprove = await _web3.Eth.GasPrice.SendRequestAsync();

                var allowanceFunction = new AllowanceFunction
                {
                    Spender = ServiceManager["CrimeMarketplace"] ?? string.Empty,
                    Owner = AppState.CurrentAccountAddress,
                    GasPrice = gasPriceApprove
                };

                allowedAmount = await ServiceManager.CrimeGoldService.AllowanceQueryAsync(allowanceFunction);
            }

            return allowedAmount;
        }

        /// <summary>
        /// Reads the live cost for the current wheel type, and halves it for a re-spin. For
        /// example, 1000000000000000000 becomes 500000000000000000. Cash mode throws.
        /// </summary>
        private async Task<BigInteger> GetRollPrice(bool isReSpin)
        {
            var price = _fortuneWheelType switch
                    {
                        FortuneWheelType.Weapon => await ServiceManager.CrimeMarketplaceService.GetRollRandomWeaponCostQueryAsync(),
                        FortuneWheelType.Perk => await ServiceManager.CrimeMarketplaceService.GetRollRandomPerkCostQueryAsync(),
                        _ => throw new ArgumentOutOfRangeException(nameof(_fortuneWheelType), _fortuneWheelType, null)
                    };

            return isReSpin ? price / 2 : price;
        }

        /// <summary>
        /// Called by the page button, by the modal's close callback and by ChoseItem, so each call
        /// flips the modal open or closed.
        /// </summary>
        private void ShowAvailableAssetNft()
        {
            _isShowAssetInInventory = !_isShowAssetInInventory;
        }

        /// <summary>
        /// Switches the wheel to the chosen NFT's category before re-spinning, so the price and
        /// slot lookup use the matching list. First throws if the id is no longer in
        /// AvailableReSpinNFTs.
        /// </summary>
        private async Task ChoseItem(NftAssetComponent.NftAssetInfo item)
        {
            var assetItems = AvailableReSpinNFTs.Where(i => i.Id == item.Id).First();

            if (assetItems.IsPerk)
            {
                await ChangeRoulettePrizes(FortuneWheelType.Perk);
                ShowAvailableAssetNft();
                StateHasChanged();

                // The id is converted to int through its text form and passed as the NFT to burn.
                await StartRouletteNft(true, int.Parse(assetItems.Id.ToString()));
            }
            else
            {
                await ChangeRoulettePrizes(FortuneWheelType.Weapon);
                ShowAvailableAssetNft();
                StateHasChanged();

                await StartRouletteNft(true, int.Parse(assetItems.Id.ToString()));
            }

            AvailableReSpinNFTs = await GetActualReSpinNftsAsync();
        }

        /// <summary>
        /// Weapon ids come before perk ids in one mutable list, so GetActualReSpinNftsAsync can
        /// remove matches from it.
        /// </summary>
        private async Task<List<BigInteger>> GetCrimerActiveNfts()
        {
            var assetsWeaponsIds = await ServiceManager.NFTAssetManagerService.GetCurrentlyActiveNFTWeaponsQueryAsync(AppState.CurrentAccountAddress);
            var assetPerksIds = await ServiceManager.NFTAssetManagerService.GetCurrentlyActiveNFTPerksQueryAsync(AppState.CurrentAccountAddress);

            return assetsWeaponsIds.Concat(assetPerksIds).ToList();
        }

        /// <summary>
        /// An NFT can be re-spun when the account owns it per the subgraph statistics and it is not
        /// currently active. Each active id cancels one owned copy: owned [3, 3, 5] with active [3]
        /// yields [3, 5]. Any failure, such as an id missing from _assets, logs and returns null.
        /// </summary>
        private async Task<List<NftAssetComponent.NftAssetInfo>> GetActualReSpinNftsAsync()
        {
            try
            {
                var crimerNfts = await GetCrimerActiveNfts();

                Logger.LogInformation($"Crimer Active NFTs Count: {crimerNfts.Count}");

                var nftsStatistics = await SubgraphQueryService.GetNftAssetsStatisticByUser(AppState.CurrentAccountAddress.ToLowerInvariant());

                var returnList = new List<NftAssetComponent.NftAssetInfo>();

                foreach (var assetStat in nftsStatistics.WeaponIds.Concat(nftsStatistics.PerkIds))
                {
                    Logger.LogInformation($"assetStat: {assetStat}");

                    // An owned id with no active copy left is offered for re-spin. Otherwise one
                    // active copy is removed, so a later duplicate of that id is offered.
                    if (crimerNfts.Count == 0 || !crimerNfts.Contains(assetStat))
                    {
                        var asset = _assets.First(item => item.Id == assetStat);

                        var nftAsset = new NftAssetComponent.NftAssetInfo
                        {
                            Id = asset.Id,
                            Description = asset.Description,
                            Image = asset.Image,
                            Name = asset.Name,
                            Power = asset.Power,
                            From = asset.From,
                            To = asset.To,
                            PerkType = asset.PerkType,
                            WeaponType = asset.WeaponType,
                            IsPerk = asset.IsPerk,
                            IsEmpty = false
                        };

                        returnList.Add(nftAsset);
                    }
                    else
                    {
                        crimerNfts.Remove(assetStat);
                    }
                }

                return returnList;
            }
            catch
            {
                Logger.LogError("The Graph hasn't gotten criminal's NFT Assets \n" +
                                # region Debug Section
                                $"The SubgraphQueryService is null: {SubgraphQueryService} \n" +
                                $"File: FrotuneWheel.razor, Mthd: GetActualReSpinNftsAsync()");
                #endregion

                return null;
            }
        }

        private bool IsTipsDisplayed { get; set; }

        /// <summary>
        /// Flips the tips flag and returns its new value to TipsButtonComponent.
        /// </summary>
        private Task<bool> TipToggler(MouseEventArgs eventArg)
        {
            return Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);
        }

        /// <summary>
        /// Returns fixed tip lines for the chosen wheel type, or one "none" line for any other
        /// value.
        /// </summary>
        private string[] CurrentTipsFortuneWheelType(FortuneWheelType type)
        {
            return type switch
                {
                    FortuneWheelType.Weapon => new string[]
                    {
                            "Price to spin NFT weapons is 0.1% of circulating liquidity.",
                            "NFT weapons can be moved into inventory to use it’s power.",
                            "Weapons will always be yours and can be brought into next game round."
                    },
                    FortuneWheelType.Perk => new string[]
                    {
                            "Price to spin NFT perks is 1% of circulating liquidity.",
                            "NFT weapons will always be yours and can be brought into next game round.",
                            "Weapons will always be yours and can be brought into next game round."
                    },
                    FortuneWheelType.Cash => new string[]
                    {
                            "There is a cooldown between each spin. Default cooldown is 300 secs",
                            "You can decrease cooldown of each spin via staking CRIME",
                            "CCash will be transferred automatically to your hand",
                    },
                    _ => new string[]
                    {
                            "none"
                    }
                };
        }

        /// <summary>
        /// Returns the tips panel title for the chosen wheel type, or an empty string for any other
        /// value.
        /// </summary>
        private string GetCurrentNameTips(FortuneWheelType type) =>
                type switch
                {
                    FortuneWheelType.Weapon => "attack & defense",
                    FortuneWheelType.Perk => "perks",
                    FortuneWheelType.Cash => "cash",
                    _ => string.Empty
                };
    }
}
