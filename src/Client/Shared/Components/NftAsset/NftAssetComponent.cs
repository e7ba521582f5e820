/*
 * Renders one asset card for the asset at IndexAssetCard, or a placeholder card when Asset.IsEmpty
 * is set. A filled card shows an optional close cross, the name, an image, a power row for
 * non-perk assets and a division row; the empty card shows a plus button. Neither button changes
 * anything here. The cross raises OnUnchosenItem with the asset and its index, and the plus raises
 * AddNewAssetNFTBySpecificIndex with the index, leaving the parent to replace Asset and re-render.
 */
using Domain.CrimeMarketplace.ContractDefinition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Client.Shared.Components.NftAsset;

public class NftAssetComponent : ComponentBase
{
    private const string Scope = "b-jmbu1stgqi";

    [Parameter] public int IndexAssetCard { get; set; }
    /// <summary>
    /// Must be non-null: its IsEmpty flag is read first on every render to pick which card to draw.
    /// </summary>
    [Parameter] public NftAssetInfo Asset { get; set; }
    [Parameter] public bool Closable { get; set; }
    [Parameter] public EventCallback<(NftAssetInfo, int)> OnUnchosenItem { get; set; }
    [Parameter] public EventCallback<int> AddNewAssetNFTBySpecificIndex { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private ILogger Logger { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The filled branch uses sequence numbers 0 to 41 and the empty branch 42 to 50, so the
        // two layouts never share numbers; the return below keeps the placeholder from also being
        // drawn.
        if (!Asset.IsEmpty)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "asset-card");
            builder.AddAttribute(2, Scope);

            if (Closable)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "d-flex justify-content-end");
                builder.AddAttribute(5, Scope);
                builder.OpenElement(6, "button");
                builder.AddAttribute(7, "type", "button");
                builder.AddAttribute(8, "class", "btn-cross");
                // Passes the asset and its card index together as a tuple so the parent can tell
                // which card raised the event.
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    async () => await OnUnchosenItem.InvokeAsync((Asset, IndexAssetCard))));
                builder.AddAttribute(10, "style", "margin-bottom: 0;");
                builder.AddAttribute(11, Scope);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "text-saria-condensed asset-card-title");
            builder.AddAttribute(14, Scope);
            builder.AddContent(15, Asset.Name);
            builder.CloseElement();

            builder.AddMarkupContent(16, "\n        ");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "asset-card-block-img");
            builder.AddAttribute(19, Scope);
            // Asset.Image only decides whether an img is drawn; the src itself is built from the
            // apiUrl setting and the asset Id, e.g. Id 7 gives the apiUrl value followed by
            // /images/nft-7.png.
            if (!string.IsNullOrEmpty(Asset.Image))
            {
                builder.OpenElement(20, "img");
                builder.AddAttribute(21, "class", "asset-card-img");
                builder.AddAttribute(22, "src", Configuration["apiUrl"] + $"/images/nft-{Asset.Id}.png");
                builder.AddAttribute(23, "alt", "aboba");
                builder.AddAttribute(24, Scope);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Perks get no power row and no dot separator; the division row below is drawn for
            // both kinds of asset.
            if (!Asset.IsPerk)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "text-saria-condensed asset-card-description d-flex justify-content-between");
                builder.AddAttribute(27, Scope);
                builder.AddMarkupContent(28, "<span class=\"ps-15px\" b-jmbu1stgqi>power</span>\n                ");
                builder.OpenElement(29, "span");
                builder.AddAttribute(30, "class", "pe-15px");
                builder.AddAttribute(31, Scope);
                // The custom format groups thousands and keeps at most two decimals, dropping
                // trailing zeros.
                builder.AddContent(32, $"{Asset.Power:#,##0.##}");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(33, "\n            <div class=\"asset-card-description-dot\" b-jmbu1stgqi></div>");
            }

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "text-saria-condensed asset-card-description d-flex justify-content-between");
            builder.AddAttribute(36, Scope);
            builder.AddMarkupContent(37, "<span class=\"ps-15px\" b-jmbu1stgqi>division</span>\n            ");
            builder.OpenElement(38, "span");
            builder.AddAttribute(39, "class", "pe-15px");
            builder.AddAttribute(40, Scope);
            builder.AddContent(41, Asset.DivisionName);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "asset-card asset-card-empty");
        builder.AddAttribute(44, Scope);
        builder.AddMarkupContent(45, "<div class=\"text-saria-condensed asset-card-plus-text\" b-jmbu1stgqi>press to add an asset</div>\n            ");
        builder.OpenElement(46, "button");
        builder.AddAttribute(47, "type", "button");
        builder.AddAttribute(48, "class", "btn-plus");
        builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
            async () => await AddNewAssetNFTBySpecificIndex.InvokeAsync(IndexAssetCard)));
        builder.AddAttribute(50, Scope);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Card view model: the contract output fields plus IsEmpty, which marks a placeholder slot,
    /// and a derived division label.
    /// </summary>
    public class NftAssetInfo : NftsOutputDTO
    {
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Perks map PerkType 1 to 4 to Attack, Defense, Stake and Power; other assets map
        /// WeaponType 1 and 2 to Attack and Defense. Any other value, e.g. WeaponType 3 on a
        /// non-perk, yields an empty string, so the division row shows no value.
        /// </summary>
        public string DivisionName => IsPerk
            ? PerkType switch
            {
                1 => "Attack",
                2 => "Defense",
                3 => "Stake",
                4 => "Power",
                _ => ""
            }
            : WeaponType switch
            {
                1 => "Attack",
                2 => "Defense",
                _ => ""
            };
    }
}
