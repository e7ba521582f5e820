/*
 * Renders the store page: a tab per asset type, a sortable table of assets, and a tips button,
 * using a desktop or mobile layout picked by window width. OnInitializedAsync loads the daily
 * discount and then runs Initialize, which fetches the asset list over HTTP and the protection
 * flag from the chain. GetAssets fetches the list and, in one multicall, the current account's
 * purchases today for each asset, then maps each asset to a flag consumed as IsBought. The sort
 * buttons step a (direction, field) pair through OrderByPower or OrderByPrice, which refetch
 * through OrderByFilter. Tab clicks only change _type and filter the already loaded dictionary.
 */
using System.Numerics;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared;
using Client.Shared.Components.Button;
using Client.Shared.Components.Loader;
using Client.Shared.FromChildRefresh;
using Domain.CrimerInfo.ContractDefinition;
using Domain.Enums;
using Domain.Enums.OrderByTypes;
using Domain.Models.Entities;
using Domain.Multicall.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Contracts;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Web3;
using Asset = Domain.Models.Entities.Asset;

namespace Client.Pages;

[Route("/store")]
public class Store : StateDataChangeableBase
{
    /// <summary>
    /// Attribute name added with no value to the elements built here; the markup strings carry the
    /// same attribute inline, so both must change together.
    /// </summary>
    private const string CssScope = "b-jpkzafg6a3";

    [Inject]
    private ILogger Logger { get; set; }

    [Inject]
    private IFromChildRefreshService FromChildRefreshService { get; set; }

    [Inject]
    private ServiceManager ServiceManager { get; set; }

    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private IHttpService Http { get; set; }

    [CascadingParameter]
    public Loader Loader { get; set; }

    /// <summary>
    /// Null until the first load finishes, which BuildRenderTree shows as "Loading...". Value is
    /// true when today's purchase count for the asset equals the daily limit, or when a type 3
    /// asset is already held as a boost.
    /// </summary>
    private IDictionary<Asset, bool> _assets;
    private Web3 _web3;
    private bool _isProtectionBuyCurrentDay;
    /// <summary>
    /// Starts at the default of both enums; OrderByPower and OrderByPrice accept only the pairs
    /// listed in their switches and throw on any other.
    /// </summary>
    private ValueTuple<OrderByDirectionType, AssetOrderByType> _orderByFilter;
    /// <summary>
    /// Read once in OnInitializedAsync and passed unchanged to every Asset row; Initialize does not
    /// reload it.
    /// </summary>
    private BigInteger _discountPercentage;
    /// <summary>
    /// Selected tab: 1 attack, 2 defense, 3 boost, 4 full protection, going by the tab titles
    /// rendered for each number.
    /// </summary>
    private int _type = 1;
    /// <summary>
    /// Labels for the two property columns; the initial value matches what ChangeType sets for type
    /// 1, the default tab.
    /// </summary>
    private string[] _headers = new[] { "Asset", "Power" };

    public delegate Task<bool> TipsToggled(MouseEventArgs eventArg);
    /// <summary>
    /// Multicast field invoked from the tips button; OnInitializedAsync adds TipToggler to it.
    /// </summary>
    public TipsToggled TipsTogglerEventHandler;

