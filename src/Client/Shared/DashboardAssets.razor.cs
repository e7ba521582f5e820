/*
 * Shows the connected account's assets for the current round as tabbed cards: attack, defence and
 * boost. On initialization it loads the account's asset records from the subgraph and the asset
 * catalog over HTTP. It merges the two into AssetInfo entries stored in _userAssets, then selects
 * the attack subset into _userAssetsFiltered. Clicking a tab goes through SwitchFilter, which
 * recomputes the subset with GetFilteredAssets and requests a re-render. BuildRenderTree reads
 * only these fields and _isLoading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Domain.GraphQl;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.Metamask;
using Nethereum.UI;
using Nethereum.Web3;
using Client.Pages;
using Client.Shared.Components.Loader;
using Client.Services;
using Client.Services.Http;

namespace Client.Shared
{
    [Layout(typeof(Pages.Dashboard))]
    public class DashboardAssets : StateDataChangeableBase
    {
        /// <summary>
        /// Attribute added to every element built below. The same name is also written literally
        /// inside each raw markup string, so a change here must be repeated in those strings.
        /// </summary>
        private const string CssScope = "b-x17afj3lsm";

        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }
        [Inject] private IMetamaskInterop MetamaskInterop { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }
        [Inject] private IHttpService HttpService { get; set; }

        /// <summary>
        /// Splits a name into words. A match begins with a word character, and the lookbehind stops
        /// a match from starting right after a digit. It then extends over letters, digits, %,
        /// apostrophes and hyphens. Example: "Attack +15% damage" yields "Attack", "15%" and
        /// "damage".
        /// </summary>
        private readonly string _wordGroupPattern = @"\w(?<!\d\S)[\w%'-]*";
        /// <summary>
        /// Used with IsMatch, so any word containing a digit directly followed by % qualifies, such
        /// as "5%", "15%" or "125%".
        /// </summary>
        private readonly string _numberPattern = @"(\d\d%)|(\d%)";
        /// <summary>
        /// Starts on Attack because Initialize also fills the first subset with attack assets, so
        /// the highlighted tab matches the list shown.
        /// </summary>
        private FilterTypes _currentFilter = FilterTypes.Attack;
        private StatisticsService _statisticsService;

        /// <summary>
        /// Merged list built once in Initialize. It stays null if Initialize returns early.
        /// </summary>
        private IReadOnlyList<AssetInfo> _userAssets;
        /// <summary>
        /// Subset currently displayed. It is only assigned when _userAssets is, so it is null
        /// exactly when _userAssets is null.
        /// </summary>
        private IEnumerable<AssetInfo> _userAssetsFiltered;
        private bool _isLoading;

        [CascadingParameter] public Loader Loader { get; set; }

        /// <summary>
        /// One displayed entry combining catalog data (name, cost, power) with the account's summed
        /// Amount. IsBoostBought is only read when drawing type 3 entries.
        /// </summary>
        private class AssetInfo
        {
            public long Index { get; set; }
            public int Type { get; set; }
            public string Name { get; set; }
            public BigInteger Amount { get; set; }
            public BigInteger Cost { get; set; }
            public long Power { get; set; }

            public bool IsBoostBought { get; set; }
        }

        /// <summary>
        /// Each filter selects one numeric asset Type in GetFilteredAssets: Attack 1, Defence 2,
        /// Boost 3, Protect 4. All selects everything.
        /// </summary>
        private enum FilterTypes
        {
            All,
            Attack,
            Defence,
            Boost,
            Protect,
        }

        /// <summary>
        /// Sequence numbers are fixed per call site and reused on every loop pass, which lets the
        /// renderer diff repeated cards by position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only true while Initialize is between its first await and its final assignments.
            if (_isLoading)
            {
                builder.AddMarkupContent(0, "<span b-x17afj3lsm>Loading...</span>");
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row mb-30px text-saria-condensed asset-title-text justify-content-center margin-small");
            builder.AddAttribute(3, "style", "margin: 0 auto; gap: 15px;");
            builder.AddAttribute(4, CssScope);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col col-h asset-title-border-bottom asset-title " + (IsFilterActive(FilterTypes.Attack) ? "active-link" : ""));
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchFilter(FilterTypes.Attack)));
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9, "<a style=\"font-family: 'Saira Condensed Semi Bold',serif\" b-x17afj3lsm>attack</a>");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n        ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col col-h asset-title-border-bottom asset-title " + (IsFilterActive(FilterTypes.Defence) ? "active-link" : ""));
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchFilter(FilterTypes.Defence)));
            builder.AddAttribute(14, CssScope);
            builder.AddMarkupContent(15, "<a style=\"font-family: 'Saira Condensed Semi Bold',serif\" b-x17afj3lsm>defense</a>");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n        ");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col col-h asset-title-border-bottom asset-title " + (IsFilterActive(FilterTypes.Boost) ? "active-link" : ""));
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchFilter(FilterTypes.Boost)));
            builder.AddAttribute(20, CssScope);
            builder.AddMarkupContent(21, "<a style=\"font-family: 'Saira Condensed Semi Bold',serif\" b-x17afj3lsm>boost</a>");
            builder.CloseElement();
            builder.CloseElement();

            // The null check comes first, so _userAssetsFiltered is never enumerated while still
            // null. The tab row above is still rendered when the selected tab has no entries.
            if (_userAssets == null || !_userAssets.Any() || !_userAssetsFiltered.Any())
            {
                builder.AddMarkupContent(22, "<h3 class=\"text-white\" b-x17afj3lsm>You don't have any assets</h3>");
                return;
            }

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "container-fluid pad asset-scroll");
            builder.AddAttribute(25, CssScope);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "row margin-small");
            builder.AddAttribute(28, CssScope);

            foreach (var asset in _userAssetsFiltered)
            {
                // Types 1 and 2 become full cards and type 3 becomes boost tiles. Any other type
                // in the subset produces no markup.
                if (asset.Type == 1 || asset.Type == 2)
                {
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "col-4 col-m-adap");
                    builder.AddAttribute(31, CssScope);
                    builder.OpenElement(32, "div");
                    builder.AddAttribute(33, "class", "asset-card");
                    builder.AddAttribute(34, CssScope);

                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "text-saria-condensed asset-card-title");
                    builder.AddAttribute(37, CssScope);
                    builder.AddContent(38, asset.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(39, "\n                                ");

                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "text-saria-condensed asset-card-amount");
                    builder.AddAttribute(42, CssScope);
                    builder.AddContent(43, "x");
                    // The object overload renders the BigInteger through its ToString, so a summed
                    // count of 5 shows as "x5".
                    builder.AddContent(44, (object)asset.Amount);
                    builder.CloseElement();
                    builder.AddMarkupContent(45, "\n                                ");

                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "class", "asset-card-block-img");
                    builder.AddAttribute(48, CssScope);
                    builder.OpenElement(49, "img");
                    builder.AddAttribute(50, "class", "asset-card-img");
                    // Example: with Type 1 and Index 7 the source is the configured apiUrl
                    // followed by "/images/1-7.png".
                    builder.AddAttribute(51, "src", Configuration["apiUrl"] + $"/images/{asset.Type}-{asset.Index}.png");
                    builder.AddAttribute(52, "alt", "aboba");
                    builder.AddAttribute(53, CssScope);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(54, "\n                                ");

                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "text-saria-condensed asset-card-description  d-flex justify-content-between");
                    builder.AddAttribute(57, CssScope);
                    builder.AddMarkupContent(58, "<span class=\"ps-15px\" b-x17afj3lsm>Cost</span>\n                                    ");
                    builder.OpenElement(59, "span");
                    builder.AddAttribute(60, "class", "pe-15px");
                    builder.AddAttribute(61, CssScope);
                    // FromWei with 2 decimal places divides by 100. A Cost of 123456 becomes
                    // 1234.56 and is formatted as "1,234.56".
                    builder.AddContent(62, $"{Web3.Convert.FromWei(asset.Cost, 2):#,##0.##}");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(63, "\n                                <div class=\"asset-card-description-dot\" b-x17afj3lsm></div>\n                                ");

                    builder.OpenElement(64, "div");
                    builder.AddAttribute(65, "class", "text-saria-condensed asset-card-description  d-flex justify-content-between mb-15px");
                    builder.AddAttribute(66, CssScope);
                    builder.AddMarkupContent(67, "<span class=\"ps-15px\" b-x17afj3lsm>Power</span>\n                                    ");
                    builder.OpenElement(68, "span");
                    builder.AddAttribute(69, "class", "pe-15px");
                    builder.AddAttribute(70, CssScope);
                    // Power is a long, so the optional decimals never appear. 15000 prints as
                    // "15,000".
                    builder.AddContent(71, $"{asset.Power:#,##0.##}");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (asset.Type == 3)
                {
                    // Boost tile with a checkbox marked active when the account owns that boost.
                    builder.OpenElement(72, "div");
                    builder.AddAttribute(73, "class", "col-3 mb-20px boost-m boost-s");
                    builder.AddAttribute(74, CssScope);
                    builder.OpenElement(75, "div");
                    builder.AddAttribute(76, "class", "asset-card-boost position-relative height-s");
                    builder.AddAttribute(77, CssScope);
                    builder.OpenElement(78, "div");
                    builder.AddAttribute(79, "class", "text-saria-condensed asset-card-boost-title text-s");
                    builder.AddAttribute(80, CssScope);

                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "asset-card-boost-checkbox " + (asset.IsBoostBought ? "active" : ""));
                    builder.AddAttribute(83, CssScope);
                    builder.CloseElement();

                    // Words are emitted one after another until the first one holding a
                    // percentage. That word is wrapped in an orange span and the loop stops, so
                    // nothing after the percentage is rendered.
                    foreach (Match word in Regex.Matches(asset.Name, _wordGroupPattern))
                    {
                        if (Regex.IsMatch(word.Value ?? string.Empty, _numberPattern))
                        {
                            builder.OpenElement(84, "span");
                            builder.AddAttribute(85, "class", "text-orange");
                            builder.AddAttribute(86, CssScope);
                            builder.AddContent(87, word.Value);
                            builder.CloseElement();
                            break;
                        }

                        builder.AddContent(88, word.Value);
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private bool IsFilterActive(FilterTypes filterType) => _currentFilter == filterType;

        private void SwitchFilter(FilterTypes newFilter)
        {
            _currentFilter = newFilter;
            // Materialized so that rendering enumerates a fixed list instead of re-running the
            // Where on each pass.
            _userAssetsFiltered = GetFilteredAssets(newFilter).ToList();
            StateHasChanged();
        }

        protected override Task OnInitializedAsync()
        {
            // Initialize is handed to the Loader cascaded from an ancestor. If no ancestor
            // supplies one, Loader is null and this line throws.
            return Loader.WaitFor(Initialize(), true);
        }

        private async Task Initialize()
        {
            // The early return happens only when both flags are false. The component then stays
            // with null assets and shows the empty message.
            if (!AppState.IsEverythingDeployed && !AppState.IsRoundOpened) 
                return;

            _isLoading = true;
            _statisticsService = new StatisticsService(HttpService, AppState);

            // Records are requested for the current account and the round number, truncated to
            // int.
            var userAssetStatistic = await SubgraphQueryService.GetUserAssetsByUserAndSeasonNumber(AppState.CurrentAccountAddress, (int)AppState.RoundNumber);
            // Keeps only records whose Crimer equals the current account address, ignoring case.
            userAssetStatistic = userAssetStatistic
                .Where(v => v.Crimer.ToLower().Equals(AppState.CurrentAccountAddress, StringComparison.InvariantCultureIgnoreCase));

            // A null response becomes an empty catalog. Every record then finds no catalog entry,
            // and only an empty list remains.
            var assets = await HttpService.GetAsync<List<Domain.Models.Entities.Asset>>("assets") ?? new List<Domain.Models.Entities.Asset>();

            var boosts = assets.Where(t => t.Type == 3);
            // Non-boost records are grouped by (AssetIndex, AssetType) so that one card is
            // produced per asset. Boosts are handled separately below.
            var list = userAssetStatistic
                .Where(type => type.AssetType != 3)
                .GroupBy(indexType => new {indexType.AssetIndex, indexType.AssetType},
                    asset => asset,
                    (assetIndexType, assetInfo) =>
                    {
                        // Records with no matching catalog entry return null and are removed by
                        // the Where after GroupBy.
                        var asset = assets.FirstOrDefault(asset => asset.Index == assetIndexType.AssetIndex &&
                                                          asset.Type == assetIndexType.AssetType);
                        if (asset == null)
                            return null;
                        BigInteger amount = 0;

                        // Sums the counts in the group. Two records for the same asset with counts
                        // 3 and 2 give an Amount of 5.
                        foreach (var User in assetInfo)
                        {
                            amount += User.Count;
                        }

                        // Cost arrives as a hex string. For example, "0x64" parses to 100, which
                        // displays as 1 after FromWei.
                        return new AssetInfo
                        {
                            Amount = amount,
                            Cost = new HexBigInteger(asset.Cost).Value,
                            Index = asset.Index,
                            Name = asset.Name,
                            Power = asset.Power,
                            Type = (int)asset.Type,
                            IsBoostBought = true
                        };
                    }).Where(info => info != null).ToList();

            // Boost records are kept only to decide ownership, not to sum amounts.
            var userBoostStatistic = userAssetStatistic.Where(t => t.AssetType == 3).ToList();


            // Every catalog boost is listed with Amount 1, whether owned or not. IsBoostBought is
            // true when at least one boost record has the same index.
            foreach (var boost in boosts)
            {
                var isExist = userBoostStatistic.Exists(x => x.AssetType == 3 && x.AssetIndex == boost.Index);
                var asset = new AssetInfo
                {
                    Amount = 1,
                    Cost = new HexBigInteger(boost.Cost).Value,
                    Index = boost.Index,
                    Name = boost.Name,
                    Power = boost.Power,
                    Type = (int)boost.Type,
                    IsBoostBought = isExist
                };
                
                list.Add(asset);
            }
            
            _userAssets = list;
            // This uses the same filter as the initial _currentFilter. It is set before _isLoading
            // is cleared, so the next render sees a complete state.
            _userAssetsFiltered = GetFilteredAssets(FilterTypes.Attack).ToArray();
            _isLoading = false;
        }

        /// <summary>
        /// Returns a lazy sequence over _userAssets. Callers materialize it before storing it.
        /// </summary>
        private IEnumerable<AssetInfo> GetFilteredAssets(FilterTypes filter)
        {
            // Covers tab clicks made before Initialize has filled the list.
            if (_userAssets == null)
                return Enumerable.Empty<AssetInfo>();

            foreach (var assetInfo in _userAssets)
            {
                Logger.LogInformation($"Type {assetInfo.Type}");
            }
            // Protect and All are reachable only through a direct call, since the rendered tabs
            // offer Attack, Defence and Boost. The discard arm throws only for values outside the
            // enum.
            return filter switch
            {
                FilterTypes.All => _userAssets,
                FilterTypes.Attack => _userAssets.Where(assetInfo => assetInfo.Type == 1),
                FilterTypes.Defence => _userAssets.Where(assetInfo => assetInfo.Type == 2),
                FilterTypes.Protect => _userAssets.Where(assetInfo => assetInfo.Type == 4),
                FilterTypes.Boost => _userAssets.Where(assetInfo => assetInfo.Type == 3),
                _ => throw new ArgumentException("Invalid filter")
            };
        }
    }
}
