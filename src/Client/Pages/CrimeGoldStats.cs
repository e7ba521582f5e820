/*
 * Blazor page that loads CRIME token figures once when it initializes, then renders them as
 * labelled numbers and two collapsible lists of burn transactions. Initialize pulls holder records
 * (id, balance, burned amount, burn tx hashes) from a GraphQL subgraph and combines them with
 * on-chain supply and balance queries made through ServiceManager. It stores the results in
 * private fields. BuildRenderTree reads only those fields, handing each figure to RenderStat and
 * each list to RenderTxColumn. A toggle button flips a flag and causes a re-render; clicking a
 * transaction opens its explorer page in a new browser tab through JS interop.
 */
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
using Domain;
using Domain.Extensions;
using Domain.GraphQl;
using GraphQL.Client.Serializer.Newtonsoft;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace Client.Pages
{
    [Layout(typeof(Client.Shared.Layouts.AppLayoutWithNavbarInfo))]
    [Route("/crimegoldstats")]
    public class CrimeGoldStats : ComponentBase
    {
        /// <summary>
        /// Tokens held at these two addresses are subtracted from total supply when circulating
        /// supply is computed.
        /// </summary>
        private const string ZeroAddress = "0x0000000000000000000000000000000000000000";
        private const string DeadAddress = "0x000000000000000000000000000000000000dead";
        /// <summary>
        /// Burns recorded for this holder and for BuybackBurnAddress are summed into one BuyBack
        /// figure and one transaction list.
        /// </summary>
        private const string OldBuybackAddress = "0xB2e1ecDC4ddDfA1577Fa4e0B36d84E4c50d7Eb93";
        private const string BuybackBurnAddress = "0x90B826b90b2DD737F53a280da6d6975753fd58bC";
        private const string FtmscanLinkPrefix = "https://ftmscan.com/tx/";
        private const int CrimeGoldDecimal = 18;
        /// <summary>
        /// Added as a bare attribute on every element so the component's scoped CSS selectors match
        /// the hand-built markup.
        /// </summary>
        private const string CssScope = "b-hw448vycd7";
        private SubgraphCrimeGoldQueryService SubgraphCrimeGoldQueryService;
        private BigInteger _circulatingSupply = 0;
        private BigInteger _rewards = 0;
        private BigInteger _totalBurned = 0;
        private BigInteger _buyBackBurned = 0;
        private BigInteger _fortuneWheelBurned = 0;
        /// <summary>
        /// Holds deferred LINQ queries after Initialize runs, so each render enumerates them again
        /// over the already loaded holder list.
        /// </summary>
        private IEnumerable<string> _buyBackBurnedTxs = new List<string>();
        private IEnumerable<string> _marketplaceTxs = new List<string>();
        /// <summary>
        /// Together with the ServiceManager "CrimeCashGame" entry, these holders' balances make up
        /// the rewards value; ids are compared case-insensitively.
        /// </summary>
        private const string crimeCashGameSeason2 = "0x17F1EA652785F6C66EEAA03B5F1D46B54C9ABDD2";
        private const string crimeMarketPlaceSeason1 = "0x06681eCb66486AE5360104c4e7C6D955455F776e";
        private const string crimeMarketPlaceSeason2 = "0x2ED7524C9FA642F2FC052DE4C51782DE6EB0FC33";
        /// <summary>
        /// Start false, so both transaction lists render collapsed until their buttons are clicked.
        /// </summary>
        private bool _showBuyBackBurnTxs = false;
        private bool _showMarketplaceTxs = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "text-white crime-stats");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mt-mb-10");
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9, $"<h1 {CssScope}>CRIME stats</h1>");

            // Each helper restarts its sequence numbers at 0, and the regions keep those numbers
            // distinct from the ones in this method.
            builder.OpenRegion(10);
            RenderStat(builder, "crime-stat", "Current Circulating Supply:", _circulatingSupply);
            builder.CloseRegion();

            builder.OpenRegion(11);
            RenderStat(builder, "crime-stat", "Rewards Contract Value:", _rewards);
            builder.CloseRegion();

            builder.OpenRegion(12);
            RenderStat(builder, "crime-stat", "Total Burned:", _totalBurned);
            builder.CloseRegion();

            builder.OpenRegion(13);
            RenderStat(builder, "crime-stat", "BuyBack Burned:", _buyBackBurned);
            builder.CloseRegion();

            builder.OpenRegion(14);
            RenderStat(builder, "crime-stat crime-stat-pb", "FortuneWheel Burned", _fortuneWheelBurned);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "flex-row justify-content-evenly");
            builder.AddAttribute(17, "style", "z-index: 2");
            builder.AddAttribute(18, CssScope);

            builder.OpenRegion(19);
            RenderTxColumn(builder, "flex-column mr-5", _showBuyBackBurnTxs, () => _showBuyBackBurnTxs = !_showBuyBackBurnTxs, " BuyBack burn txs", _buyBackBurnedTxs);
            builder.CloseRegion();

            builder.OpenRegion(20);
            RenderTxColumn(builder, "flex-column", _showMarketplaceTxs, () => _showMarketplaceTxs = !_showMarketplaceTxs, " Marketplace burn txs", _marketplaceTxs);
            builder.CloseRegion();

            builder.CloseElement();

            builder.AddMarkupContent(21, $"<img alt=\"earth\" class=\"ido-table-img\" src=\"img/earth-illustration.svg\" {CssScope}>");
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one row with the label on the left and the formatted value floated right, shown
        /// as a decimal of CrimeGoldDecimal places.
        /// </summary>
        private void RenderStat(RenderTreeBuilder builder, string cssClass, string label, BigInteger value)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, CssScope);
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "float-right");
            builder.AddAttribute(8, CssScope);
            // Formats with invariant-culture grouping and at most two fractional digits; for
            // example 1234.5 renders as "1,234.5" and 1234 as "1,234".
            builder.AddContent(9, string.Format(CultureInfo.InvariantCulture, "{0:#,##0.##}", ConvertExtensions.ToDecimal(value, CrimeGoldDecimal)));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a toggle button and, only while show is true, either a "No txs" placeholder or
        /// one clickable row per transaction hash.
        /// </summary>
        private void RenderTxColumn(RenderTreeBuilder builder, string columnClass, bool show, Action toggle, string title, IEnumerable<string> txs)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "buyback-burn-txs-button-div");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "class", "buyback-burn-txs-button");
            // The callback is created with this component as receiver, so after the toggle lambda
            // flips its flag the page re-renders with the new state.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, toggle));
            builder.AddAttribute(9, CssScope);
            // The title begins with a space, so the button reads, for example, "Show BuyBack burn
            // txs" or "Close BuyBack burn txs".
            builder.AddContent(10, show ? "Close" : "Show");
            builder.AddContent(11, title);
            builder.CloseElement();
            builder.CloseElement();

            if (show)
            {
                if (!txs.Any())
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "buyback-burn-txs");
                    builder.AddAttribute(14, CssScope);
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "tx text-white");
                    builder.AddAttribute(17, CssScope);
                    builder.OpenElement(18, "span");
                    builder.AddAttribute(19, CssScope);
                    builder.AddContent(20, "No txs");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    foreach (var tx in txs)
                    {
                        builder.OpenElement(21, "div");
                        builder.AddAttribute(22, "class", "buyback-burn-txs");
                        builder.AddAttribute(23, CssScope);
                        builder.OpenElement(24, "div");
                        builder.AddAttribute(25, "type", "button");
                        builder.AddAttribute(26, "class", "tx text-white");
                        // The lambda captures this iteration's tx, so each row opens its own hash
                        // appended to the explorer prefix.
                        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToNewTab(FtmscanLinkPrefix + tx)));
                        builder.AddAttribute(28, CssScope);
                        builder.OpenElement(29, "span");
                        builder.AddAttribute(30, CssScope);
                        // Shows only the first eight characters of the hash followed by "...", so
                        // every hash must be at least eight characters long.
                        builder.AddContent(31, tx.Substring(0, 8) + "...");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }

            builder.CloseElement();
        }

        [CascadingParameter]
        public Loader Loader { get; set; }
        /// <summary>
        /// Loading runs through the cascading Loader, which must be supplied by an ancestor
        /// component because it is used here without a null check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(Initialize(), true);
        }

        private async Task Initialize()
        {
            // The subgraph endpoint URL is read from the "subGraphBurningCrimeUrl" configuration
            // key.
            SubgraphCrimeGoldQueryService = new SubgraphCrimeGoldQueryService(new GraphQlQueryService(new GraphQL.Client.Http.GraphQLHttpClient(this.Configuration["subGraphBurningCrimeUrl"], new NewtonsoftJsonSerializer())));

            // Materialized once with ToList, because every statistic below filters or scans this
            // same list.
            var crimeGoldHoldersWithBurnTxs = (await SubgraphCrimeGoldQueryService.GetCrimeGoldHoldersWithBurnTxs()).ToList();

            // Sums the balances of the matching reward holders. Aggregate has no seed, so at least
            // one holder must match.
            this._rewards = crimeGoldHoldersWithBurnTxs.Where(x => string.Equals(x.Id, crimeCashGameSeason2, StringComparison.InvariantCultureIgnoreCase) || string.Equals(x.Id, ServiceManager["CrimeCashGame"], StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Balance).Aggregate(BigInteger.Add);

            BigInteger zeroAddress = await ServiceManager.CrimeGoldService.BalanceOfQueryAsync(ZeroAddress);
            BigInteger deadAddress = await ServiceManager.CrimeGoldService.BalanceOfQueryAsync(DeadAddress);

            // Example: total supply 1000, rewards 200, balances 50 and 10 at the two excluded
            // addresses give a circulating supply of 740.
            this._circulatingSupply = await ServiceManager.CrimeGoldService.TotalSupplyQueryAsync() - _rewards - zeroAddress - deadAddress;

            var oldBuyBackBurnTxs = crimeGoldHoldersWithBurnTxs.FirstOrDefault(crimeBurnHolder => string.Equals(crimeBurnHolder.Id, OldBuybackAddress, StringComparison.InvariantCultureIgnoreCase));
            var buyBackBurnTxs = crimeGoldHoldersWithBurnTxs.FirstOrDefault(crimeBurnHolder => string.Equals(crimeBurnHolder.Id, BuybackBurnAddress, StringComparison.InvariantCultureIgnoreCase));

            // Both buyback holder records are dereferenced directly, so each must be present in
            // the subgraph results.
            this._buyBackBurned = oldBuyBackBurnTxs.Burned + buyBackBurnTxs.Burned;
            this._buyBackBurnedTxs = oldBuyBackBurnTxs.BurnTxs.Concat(buyBackBurnTxs.BurnTxs);

            // Adds every holder's burned amount, including the buyback and marketplace holders
            // counted separately above and below.
            foreach (var holder in crimeGoldHoldersWithBurnTxs)
            {
                this._totalBurned += holder.Burned;
            }

            // Keeps only the burned amount and tx hashes of the marketplace holders; the season
            // constants and the ServiceManager "CrimeMarketplace" entry are all matched
            // case-insensitively.
            var marketplaceTxs = crimeGoldHoldersWithBurnTxs.Where(x => string.Equals(x.Id, crimeMarketPlaceSeason1, StringComparison.InvariantCultureIgnoreCase) || string.Equals(x.Id, crimeMarketPlaceSeason2, StringComparison.InvariantCultureIgnoreCase) || string.Equals(x.Id, ServiceManager["CrimeMarketplace"], StringComparison.InvariantCultureIgnoreCase)).Select(x => new { x.Burned, x.BurnTxs });

            // Shown under the FortuneWheel Burned label, this is the sum of the marketplace
            // holders' burned amounts; at least one must match because Aggregate has no seed.
            this._fortuneWheelBurned = marketplaceTxs.Select(x => x.Burned).Aggregate(BigInteger.Add);
            this._marketplaceTxs = marketplaceTxs.SelectMany(x => x.BurnTxs);
        }

        /// <summary>
        /// Calls the browser's window.open through JS interop with "_blank", so the link opens in a
        /// new tab.
        /// </summary>
        private async void NavigateToNewTab(string link)
        {
            await JsRuntime.InvokeVoidAsync("open", link, "_blank");
        }

        /// <summary>
        /// Supplies the subgraph URL that Initialize reads.
        /// </summary>
        [Inject]
        IConfiguration Configuration { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private ServiceManager ServiceManager { get; set; }
    }
}