    /// <summary>
    /// Types 1 to 3 are always buyable; type 4 only while no protection was bought on the current
    /// round day. Any other _type gives false.
    /// </summary>
    private bool IsBuyAvailable => _type is 1 or 2 or 3 || (_type == 4 && !_isProtectionBuyCurrentDay);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The three guards run in this order, so only the first unmet condition is shown and
        // nothing else is built.
        if (!AppState.IsMetamaskConnected)
        {
            builder.AddMarkupContent(0, "<span class=\"text-white\" b-jpkzafg6a3>Connect Metamask before using this page</span>");
            return;
        }
        if (!AppState.IsEverythingDeployed)
        {
            builder.AddMarkupContent(1, "<span class=\"text-white\" b-jpkzafg6a3>Deploy everything before using this page</span>");
            return;
        }
        if (!AppState.IsRoundOpened)
        {
            builder.AddMarkupContent(2, "<span class=\"text-white\" b-jpkzafg6a3>Round is not opened yet</span>");
            return;
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, CssScope);
        builder.AddMarkupContent(5, "<img class=\"img-background\" src=\"/img/bg_store.jpg\" alt=\"store-bg\" b-jpkzafg6a3>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "container store__table");
        builder.AddAttribute(8, CssScope);

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row mb-30px text-saria-condensed asset-title-text ps-12px store__table-head");
        builder.AddAttribute(11, CssScope);
        // Each tab takes five sequence numbers from its start value, so starts spaced by six leave
        // 36 free for the next element.
        RenderTypeTab(builder, 12, 1, "attack", true);
        RenderTypeTab(builder, 18, 2, "defense", true);
        RenderTypeTab(builder, 24, 3, "boost", true);
        RenderTypeTab(builder, 30, 4, "full protection", false);
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "col store-tips-btn");
        builder.AddAttribute(38, "style", "display: flex; justify-content: flex-end;");
        builder.AddAttribute(39, CssScope);
        builder.OpenComponent<TipsButtonComponent>(40);
        // The lambda reads the field at click time, so handlers added after rendering still run;
        // with several handlers, Invoke returns the last one's result.
        builder.AddAttribute(41, "TipsTogglerEventHandler", new Func<MouseEventArgs, Task<bool>>(e => TipsTogglerEventHandler.Invoke(e)));
        // Tips follow the selected tab and change on rerender after ChangeType.
        builder.AddAttribute(42, "TipsArray", GetTipsType(_type));
        builder.AddAttribute(43, "StyleTipsModal", "margin-top: 3em; height: 25%");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "container-fluid asset-scroll");
        builder.AddAttribute(47, CssScope);
        if (_assets != null)
        {
            // Below 992 pixels wide the mobile card layout is used, otherwise the desktop grid;
            // both read the same filtered list.
            if (AppState.Dimension.Width < 992d)
                RenderMobileTable(builder);
            else
                RenderDesktopTable(builder);
        }
        else
        {
            // Sequence 159 lies past 153 to 158, the block RenderAsset takes for desktop rows.
            builder.AddMarkupContent(159, "<span class=\"text-white\" b-jpkzafg6a3>Loading...</span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTypeTab(RenderTreeBuilder builder, int sequence, int type, string title, bool withMargin)
    {
        builder.OpenElement(sequence, "div");
        // With _type 1 the first tab gets "col asset-title-border-bottom asset-title me-30px
        // active-link"; the last tab omits the margin class.
        builder.AddAttribute(sequence + 1, "class", "col asset-title-border-bottom asset-title " + (withMargin ? "me-30px " : "") + (_type == type ? "active-link" : ""));
        // The lambda captures this call's type, so each tab passes its own number to ChangeType.
        builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeType(type)));
        builder.AddAttribute(sequence + 3, CssScope);
        builder.AddMarkupContent(sequence + 4, $"<a {CssScope}>{title}</a>");
        builder.CloseElement();
    }

    /// <summary>
    /// Uses one of three sequence numbers from the start value, so callers must leave three free
    /// after it.
    /// </summary>
    private void RenderSortIcon(RenderTreeBuilder builder, int sequence, AssetOrderByType orderBy)
    {
        // Only the column currently sorted shows a direction arrow; ascending reuses the down icon
        // rotated 180 degrees, and every other column shows the neutral icon.
        if (_orderByFilter.Item1 == OrderByDirectionType.Descending && _orderByFilter.Item2 == orderBy)
            builder.AddMarkupContent(sequence, "<img alt=\"sort-down\" src=\"/icons/sort_down.svg\" class=\"sort-img\" b-jpkzafg6a3>");
        else if (_orderByFilter.Item1 == OrderByDirectionType.Ascending && _orderByFilter.Item2 == orderBy)
            builder.AddMarkupContent(sequence + 1, "<img alt=\"sort-up\" src=\"/icons/sort_down.svg\" class=\"sort-img\" style=\"transform: rotate(180deg);\" b-jpkzafg6a3>");
        else
            builder.AddMarkupContent(sequence + 2, "<img alt=\"sort-none\" src=\"/icons/sort.svg\" class=\"sort-img\" b-jpkzafg6a3>");
    }

    /// <summary>
    /// Numbers rows within the selected type only: for assets of types 1, 2, 1 with _type 1 the
    /// rows are numbered 1 and 2. Requires _assets to be loaded.
    /// </summary>
    private IEnumerable<(Asset, bool, int)> GetAssetsOfCurrentType()
        => _assets.Where(a => a.Key.Type == _type).Select((a, i) => (a.Key, a.Value, i + 1));

    /// <summary>
    /// Takes six sequence numbers from the start value. The tuple passed as Item carries the asset,
    /// its flag and its row number.
    /// </summary>
    private void RenderAsset(RenderTreeBuilder builder, int sequence, (Asset, bool, int) item)
    {
        builder.OpenComponent<Client.Shared.Asset>(sequence);
        builder.AddAttribute(sequence + 1, "IsBuyAvailable", IsBuyAvailable);
        builder.AddAttribute(sequence + 2, "IsBought", item.Item2);
        builder.AddAttribute(sequence + 3, "Item", item);
        builder.AddAttribute(sequence + 4, "Web3", _web3);
        builder.AddAttribute(sequence + 5, "DiscountPercentage", _discountPercentage);
        builder.CloseComponent();
    }

    private void RenderMobileTable(RenderTreeBuilder builder)
    {
        // Power or defense values exist only for types 1 and 2, so other types get no power sort
        // button and no property rows.
        var showProperties = _type == 1 || _type == 2;

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "sorting-wrapper");
        builder.AddAttribute(50, CssScope);
        builder.AddMarkupContent(51, "<div class=\"sorting-title pb-1\" b-jpkzafg6a3>Sort by:</div>");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "sorting-buttons");
        builder.AddAttribute(54, CssScope);
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "sorting-buttons-top");
        builder.AddAttribute(57, CssScope);

        builder.OpenElement(58, "button");
        builder.AddAttribute(59, "type", "button");
        builder.AddAttribute(60, "class", "sorting-power btn btn-border-orange");
        // The price button fills the row when the power button beside it is hidden.
        builder.AddAttribute(61, "style", "width: " + (showProperties ? "46%" : "98%"));
        builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderByPrice));
        builder.AddAttribute(63, CssScope);
        builder.OpenElement(64, "b");
        builder.AddAttribute(65, CssScope);
        builder.AddMarkupContent(66, " Price ");
        RenderSortIcon(builder, 67, AssetOrderByType.Cost);
        builder.CloseElement();
        builder.CloseElement();

        if (showProperties)
        {
            builder.OpenElement(70, "button");
            builder.AddAttribute(71, "type", "button");
            builder.AddAttribute(72, "class", "sorting-price btn btn-border-orange");
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderByPower));
            builder.AddAttribute(74, CssScope);
            builder.OpenElement(75, "b");
            builder.AddAttribute(76, CssScope);
            builder.AddMarkupContent(77, " Power ");
            RenderSortIcon(builder, 78, AssetOrderByType.Power);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "mobile-table-wrapper");
        builder.AddAttribute(84, CssScope);
        // Each card repeats the same sequence numbers per iteration, the usual pattern for loops
        // in a render tree.
        foreach (var item in GetAssetsOfCurrentType())
        {
            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "mobile-table");
            builder.AddAttribute(87, CssScope);
            builder.OpenElement(88, "span");
            builder.AddAttribute(89, "class", "mobile-table-user");
            builder.AddAttribute(90, CssScope);
            builder.AddContent(91, "# ");
            builder.AddContent(92, item.Item3);
            builder.CloseElement();
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "mobile-table-content");
            builder.AddAttribute(96, CssScope);
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "mobile-table-col-left");
            builder.AddAttribute(99, CssScope);
            builder.AddMarkupContent(100, "<div class=\"mobile-table-row\" b-jpkzafg6a3><span class=\"mobile-table-title\" b-jpkzafg6a3>Name</span></div>");
            if (showProperties)
            {
                builder.OpenElement(101, "div");
                builder.AddAttribute(102, "class", "mobile-table-row");
                builder.AddAttribute(103, CssScope);
                builder.OpenElement(104, "span");
                builder.AddAttribute(105, "class", "mobile-table-title");
                builder.AddAttribute(106, CssScope);
                builder.AddContent(107, _headers[0]);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "mobile-table-row");
                builder.AddAttribute(111, CssScope);
                builder.OpenElement(112, "span");
                builder.AddAttribute(113, "class", "mobile-table-title");
                builder.AddAttribute(114, CssScope);
                builder.AddContent(115, _headers[1]);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.AddMarkupContent(116, "<div class=\"mobile-table-row\" b-jpkzafg6a3><span class=\"mobile-table-title\" b-jpkzafg6a3>Price</span></div>");
            builder.AddMarkupContent(117, "<div class=\"mobile-table-row\" b-jpkzafg6a3><span class=\"mobile-table-title\" b-jpkzafg6a3>Availible to purchase</span></div>");
            builder.CloseElement();
            // The left column holds only labels; the values come from the Asset component rendered
            // beside them.
            RenderAsset(builder, 119, item);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private void RenderDesktopTable(RenderTreeBuilder builder)
    {
        // Shared by the property and price header cells so they line up with the other header
        // cells.
        const string columnClass = "col text-center asset-property-border b-t-e-b-l p-t-18px";

        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "row align-items-center text-saria-condensed asset-property-text m-b-14px");
        builder.AddAttribute(127, CssScope);
        builder.AddMarkupContent(128, "<div class=\"col text-center asset-property-border b-s-t-b p-t-18px\" b-jpkzafg6a3>#</div>");
        builder.AddMarkupContent(129, "<div class=\"col text-center asset-property-border b-t-e-b-l p-t-18px\" b-jpkzafg6a3>name</div>");
        // Same rule as the mobile layout: property columns only for types 1 and 2.
        if (_type == 1 || _type == 2)
        {
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", columnClass);
            builder.AddAttribute(132, CssScope);
            builder.AddContent(133, _headers[0]);
            builder.CloseElement();
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", columnClass);
            // Only the power header is clickable for sorting; the first property header is not.
            builder.AddAttribute(137, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderByPower));
            builder.AddAttribute(138, CssScope);
            builder.AddContent(139, _headers[1]);
            RenderSortIcon(builder, 140, AssetOrderByType.Power);
            builder.CloseElement();
        }
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", columnClass);
        builder.AddAttribute(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OrderByPrice));
        builder.AddAttribute(146, CssScope);
        builder.AddMarkupContent(147, " price ");
        RenderSortIcon(builder, 148, AssetOrderByType.Cost);
        builder.CloseElement();
        builder.AddMarkupContent(152, "<div class=\"col text-center asset-property-border b-t-e-b p-t-18px purchase\" b-jpkzafg6a3>availible to purchase</div>");
        builder.CloseElement();

        // Desktop rows are bare Asset components with no wrapper element around them.
        foreach (var item in GetAssetsOfCurrentType())
        {
            RenderAsset(builder, 153, item);
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // On a closed round or undeployed contracts nothing is subscribed and _assets stays null;
        // BuildRenderTree shows a message in those cases anyway.
        if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened)
            return;
        // Subscriptions are added here only, so the tips button and child refreshes work only
        // after this point.
        TipsTogglerEventHandler += TipToggler;
        FromChildRefreshService.RefreshRequested += RefreshMe;
        _discountPercentage = await ServiceManager.CrimerInfoStorageService.GetCrimerAssetsDiscountPercentageQueryAsync(AppState.CurrentAccountAddress);
        // Loader.WaitFor wraps the load so the cascading loader covers both the HTTP fetch and the
        // chain queries.
        await Loader.WaitFor(Initialize());
    }

    /// <summary>
    /// Handler for child refresh requests; it reloads through Initialize, which fetches assets with
    /// no ordering.
    /// </summary>
    private async void RefreshMe()
    {
        await Loader.WaitFor(Initialize());
        StateHasChanged();
    }

    private async Task Initialize()
    {
        // The Web3 instance is passed down to every Asset row, so it must be set before rows
        // render with data.
        _web3 = await EthereumHostProvider.GetWeb3Async();
        // Assigning _assets is what switches the page from "Loading..." to the table on the next
        // render.
        _assets = await GetAssets();

        await CheckIsProtectionBuyCurrentDay();
        // The null-conditional makes the count log as empty when there is no current crimer.
        Logger.LogDebug($"CRIMER BOOSTS: {AppState.CurrentCrimer?.Boosts.Count}");
        StateHasChanged();
    }

    /// <summary>
    /// Changes only the filter over loaded data; no refetch happens on a tab switch.
    /// </summary>
    private void ChangeType(int type)
    {
        _type = type;
        switch (type)
        {
            case 1:
                _headers = new[] { "Asset", "Power" };
                break;
            case 2:
                _headers = new[] { "Asset", "Defense" };
                break;
            // Types 3 and 4 get blank headers, which are never shown since property columns render
            // only for types 1 and 2.
            default:
                _headers = new[] { "", "" };
                break;
        }
        StateHasChanged();
    }

    private async Task CheckIsProtectionBuyCurrentDay()
    {
        // When the service is null the previous flag value is kept.
        if (ServiceManager.CrimerInfoService != null)
        {
            _isProtectionBuyCurrentDay = await ServiceManager.CrimerInfoService.CrimerBoughtProtectionAtRoundDayQueryAsync(AppState.CurrentAccountAddress, AppState.CurrentRoundDay);
        }
    }

    /// <summary>
    /// Sorting happens on the client after the HTTP fetch; a None field with any direction returns
    /// server order.
    /// </summary>
    private async Task<IDictionary<Asset, bool>> GetAssets(
        OrderByDirectionType orderByDirection = OrderByDirectionType.None,
        AssetOrderByType assetOrderByType = AssetOrderByType.None)
    {
        var assetsDictionary = new Dictionary<Asset, bool>();

        IEnumerable<Asset> assets;
        switch (assetOrderByType)
        {
            case AssetOrderByType.None:
                assets = await Http.GetAsync<IEnumerable<Asset>>("assets");
                break;
            case AssetOrderByType.Power when orderByDirection is OrderByDirectionType.Ascending:
                assets = (await Http.GetAsync<IEnumerable<Asset>>("assets"))?.OrderBy(asset => asset.Power);
                break;
            case AssetOrderByType.Power when orderByDirection is OrderByDirectionType.Descending:
                assets = (await Http.GetAsync<IEnumerable<Asset>>("assets"))?.OrderByDescending(asset => asset.Power);
                break;
            case AssetOrderByType.Cost when orderByDirection is OrderByDirectionType.Ascending:
                // Cost is a hex string, so it is parsed to its integer value before comparing;
                // comparing the strings would order by characters instead of value.
                assets = (await Http.GetAsync<IEnumerable<Asset>>("assets"))?.OrderBy(asset => new Nethereum.Hex.HexTypes.HexBigInteger(asset.Cost).Value);
                break;
            case AssetOrderByType.Cost when orderByDirection is OrderByDirectionType.Descending:
                assets = (await Http.GetAsync<IEnumerable<Asset>>("assets"))?.OrderByDescending(asset => new Nethereum.Hex.HexTypes.HexBigInteger(asset.Cost).Value);
                break;
            default:
                // Any pair not listed, such as a Power field with None direction, throws here.
                throw new ArgumentOutOfRangeException(nameof(assetOrderByType), $"Not expected order by type value: {assetOrderByType}");
        }
        // A single daily limit is applied to every asset.
        var limit = await ServiceManager.CrimerInfoService.DailyBuyAssetLimitQueryAsync();

        // One call per asset is packed into one aggregate query, so the chain is read once for all
        // counts instead of once per asset.
        var calls = new List<Call>();
        foreach (var asset in assets)
        {
            calls.Add(new Call
            {
                Target = ServiceManager.CrimerInfoService.ContractHandler.ContractAddress,
                CallData = new GetCountOfPurchasedAssetsTodayForCrimerFunction()
                {
                    AssetType = (byte)asset.Type,
                    AssetIndex = asset.Index,
                    CrimerAddress = AppState.CurrentAccountAddress,
                }.GetCallData()
            });
        }

        // ReturnData comes back in the same order as the calls list, which is what lets index i be
        // matched to an asset below.
        var returnCalls = await ServiceManager.MulticallService.ContractHandler
            .QueryDeserializingToObjectAsync<AggregateFunction, AggregateOutputDTO>(new AggregateFunction { Calls = calls, FromAddress = AppState.CurrentAccountAddress });
        // The list walks assets in the same order as the loop that built the calls, so
        // listOfAssets[i] pairs with ReturnData[i].
        var listOfAssets = assets.ToList();
        for (var i = 0; i < listOfAssets.Count; i++)
        {
            // Each raw return entry is hex-encoded and decoded as the purchase count for that one
            // asset.
            var purchasedToday = new GetCountOfPurchasedAssetsTodayForCrimerOutputDTO().DecodeOutput(returnCalls.ReturnData[i].ToHex()).ReturnValue1;
            // Example: limit 3 and purchasedToday 3 gives true; for a type 3 asset a second chain
            // query also runs, and an existing boost gives true even when purchases are under the
            // limit.
            assetsDictionary.Add(listOfAssets[i], limit == purchasedToday | (listOfAssets[i].Type == 3 && await ServiceManager.CrimerInfoService.IsAlreadyHasBoostQueryAsync(AppState.CurrentAccountAddress, listOfAssets[i].Index)));
        }
        return assetsDictionary;
    }

    /// <summary>
    /// On account or state change only the protection flag is reloaded; the asset list and discount
    /// stay as they were.
    /// </summary>
    protected override async Task OnAppStateChange(object sender, AppState newAccount)
    {
        await Loader.WaitFor(CheckIsProtectionBuyCurrentDay());
        StateHasChanged();
    }

    private async Task OrderByPower()
    {
        // Power cycles ascending, descending, then unsorted; coming from either price order it
        // restarts at ascending power.
        _orderByFilter = _orderByFilter switch
        {
            (OrderByDirectionType.None, AssetOrderByType.None) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Ascending, AssetOrderByType.Power),
            (OrderByDirectionType.Ascending, AssetOrderByType.Cost) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Ascending, AssetOrderByType.Power),
            (OrderByDirectionType.Ascending, AssetOrderByType.Power) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Descending, AssetOrderByType.Power),
            (OrderByDirectionType.Descending, AssetOrderByType.Cost) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Ascending, AssetOrderByType.Power),
            (OrderByDirectionType.Descending, AssetOrderByType.Power) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.None, AssetOrderByType.None),
            _ => throw new ArgumentOutOfRangeException("previous", $"Not expected order by : {_orderByFilter.Item2} or directionType : {_orderByFilter.Item1}")
        };
        // Every sort click refetches the whole list from the server and the chain.
        await OrderByFilter(_orderByFilter.Item1, _orderByFilter.Item2);
    }

    private async Task OrderByPrice()
    {
        // Price cycles ascending, descending, then unsorted; coming from either power order it
        // restarts at ascending price.
        _orderByFilter = _orderByFilter switch
        {
            (OrderByDirectionType.None, AssetOrderByType.None) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Ascending, AssetOrderByType.Cost),
            (OrderByDirectionType.Descending, AssetOrderByType.Power) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Ascending, AssetOrderByType.Cost),
            (OrderByDirectionType.Descending, AssetOrderByType.Cost) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.None, AssetOrderByType.None),
            (OrderByDirectionType.Ascending, AssetOrderByType.Cost) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Descending, AssetOrderByType.Cost),
            (OrderByDirectionType.Ascending, AssetOrderByType.Power) => new ValueTuple<OrderByDirectionType, AssetOrderByType>(OrderByDirectionType.Ascending, AssetOrderByType.Cost),
            _ => throw new ArgumentOutOfRangeException("previous", $"Not expected order by : {_orderByFilter.Item2} or directionType : {_orderByFilter.Item1}")
        };
        await OrderByFilter(_orderByFilter.Item1, _orderByFilter.Item2);
    }

    private async Task OrderByFilter(OrderByDirectionType orderByDirection, AssetOrderByType orderBy)
    {
        // Maps the pair onto GetAssets; None ignores the direction, and a Cost or Power field with
        // None direction throws.
        _assets = orderBy switch
        {
            AssetOrderByType.None => await GetAssets(),
            AssetOrderByType.Cost when orderByDirection is OrderByDirectionType.Descending => await GetAssets(OrderByDirectionType.Descending, AssetOrderByType.Cost),
            AssetOrderByType.Cost when orderByDirection is OrderByDirectionType.Ascending => await GetAssets(OrderByDirectionType.Ascending, AssetOrderByType.Cost),
            AssetOrderByType.Power when orderByDirection is OrderByDirectionType.Descending => await GetAssets(OrderByDirectionType.Descending, AssetOrderByType.Power),
            AssetOrderByType.Power when orderByDirection is OrderByDirectionType.Ascending => await GetAssets(OrderByDirectionType.Ascending, AssetOrderByType.Power),
            _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
        };
        StateHasChanged();
    }

    private bool IsTipsDisplayed { get; set; } = false;

    /// <summary>
    /// Flips the flag and returns its new value, e.g. false becomes true and true is returned.
    /// </summary>
    private Task<bool> TipToggler(MouseEventArgs eventArg)
        => Task.FromResult(IsTipsDisplayed = !IsTipsDisplayed);

    /// <summary>
    /// Types 1 to 4 match the tab numbers; any other value yields the single tip "none".
    /// </summary>
    private string[] GetTipsType(int type)
        => type switch
        {
            1 => new[]
            {
                "To win, you need to deal damage and that means weapons.",
                "Check out the array of assault weapons from knives, revolvers, and Uzis to tanks and helicopters, with more added to the arsenal in next game round."
            },
            2 => new[]
            {
                "Don't get caught off guard.",
                "Boost your defenses and protect your hard-earned loot.",
                "The more defense you have the less likely another criminal can loot your stash.",
                "Common criminals have pepper spray, and as you loot your way to more bounty look for drones, satellites, or the Protection from the US Govt."
            },
            3 => new[]
            {
                "Attention! Boosts are limited to 1 boost of each type per game. Choose wisely!",
                "For my degenerate criminals, farming boosts to maximize your CCASH",
                "If you buy all farming boosts you have 157% extra on your total calculated over all farming income."
            },
            4 => new[]
            {
                "You and your loot are UNTOUCHABLE while under full protection.",
                "You can buy only ONE protection boost PER DAY!"
            },
            _ => new[] { "none" },
        };
}
