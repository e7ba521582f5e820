/*
 * Renders one asset as a shop row, choosing a mobile or desktop layout from the window width, and
 * lets the current crimer buy it. OnParametersSet works out the discounted price and whether the
 * buy button starts disabled, and the render methods read those fields and AppState to build the
 * row, tooltip and button. Clicking Buy runs BuyItem. Boosts and protection are bought one unit at
 * a time through BuyAsset, while other types go through a quantity modal that returns the purchase
 * event. After a purchase the in-memory crimer stats are adjusted and a refresh is requested
 * through the child refresh service.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using Client.Pages;
using Client.Services;
using Client.Services.NethereumServiceManager;
using Client.Shared.FromChildRefresh;
using Domain.CrimerInfo.ContractDefinition;
using Domain.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Service.NethereumRepository;
using Integer = System.Numerics.BigInteger;

namespace Client.Shared;

public class Asset : StateDataChangeableBase
{
    [Inject] private IFromChildRefreshService FromChildRefreshService { get; set; } = null!;
    [Inject] private AssetsService AssetsService { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [Inject] private IToastService ToastService { get; set; } = null!;
    [Inject] private ILogger Logger { get; set; } = null!;
    [Inject] private ServiceManager ServiceManager { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;

    [CascadingParameter] public Error Error { get; set; } = null!;
    [CascadingParameter] public Shared.Components.Loader.Loader Loader { get; set; } = null!;

    /// <summary>
    /// The tuple carries the asset, a bought flag and an id. The id is shown as the row number in
    /// the desktop layout.
    /// </summary>
    [Parameter] public (Domain.Models.Entities.Asset item, bool bought, int id) Item { get; set; }
    [Parameter] public bool IsBuyAvailable { get; set; }
    [Parameter] public bool IsBought { get; set; }
    [Parameter] public Nethereum.Web3.Web3 Web3 { get; set; } = null!;
    /// <summary>
    /// A whole-number percentage taken off the asset cost in OnParametersSet.
    /// </summary>
    [Parameter] public Integer DiscountPercentage { get; set; }

    /// <summary>
    /// Raw cost parsed from the asset's Cost. It is kept in the same integer units as the crimer's
    /// Cash and Bank, and divided down with CcashPrecision only when displayed.
    /// </summary>
    private Integer _itemCost;
    private Integer _itemCostWithDiscount;
    private const int CcashPrecision = 2;
    /// <summary>
    /// Shared by the render code and the buy flow. It is set in OnParametersSet, forced true while
    /// BuyItem runs, and cleared in BuyItem's finally block.
    /// </summary>
    private bool _isBuyBtnDisabled;

    /// <summary>
    /// Widths strictly below this use the mobile layout. For example, a width of 800 renders the
    /// mobile row, while 992 renders the desktop row.
    /// </summary>
    private const double MobileLayoutMaxWidth = 992;
    /// <summary>
    /// Added as a valueless attribute on every hand-built element so that scoped CSS rules keyed on
    /// it still match this markup.
    /// </summary>
    private const string ScopeAttribute = "b-mchdbji2no";
    private const string BuyButtonClass = "btn btn-interaction text-barlow-condensed btn-text position-relative small-width";
    private const string ImageStyle = "max-width: 52px; height: 41px;";

    /// <summary>
    /// Only weapons and armor get an image cell.
    /// </summary>
    private bool HasImage => Item.item.Type is (long)AssetType.Weapon or (long)AssetType.Armor;

    /// <summary>
    /// Every type except boost and protection shows a power value.
    /// </summary>
    private bool HasPower => Item.item.Type is not ((long)AssetType.Boost or (long)AssetType.Protection);

    /// <summary>
    /// The buy area appears only for a non-owner whose current crimer exists.
    /// </summary>
    private bool CanInteract => !AppState.IsOwner
                                && AppState.CurrentCrimer is not null
                                && AppState.CurrentCrimer.Exist;

    private string PowerText => $"{Item.item.Power:#,##0.##}";

    private string PriceText => $"{_itemCostWithDiscount.ToDecimal(CcashPrecision):#,##0.##}";

    private string CcashMarkup => $"<span class=\"asset-ccash-text-param\" {ScopeAttribute}>CCASH</span>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The layout is picked on each render, so a change in AppState.Dimension only takes effect
        // on the next re-render.
        if (AppState.Dimension.Width < MobileLayoutMaxWidth)
        {
            // Return here so that only one of the two layouts is emitted.
            BuildMobileRow(builder);
            return;
        }

        BuildDesktopRow(builder);
    }

    private void BuildMobileRow(RenderTreeBuilder builder)
    {
        // Sequence numbers here and in BuildDesktopRow are fixed and never reused, so Blazor's
        // diff can match elements across renders even when the conditional blocks are skipped.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-table-col-right");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "mobile-table-row row-name");
        builder.AddAttribute(5, ScopeAttribute);
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "mobile-table-text");
        builder.AddAttribute(8, ScopeAttribute);
        builder.AddContent(9, Item.item.Name);
        builder.CloseElement();
        builder.CloseElement();

        if (HasImage)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mobile-table-row row-img");
            builder.AddAttribute(12, ScopeAttribute);
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "mobile-table-text");
            builder.AddAttribute(15, ScopeAttribute);
            // A region gives AddAssetImage its own sequence-number space, which is why that method
            // can start again at 0 and still be used from both layouts.
            builder.OpenRegion(16);
            AddAssetImage(builder);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
        }

        if (HasPower)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "mobile-table-row");
            builder.AddAttribute(19, ScopeAttribute);
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "mobile-table-text");
            builder.AddAttribute(22, ScopeAttribute);
            builder.AddContent(23, PowerText);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "mobile-table-row");
        builder.AddAttribute(26, ScopeAttribute);
        builder.OpenElement(27, "span");
        builder.AddAttribute(28, "class", "mobile-table-text");
        builder.AddAttribute(29, ScopeAttribute);
        // PriceText shows the discounted price, not the raw cost.
        builder.AddContent(30, PriceText);
        builder.AddContent(31, " ");
        builder.AddMarkupContent(32, CcashMarkup);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "mobile-table-row row-btn");
        builder.AddAttribute(35, ScopeAttribute);
        // The row-btn div is always emitted, so the column keeps its place even when the buy area
        // is hidden.
        if (CanInteract)
        {
            builder.OpenElement(36, "span");
            builder.AddAttribute(37, "class", "mobile-table-text");
            builder.AddAttribute(38, ScopeAttribute);
            // The region isolates AddBuyTooltip's sequence numbers, which start at 0.
            builder.OpenRegion(39);
            AddBuyTooltip(builder);
            builder.CloseRegion();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildDesktopRow(RenderTreeBuilder builder)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "row text-saria-condensed asset-text-param border-top-bottom block-padding");
        builder.AddAttribute(42, ScopeAttribute);

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "col my-auto asset-number-text-param");
        builder.AddAttribute(45, ScopeAttribute);
        // Item.id appears only in the desktop layout; the mobile row has no number column.
        builder.AddContent(46, Item.id);
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "col my-auto asset-title-text-param");
        builder.AddAttribute(49, ScopeAttribute);
        builder.AddContent(50, Item.item.Name);
        builder.CloseElement();

        if (HasImage)
        {
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "col my-auto");
            builder.AddAttribute(53, ScopeAttribute);
            builder.OpenRegion(54);
            AddAssetImage(builder);
            builder.CloseRegion();
            builder.CloseElement();
        }

        if (HasPower)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "col my-auto asset-power-text-param");
            builder.AddAttribute(57, ScopeAttribute);
            builder.OpenElement(58, "span");
            builder.AddAttribute(59, ScopeAttribute);
            builder.AddContent(60, PowerText);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "col my-auto asset-price-text-param");
        builder.AddAttribute(63, ScopeAttribute);
        builder.AddContent(64, PriceText);
        builder.AddContent(65, " ");
        builder.AddMarkupContent(66, CcashMarkup);
        builder.CloseElement();

        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "col my-auto");
        builder.AddAttribute(69, ScopeAttribute);
        if (CanInteract)
        {
            builder.OpenRegion(70);
            AddBuyTooltip(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    private void AddAssetImage(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "img");
        // The image path is built from the numeric type and index. For example, type 0 and index 3
        // give "/img/Assets/0-3.png".
        builder.AddAttribute(1, "src", $"/img/Assets/{Item.item.Type}-{Item.item.Index}.png");
        builder.AddAttribute(2, "style", ImageStyle);
        builder.AddAttribute(3, "alt", "asset");
        builder.AddAttribute(4, ScopeAttribute);
        builder.CloseElement();
    }

    /// <summary>
    /// Returns the first reason that matches, checked in the order written, so protection's daily
    /// limit wins over the other reasons. An empty string means nothing blocks the purchase.
    /// </summary>
    private string GetBuyUnavailableReason()
    {
        if (!IsBuyAvailable && Item.item.Type == (long)AssetType.Protection)
        {
            return "You cant buy more than 1 protection boost per day!";
        }

        if (_isBuyBtnDisabled && Item.item.Type == (long)AssetType.Boost)
        {
            return "You have already bought this boost";
        }

        if (IsBought)
        {
            return "Already bought";
        }

        // With no current crimer, the funds check is skipped and no reason is reported.
        if (AppState.CurrentCrimer is not null && AppState.CurrentCrimer.Cash < _itemCostWithDiscount)
        {
            return "Not enough CCASH";
        }

        return string.Empty;
    }

    private void AddBuyTooltip(RenderTreeBuilder builder)
    {
        var reason = GetBuyUnavailableReason();

        builder.OpenComponent<Shared.Components.Tooltip.Tooltip>(0);
        builder.AddAttribute(1, "Text", reason);
        // The tooltip text is shown only when a reason exists.
        builder.AddAttribute(2, "isDisplayText", !string.IsNullOrEmpty(reason));
        builder.AddAttribute(3, "Style", "top: 3em; width: 110px;");
        builder.AddAttribute(4, "WrapperStyle", "cursor: unset;");
        // The button is passed as the tooltip's child content. As a separate fragment, its
        // sequence numbers restart at 0.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)AddBuyButton);
        builder.CloseComponent();
    }

    private void AddBuyButton(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "style", "cursor: help;");
        builder.AddAttribute(2, ScopeAttribute);

        // A bought asset, or one not available today, renders a button showing the bought image
        // with no click handler. Only the other branch wires OnBuyBtnPressed.
        if (IsBought || !IsBuyAvailable)
        {
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", BuyButtonClass + " p-0");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "style", "z-index: 2;");
            // Both buttons take their disabled state from the same field, so a purchase in
            // progress greys out whichever one is shown.
            builder.AddAttribute(7, "disabled", _isBuyBtnDisabled);
            builder.AddAttribute(8, ScopeAttribute);
            builder.AddMarkupContent(9, $"<img class=\"bought-img\" src=\"/img/bought.png\" alt=\"bought\" {ScopeAttribute}>");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "class", BuyButtonClass);
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "style", "z-index: 2;");
            builder.AddAttribute(14, "disabled", _isBuyBtnDisabled);
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBuyBtnPressed));
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddMarkupContent(17, $"Buy <img class=\"finger-print\" src=\"/icons/fingerprint.svg\" alt=\"fingerprint\" {ScopeAttribute}>");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The delayed Initialize task is handed to the cascaded Loader, and the component
        // re-renders once the 500 ms delay completes.
        await Loader.WaitFor(Initialize());
    }

    private async Task Initialize()
    {
        await Task.Delay(500);
        StateHasChanged();
    }

    protected override void OnParametersSet()
    {
        // Cost is parsed as a hex value into a BigInteger. Parsing happens again on every
        // parameter set, so a changed asset gets its price recalculated.
        _itemCost = new Nethereum.Hex.HexTypes.HexBigInteger(Item.item.Cost).Value;
        // The discount uses integer division, so any fraction is truncated toward the original
        // price. For example, a cost of 999 with 15% off gives 999*15/100 = 149, so the price is
        // 850.
        _itemCostWithDiscount = _itemCost - (_itemCost * DiscountPercentage / 100);

        // Because && binds tighter than ||, the last term reads as (crimer present && Cash <
        // discounted price). Any one of the three conditions disables the button, and this
        // overwrites any value left over from an earlier purchase.
        _isBuyBtnDisabled = (AppState.CurrentCrimer is not null && IsBought)
                            || (!IsBuyAvailable
                                && Item.item.Type == (long)AssetType.Protection)
                            || AppState.CurrentCrimer is not null && AppState
                                .CurrentCrimer.Cash
                            < _itemCostWithDiscount;

        StateHasChanged();
    }

    private async Task OnBuyBtnPressed()
    {
        await BuyItem();
    }

    private async Task BuyItem()
    {
        // Disabled first so a second click during the await cannot start another purchase. The
        // finally block re-enables it on every exit path, including the early returns.
        _isBuyBtnDisabled = true;

        try
        {
            EventBuyAssetEventDTO buyAssetEvent;
            
            // Boosts and protection are bought one unit at a time directly. Every other type goes
            // through the quantity modal below.
            var isNotOneTimeBuyItem = Item.item.Type is (long)AssetType.Boost or (long)AssetType.Protection;

            if (isNotOneTimeBuyItem)
            {
                // Checks by Index against the crimer's Boosts list. This check also runs for
                // protection assets.
                if (AppState.CurrentCrimer is not null && AppState.CurrentCrimer.Boosts.Contains(Item.item.Index))
                {
                    ToastService.ShowError("This boost is already bought");
                    return;
                }
                    
                // The lifted comparison is false when CurrentCrimer is null, so a missing crimer
                // skips this block and goes straight to the purchase.
                if (AppState.CurrentCrimer?.Cash < _itemCostWithDiscount)
                {
                    var msg = $"Not enough balance. Current cash balance: {AppState.CurrentCrimer.Cash.ToDecimal(CcashPrecision)} CCASH. Attempted to buy: {Item.item.Name} ({_itemCostWithDiscount.ToDecimal(CcashPrecision)} CCASH).";

                    // Suggests a bank transfer only if Bank plus Cash covers the price. For
                    // example, with a price of 850, Cash of 300 and Bank of 600, the total of 900
                    // covers it, so the message suggests moving 550.
                    if (AppState.CurrentCrimer.Bank + AppState.CurrentCrimer.Cash >= _itemCostWithDiscount)
                    {
                        msg += $" You can move {(_itemCostWithDiscount - AppState.CurrentCrimer.Cash).ToDecimal(CcashPrecision)} CCASH from bank in Dashboard -> Balance";
                    }

                    ToastService.ShowError(msg);
                    return;
                }

                // BuyAsset runs under the Loader. Its event result feeds the shared logging and
                // stat update below.
                buyAssetEvent = await Loader.WaitFor(BuyAsset());
            }
            else
            {
                var options = new ModalOptions
                {
                    HideHeader = true,
                    Class = "buy-amount-asset-modal"
                };

                var parameters = new ModalParameters
                {
                    { "Asset", Item.item },
                    { "Precision", CcashPrecision }
                };

                // The modal receives the asset and CcashPrecision. It is expected to carry out the
                // purchase itself and return the resulting event as its Data.
                var modal = ModalService.Show<Shared.Modals.BuyAmountAsset>(string.Empty, parameters, options);

                var modalResult = await modal.Result;

                if (modalResult.Cancelled)
                {
                    _isBuyBtnDisabled = false;
                    return;
                }

                // A non-cancelled result is cast directly to the event type, so the modal must
                // return an EventBuyAssetEventDTO.
                buyAssetEvent = (EventBuyAssetEventDTO)modalResult.Data;
            }

            Logger.LogInformation("Asset is bought");
            Logger.LogInformation("Crimer: " + buyAssetEvent.Crimer);
            Logger.LogInformation("Type: " + buyAssetEvent.AssetType);
            Logger.LogInformation("Index: " + buyAssetEvent.AssetIndex);
            Logger.LogInformation("Count: " + buyAssetEvent.Count);
            Logger.LogInformation("Cost amount: " + buyAssetEvent.CostAmount);

            if (AppState.CurrentCrimer is not null)
            {
                // Deducts the undiscounted Cost times the event's Count from the locally held
                // Cash, reparsing Cost from hex.
                AppState.CurrentCrimer.Cash = AppState.CurrentCrimer.Cash
                                              - new Nethereum.Hex.HexTypes.HexBigInteger(Item.item.Cost).Value
                                              * buyAssetEvent.Count;

                // Each type adds Power times Count to its own stat. For example, a weapon with
                // Power 5 bought 3 times adds 15 to Attack. Types not listed change no stat.
                switch (Item.item.Type)
                {
                    case (long)AssetType.Weapon:
                        AppState.CurrentCrimer.Attack += Item.item.Power * buyAssetEvent.Count;
                        break;
                    case (long)AssetType.Armor:
                        AppState.CurrentCrimer.Defense += Item.item.Power * buyAssetEvent.Count;
                        break;
                    case (long)AssetType.Boost:
                        AppState.CurrentCrimer.Boost += Item.item.Power * buyAssetEvent.Count;
                        break;
                    case (long)AssetType.Protection:
                        AppState.CurrentCrimer.ProtectedUntil +=
                            Item.item.Power * buyAssetEvent.Count;
                        break;
                }
            }

            ToastService.ShowSuccess($"Bought [{buyAssetEvent.Count}] {Item.item.Name}");
            Logger.LogInformation($"Bought [{buyAssetEvent.Count}] {Item.item.Name}");
            // Asks listeners of the refresh service to reload, so other views can pick up the new
            // balance and stats.
            FromChildRefreshService.CallRequestRefresh();
        }
        catch (Exception e)
        {
            // Any failure, including one from the modal or the chain call, is passed to the
            // cascaded Error component rather than rethrown.
            Error.ProcessError(e);
        }
        finally
        {
            _isBuyBtnDisabled = false;
        }
    }
    
    private async Task<EventBuyAssetEventDTO> BuyAsset()
    {
        // The current network gas price is fetched on each purchase and attached to the
        // transaction.
        var gasPrice =
            await Web3.Eth.GasPrice.SendRequestAsync();

        // The call is sent from the current account with a Count of 1. The asset type is narrowed
        // to a byte for the contract call.
        var buyAssetFunction = new BuyAssetFunction
        {
            FromAddress = AppState.CurrentAccountAddress,
            AssetType = (byte)Item.item.Type,
            AssetIndex = Item.item.Index,
            Count = 1,
            GasPrice = gasPrice.Value
        };

        // Returns the purchase event produced by AssetsService for this transaction.
        return await AssetsService.BuyAsset(buyAssetFunction);
    }
}
