/*
 * Renders a two-tab loot history table for the current round: loots the selected account made
 * against others, and loots others made against it. Initialize runs once through the cascading
 * Loader. It picks a page size from the window width, fetches the first page of each tab through
 * AttachInfo, and derives page counts from the totals that AttachInfo stores as a side effect.
 * AttachInfo pulls batches from the subgraph query service, converts stolen cash, and pairs each
 * record with a display name from the userinfo endpoint. Sort clicks cycle a shared
 * column/direction filter and refetch page one of the active tab; pager clicks fetch a later page
 * with that same filter.
 */
using Blazored.LocalStorage;
using BlazorPagination;
using Domain;
using Domain.Enums;
using Domain.Enums.OrderByTypes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nethereum.Web3;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.Pages;
using Client.Shared.Components.Loader;
using Domain.GraphQl;
using Domain.GraphQl.Models;
using Domain.Models.Entities;
using Microsoft.Extensions.Logging;

namespace Client.Shared.Statistics
{
    /// <summary>
    /// The render tree is built by hand rather than from markup. Each helper opens a region at the
    /// caller's sequence number, so the helper's own numbering starts again from 0 and cannot
    /// collide with the caller's or a sibling helper's numbers. State lives in the private fields
    /// below, and every render reads them directly.
    /// </summary>
    public class LootHistory : StateDataChangeableBase
    {
        /// <summary>
        /// Source of the loot records and of the per-tab total counts. Every data fetch in this
        /// component goes through it, inside AttachInfo.
        /// </summary>
        [Inject]
        SubgraphQueryService SubgraphQueryService { get; set; }

        [Inject]
        ServiceManager ServiceManager { get; set; }
        /// <summary>
        /// Used only to log the requested page number when one of the pagers changes page.
        /// </summary>
        [Inject]
        private ILogger Logger { get; set; }

        /// <summary>
        /// Loads the userinfo list that AttachInfo uses to turn contract ids into display names.
        /// Initialize also hands it to the StatisticsService it creates.
        /// </summary>
        [Inject]
        IHttpService Http { get; set; }

        [Inject]
        IEthereumHostProvider MetamaskHostProvider { get; set; }

        /// <summary>
        /// Supplied by an ancestor component. OnInitializedAsync hands it the Initialize task, so
        /// the first data load goes through it.
        /// </summary>
        [CascadingParameter]
        public Loader Loader { get; set; }

        /// <summary>
        /// One-based page number currently shown in the My tab. OnPageMyLootChanged sets it, and
        /// every UpdatePaginationData call resets it to 1.
        /// </summary>
        private int _currentMyLootPage = 1;
        /// <summary>
        /// One-based page number for the OtherLoot tab. It follows the same rules as
        /// _currentMyLootPage, including the reset to 1 on every UpdatePaginationData call.
        /// </summary>
        private int _currentOtherLootPage = 1;

        /// <summary>
        /// Rows per page: 2, 4 or 25, chosen once in Initialize from the window width. AttachInfo
        /// uses it both as the batch size and as the step that advances the skip offset, and OnPage
        /// handlers use it to compute the page offset.
        /// </summary>
        private int _elementsOnPage;
        /// <summary>
        /// Total number of records for the My tab, written by AttachInfo from a count query. It
        /// feeds the page count and the "from" figure in the footer.
        /// </summary>
        private int _overallMyLootCount;
        /// <summary>
        /// Total number of records for the OtherLoot tab, written by AttachInfo from the matching
        /// count query.
        /// </summary>
        private int _overallOtherLootCount;

        /// <summary>
        /// Page count for the My tab, produced by UpdatePaginationData. It starts at 1 so a footer
        /// can render before any data arrives; a value of 0 hides the footer.
        /// </summary>
        private int _pagesMyLootCount = 1;
        /// <summary>
        /// Page count for the OtherLoot tab, with the same meaning and the same starting value.
        /// </summary>
        private int _pagesOtherLootCount = 1;

        /// <summary>
        /// Active tab. The click handlers from BuildTab switch it, and both views, the footer
        /// choice and the sort handlers read it to pick which list to show or refetch.
        /// </summary>
        StatisticsLootHistoryType _lootHistoryType;
        /// <summary>
        /// Created in Initialize. AttachInfo reads its SelectedAccount as the account whose loots
        /// are queried.
        /// </summary>
        StatisticsService _statisticsService;

        /// <summary>
        /// Current sort as a (direction, column) pair. Only the four OrderBy handlers change it.
        /// The pager handlers reuse it so later pages keep the same order. The sort cycles start
        /// from (None, Default).
        /// </summary>
        private (OrderByDirectionType, LootOrderByType) _orderByFilter;

        /// <summary>
        /// Rows on the current My page: each record paired with the name AttachInfo resolved for
        /// the looted user. A null name is replaced at render time by the looted crimer's id.
        /// </summary>
        private System.Collections.Generic.List<(LootStatisticsGraphModel, string)> _myLoot = new();
        /// <summary>
        /// Rows on the current OtherLoot page: each record paired with the name resolved for the
        /// crimer who did the looting.
        /// </summary>
        private System.Collections.Generic.List<(LootStatisticsGraphModel, string)> _othersLoot = new();

        /// <summary>
        /// Emits the outer container, a two-tab strip, and then exactly one of the two views. The
        /// regions at sequence 6 and 7 are different positions, so when the width crosses the
        /// threshold the diff swaps one view for the other instead of patching it in place.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container asset-scroll asset-scroll-statistic");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-30px text-saria-condensed asset-title-text justify-content-center");
            BuildTab(builder, 4, StatisticsLootHistoryType.My, "Users you looted");
            BuildTab(builder, 5, StatisticsLootHistoryType.OtherLoot, "users who looted you");
            builder.CloseElement();

            // The width is read on every render, so a resize re-picks the layout. The page size
            // chosen in Initialize does not change with it.
            if (AppState.Dimension.Width < 992)
            {
                builder.OpenRegion(6);
                BuildMobileView(builder);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(7);
                BuildDesktopView(builder);
                builder.CloseRegion();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Renders one clickable tab. Opening the region at the caller's sequence lets both tabs
        /// reuse inner sequence numbers 0 to 3 without conflict.
        /// </summary>
        private void BuildTab(RenderTreeBuilder builder, int sequence, StatisticsLootHistoryType type, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // The tab that matches _lootHistoryType gets the "active-link" class; the other tab
            // gets an empty suffix.
            builder.AddAttribute(1, "class", "col col-h asset-title-border-bottom asset-title max-h\n             " + (_lootHistoryType == type ? "active-link" : ""));
            // A click only swaps the active tab. Both lists were already loaded in Initialize, so
            // no fetch happens here. Passing this as the receiver lets Blazor re-render this
            // component after the handler runs.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _lootHistoryType = type; }));
            builder.AddMarkupContent(3, $"<a>{title}</a>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Card layout for narrow screens: a bar of four sort buttons, then cards for the active
        /// tab or an empty-state heading. Unlike the desktop view, the footer is drawn here only
        /// when the active list has rows.
        /// </summary>
        private void BuildMobileView(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sorting-wrapper");
            builder.AddMarkupContent(2, "<div class=\"sorting-title pb-1\">Sort by:</div>\n        ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sorting-buttons");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "sorting-buttons-top");
            // Each button uses the same click handler and column key as the matching desktop
            // header. Both layouts therefore drive the same _orderByFilter and show the same sort
            // icons.
            BuildSortButton(builder, 7, "sorting-day btn btn-border-orange", "Day", OrderByDay, LootOrderByType.Day);
            // The User button is keyed to LootOrderByType.Crimer. OrderByFilter serves that column
            // by sorting fetched rows by name on the client, because AttachInfo has no Crimer
            // query.
            BuildSortButton(builder, 8, "sorting-time btn btn-border-orange", "User", OrderByUser, LootOrderByType.Crimer);
            BuildSortButton(builder, 9, "sorting-day btn btn-border-orange", "Cash", OrderByCash, LootOrderByType.StolenCash);
            BuildSortButton(builder, 10, "sorting-time btn btn-border-orange", "Time", OrderByTime, LootOrderByType.Time);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (_lootHistoryType == StatisticsLootHistoryType.My)
            {
                if (!_myLoot.Any())
                {
                    builder.AddMarkupContent(11, "<h2 class=\"text-white\">You have looted no one</h2>");
                }
                else
                {
                    // For My rows, a missing name falls back to the looted crimer's id.
                    BuildMobileTable(builder, 12, _myLoot, stats => stats.LootedCrimer);

                    // A page count of 0 means the total was 0, and then no footer is drawn.
                    if (_pagesMyLootCount != 0)
                        BuildFooter(builder, 13, _myLoot.Count, _currentMyLootPage, _pagesMyLootCount, _overallMyLootCount, OnPageMyLootChanged);
                }
            }
            else if (_lootHistoryType == StatisticsLootHistoryType.OtherLoot)
            {
                if (!_othersLoot.Any())
                {
                    builder.AddMarkupContent(14, "<h2 class=\"text-white\">No one has looted you</h2>");
                }
                else
                {
                    // For rows from others, a missing name falls back to the literal "Unnamed".
                    BuildMobileTable(builder, 15, _othersLoot, _ => "Unnamed");

                    if (_pagesOtherLootCount != 0)
                        BuildFooter(builder, 16, _othersLoot.Count, _currentOtherLootPage, _pagesOtherLootCount, _overallOtherLootCount, OnPageOtherLootChanged);
                }
            }
            else
            {
                // Reached only when _lootHistoryType is neither tab value; an empty row is
                // rendered in that case.
                builder.AddMarkupContent(17, "<div class=\"row\"></div>");
            }
        }

        /// <summary>
        /// Desktop layout: a header row of four sortable columns, then data rows or an empty-state
        /// heading. Here the footer is drawn whenever the page count is not 0, even when the
        /// current list happens to be empty.
        /// </summary>
        private void BuildDesktopView(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row align-items-center text-saria-condensed asset-property-text m-b-14px");
            // The column widths 1, 3, 4 and 4 match the cell classes in BuildDesktopRows, so each
            // header sits above its values.
            BuildSortHeader(builder, 2, "col-1 p-0 asset-property-border b-s-t-b", "Day", OrderByDay, LootOrderByType.Day);
            BuildSortHeader(builder, 3, "col-3 p-0 asset-property-border b-t-e-b-l", "User", OrderByUser, LootOrderByType.Crimer);
            BuildSortHeader(builder, 4, "col-4 p-0 asset-property-border b-t-e-b-l", "Cash", OrderByCash, LootOrderByType.StolenCash);
            BuildSortHeader(builder, 5, "col-4 p-0 asset-property-border b-t-e-b", "Time", OrderByTime, LootOrderByType.Time);
            builder.CloseElement();

            // Each tab shows its own list, page number and page-change handler. The tab therefore
            // keeps its own place in the pager when the user switches back and forth.
            if (_lootHistoryType == StatisticsLootHistoryType.My)
            {
                if (!_myLoot.Any())
                    builder.AddMarkupContent(6, "<h2 class=\"text-white\">You have looted no one</h2>");
                else
                    BuildDesktopRows(builder, 7, _myLoot, stats => stats.LootedCrimer);

                if (_pagesMyLootCount != 0)
                    BuildFooter(builder, 8, _myLoot.Count, _currentMyLootPage, _pagesMyLootCount, _overallMyLootCount, OnPageMyLootChanged);
            }
            else if (_lootHistoryType == StatisticsLootHistoryType.OtherLoot)
            {
                if (!_othersLoot.Any())
                    builder.AddMarkupContent(9, "<h2 class=\"text-white\">No one has looted you</h2>");
                else
                    BuildDesktopRows(builder, 10, _othersLoot, _ => "Unnamed");

                if (_pagesOtherLootCount != 0)
                    BuildFooter(builder, 11, _othersLoot.Count, _currentOtherLootPage, _pagesOtherLootCount, _overallOtherLootCount, OnPageOtherLootChanged);
            }
            else
            {
                builder.AddMarkupContent(12, "<div class=\"row\"></div>");
            }
        }

        /// <summary>
        /// Builds one mobile sort button. onClick is one of the OrderBy handlers. orderBy names the
        /// column the button stands for, so that BuildSortIcon can show whether that column is the
        /// active sort.
        /// </summary>
        private void BuildSortButton(RenderTreeBuilder builder, int sequence, string cssClass, string title, Func<Task> onClick, LootOrderByType orderBy)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.OpenElement(4, "b");
            // The title is placed inside a bold element, and the sort icon follows it in the same
            // element.
            builder.AddMarkupContent(5, $"\n{title}\n");
            BuildSortIcon(builder, 6, orderBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Desktop counterpart of BuildSortButton: a clickable header cell with the same handler
        /// and icon logic, rendered as a div instead of a button.
        /// </summary>
        private void BuildSortHeader(RenderTreeBuilder builder, int sequence, string cssClass, string title, Func<Task> onClick, LootOrderByType orderBy)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddMarkupContent(3, $"\n{title}\n");
            BuildSortIcon(builder, 4, orderBy);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the sort state of one column. Descending gets the down icon, Ascending gets the
        /// same icon turned 180 degrees, and a column that is not the active sort gets the neutral
        /// icon. Example: with _orderByFilter at (Ascending, Day), the Day column shows the rotated
        /// icon and the other three show the neutral one.
        /// </summary>
        private void BuildSortIcon(RenderTreeBuilder builder, int sequence, LootOrderByType orderBy)
        {
            builder.OpenRegion(sequence);

            // Both parts of the filter must match: the direction gives the arrow, and the column
            // decides whether this header is the one that is sorted.
            if (_orderByFilter.Item1 == OrderByDirectionType.Descending && _orderByFilter.Item2 == orderBy)
                builder.AddMarkupContent(0, "<img alt=\"sort-down\" src=\"/icons/sort_down.svg\" class=\"sort-img\">");
            else if (_orderByFilter.Item1 == OrderByDirectionType.Ascending && _orderByFilter.Item2 == orderBy)
                builder.AddMarkupContent(1, "<img alt=\"sort-up\" src=\"/icons/sort_down.svg\" class=\"sort-img\" style=\"transform: rotate(180deg);\">");
            else
                builder.AddMarkupContent(2, "<img alt=\"sort-none\" src=\"/icons/sort.svg\" class=\"sort-img\">");

            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one card per record: a day badge, a fixed label column (User, Cash, Time) and a
        /// value column with the name, cash and time in the same order. fallbackName supplies the
        /// name when the tuple's name is null, so the caller decides what to show for unknown
        /// users.
        /// </summary>
        private static void BuildMobileTable(RenderTreeBuilder builder, int sequence,
                                             System.Collections.Generic.List<(LootStatisticsGraphModel, string)> loots,
                                             Func<LootStatisticsGraphModel, string> fallbackName)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table-wrapper");

            // Every card reuses sequence numbers 2 to 15 inside the loop. Without keys, Blazor
            // matches the cards by position when the list changes.
            foreach (var (stats, name) in loots)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "mobile-table");

                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", "mobile-table-day");
                builder.AddContent(6, "Day ");
                builder.AddContent(7, stats.RoundDay);
                builder.CloseElement();

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "mobile-table-content");
                // The label column never varies, so it is emitted as one static markup block.
                builder.AddMarkupContent(10, "<div class=\"mobile-table-col-left\"><div class=\"mobile-table-row\"><span class=\"mobile-table-title\">User</span></div>\n"
                                           + "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Cash</span></div>\n"
                                           + "<div class=\"mobile-table-row\"><span class=\"mobile-table-title\">Time</span></div></div>\n");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "mobile-table-col-right");
                // The name resolved by AttachInfo wins. fallbackName is called only when that name
                // is null.
                AddMobileRow(builder, 13, name ?? fallbackName(stats));
                // StolenCash, already converted in AttachInfo, is parsed as hex into a BigInteger.
                // The value is then formatted with group separators from the current culture. For
                // an integer, "#,##0.##" shows no decimals, so 1234567 prints as 1,234,567 under
                // an English culture.
                AddMobileRow(builder, 14, $"{new HexBigInteger(stats.StolenCash).Value:#,##0.##}");
                // Time holds Unix seconds. FromUnixTimeSeconds returns a UTC value, so the text is
                // in UTC: 0 prints as 01/01/1970 00:00:00. The "/" and ":" in the pattern become
                // the current culture's date and time separators.
                AddMobileRow(builder, 15, DateTimeOffset.FromUnixTimeSeconds(stats.Time).ToString("dd/MM/yyyy HH:mm:ss"));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one value in the row and text spans, so it lines up with the matching label in the
        /// left column of the card.
        /// </summary>
        private static void AddMobileRow(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table-row");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "mobile-table-text");
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one grid row per record with the same four values as a mobile card. The right
        /// padding on each cell pushes the right-aligned text under its header.
        /// </summary>
        private static void BuildDesktopRows(RenderTreeBuilder builder, int sequence,
                                             System.Collections.Generic.List<(LootStatisticsGraphModel, string)> loots,
                                             Func<LootStatisticsGraphModel, string> fallbackName)
        {
            builder.OpenRegion(sequence);

            foreach (var (stats, name) in loots)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row text-saria-condensed asset-description-text asset-min-h border-top-bottom text-center");
                // RoundDay is passed as object, so AddContent renders it with its own string form.
                AddDesktopCell(builder, 2, "col-1 my-auto d-flex justify-content-end", "padding-right: 2.2em;", stats.RoundDay);
                // As in the mobile card, the resolved name wins over the caller's fallback.
                AddDesktopCell(builder, 3, "col-3 my-auto d-flex justify-content-end", "padding-right: 5em;", name ?? fallbackName(stats));
                AddDesktopCell(builder, 4, "col-4 my-auto d-flex justify-content-end", "padding-right: 7em;", $"{new HexBigInteger(stats.StolenCash).Value:#,##0.##}");
                AddDesktopCell(builder, 5, "col-4 my-auto d-flex justify-content-end", "padding-right: 6em;",
                               DateTimeOffset.FromUnixTimeSeconds(stats.Time).ToString("dd/MM/yyyy HH:mm:ss"));
                builder.CloseElement();
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// content is typed object so the same helper can take both the day number and the
        /// preformatted strings.
        /// </summary>
        private static void AddDesktopCell(RenderTreeBuilder builder, int sequence, string cssClass, string style, object content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "style", style);
            builder.AddContent(3, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the footer: a "N loots from M" line, a "page X from Y" line and a BlazorPager.
        /// pageItemsCount is the number of rows on the current page and is used to estimate how
        /// many loots have been shown up to this page.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder, int sequence, int pageItemsCount, int currentPage, int pagesCount, int overallCount,
                                 Func<int, Task> onPageChanged)
        {
            // Before the last page, the shown count is the rows on this page times the page
            // number; on the last page it is the exact total. Example: 25 per page, total 60, 3
            // pages. Page 2 shows 50, and page 3 shows 60 rather than 75.
            var shownCount = currentPage != pagesCount ? pageItemsCount * currentPage : overallCount;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "tables-footer");
            // Below 992 pixels the footer stacks vertically. This is the same threshold
            // BuildRenderTree uses to choose the mobile view.
            builder.AddAttribute(2, "style", "flex-direction: " + (AppState.Dimension.Width < 992 ? "column" : "row"));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "tables-footer__left");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "tables-footer__left--up");

            builder.OpenElement(7, "div");
            AddHighlighted(builder, 8, shownCount);
            builder.AddContent(9, " loots from ");
            AddHighlighted(builder, 10, overallCount);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-1");
            builder.AddContent(13, "page ");
            AddHighlighted(builder, 14, currentPage);
            builder.AddContent(15, " from ");
            AddHighlighted(builder, 16, pagesCount);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "paginator");
            // The pager reports clicks through onPageChanged, which fetches that page. CurrentPage
            // comes from this component's state, so the highlighted page moves once the handler
            // has stored the new page and the component re-renders.
            builder.OpenComponent<BlazorPager>(19);
            builder.AddAttribute(20, "CurrentPage", currentPage);
            builder.AddAttribute(21, "PageCount", pagesCount);
            builder.AddAttribute(22, "OnPageChanged", onPageChanged);
            builder.AddAttribute(23, "ShowFirstLast", false);
            builder.AddAttribute(24, "ShowPageNumbers", true);
            // VisiblePages limits the pager to three page links. First and last buttons are
            // hidden, and page numbers are shown.
            builder.AddAttribute(25, "VisiblePages", 3);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one number in an orange span. It is used for the four figures in the footer.
        /// </summary>
        private static void AddHighlighted(RenderTreeBuilder builder, int sequence, int value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "text-orange");
            builder.AddContent(2, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns the page count for a total, rounding up. As a side effect it resets both tabs'
        /// current page to 1. Example: a total of 60 at 25 per page gives ceil(2.4) = 3, and a
        /// total of 0 gives 0, which hides the footer.
        /// </summary>
        private int UpdatePaginationData(int totalCount)
        {
            _currentMyLootPage = 1;
            _currentOtherLootPage = 1;

            // Converting to double before dividing keeps the fraction for Math.Ceiling. Integer
            // division would give 2 for 60/25 and drop the final partial page.
            return (int)Math.Ceiling((double)totalCount / _elementsOnPage);
        }

        /// <summary>
        /// Loads page newPage of the My tab with the current sort filter. The skip offset is
        /// _elementsOnPage times (newPage − 1): page 3 at 25 per page skips 50 records.
        /// </summary>
        private async Task OnPageMyLootChanged(int newPage)
        {
            Logger.LogInformation($"new page: {newPage}");

            // Stored first, because the footer's counts and the pager's CurrentPage both read this
            // field when the component next renders.
            _currentMyLootPage = newPage;

            // The current _orderByFilter is passed through, so every page of a sorted list is
            // fetched with the same column and direction.
            var loot = await AttachInfo(StatisticsLootHistoryType.My, _elementsOnPage, _elementsOnPage * (newPage - 1), _orderByFilter.Item1, _orderByFilter.Item2);

            _myLoot = loot.ToList();

            // Re-render so the new rows and page number appear.
            StateHasChanged();
        }

        /// <summary>
        /// Same as OnPageMyLootChanged, for the OtherLoot tab and its own page field and list.
        /// </summary>
        private async Task OnPageOtherLootChanged(int newPage)
        {
            Logger.LogInformation($"new page: {newPage}");

            _currentOtherLootPage = newPage;
            // The skip offset uses the same page arithmetic: page 2 at 4 per page skips 4 records.
            var loot = await AttachInfo(StatisticsLootHistoryType.OtherLoot, _elementsOnPage, _elementsOnPage * (newPage - 1), _orderByFilter.Item1, _orderByFilter.Item2);

            _othersLoot = loot.ToList();

            StateHasChanged();
        }

        /// <summary>
        /// Runs Initialize once per component instance and hands its task to the cascading Loader,
        /// which waits for it to finish.
        /// </summary>
        protected override async Task OnInitializedAsync() =>
            await Loader.WaitFor(Initialize(), true);

        /// <summary>
        /// Fetches one page of records for a tab and pairs each with a display name. It asks the
        /// query service for first records after skipAmount in the requested order. It repeats with
        /// a larger skip until it holds _elementsOnPage rows or gets an empty batch, then returns
        /// at most _elementsOnPage rows. It also stores the tab's total in _overallMyLootCount or
        /// _overallOtherLootCount, which callers need before UpdatePaginationData. Every caller
        /// here passes _elementsOnPage as first.
        /// </summary>
        private async
                Task<System.Collections.Generic.List<(LootStatisticsGraphModel, string)>>
                AttachInfo(StatisticsLootHistoryType option,
                           int first = 1, int skipAmount = 0,
                           OrderByDirectionType orderByDirection = OrderByDirectionType.None,
                           LootOrderByType lootOrderByType = LootOrderByType.Default)
        {
            // Collects rows across batches. The list is trimmed to one page before it is returned.
            var res = new System.Collections.Generic.List<(LootStatisticsGraphModel, string)>();

            // The user list is fetched on every call. A null response becomes an empty list, and
            // then every name falls back to "Unnamed".
            var users = (await Http.GetAsync<IEnumerable<UserInfo>>("userinfo"))?
                                      .ToList() ?? new List<UserInfo>();

            // Only the branch for the given option runs. Any other option returns an empty list
            // and leaves both totals unchanged.
            if (option == StatisticsLootHistoryType.My)
            {
                // The loop ends on an empty batch or once res holds a full page. Example at 25 per
                // page: a batch of 25 fills res and stops the loop at once. A batch of 10 leaves
                // res at 10, so another batch is requested with the skip advanced by 25.
                while (true)
                {
                    // Default asks the service for Day descending and then re-sorts that batch
                    // locally by RoundDay and then Time, ascending; a batch holding day 5 and day
                    // 3 records comes back with day 3 first. Day, Time and StolenCash pass a
                    // direction to the service. Any other direction, including None, throws
                    // ArgumentOutOfRangeException, as does any other column such as Crimer.
                    System.Collections.Generic.List<LootStatisticsGraphModel> loots = lootOrderByType switch
                    {
                        LootOrderByType.Default => (await
                                                       SubgraphQueryService.GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, LootOrderByType.Day,
                                                                                                                       OrderByDirectionType.Descending,
                                                                                                                       first, skipAmount))
                                                   .OrderBy(stats => stats.RoundDay)
                                                   .ThenBy(stats => stats.Time)
                                                   .ToList(),
                        LootOrderByType.Day => orderByDirection switch
                                               {
                                                   OrderByDirectionType.Ascending =>
                                                       (await
                                                            SubgraphQueryService.GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType, OrderByDirectionType.Ascending, first,
                                                                                                                            skipAmount))
                                                       .ToList(),
                                                   OrderByDirectionType.Descending =>
                                                       (await
                                                            SubgraphQueryService.GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType, OrderByDirectionType.Descending,
                                                                                                                            first,
                                                                                                                            skipAmount))
                                                       .ToList(),
                                                   _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                                               },
                        LootOrderByType.Time => orderByDirection switch
                                                {
                                                    OrderByDirectionType.Descending =>
                                                        (await
                                                             SubgraphQueryService.GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                                                                                                                             lootOrderByType,
                                                                                                                             OrderByDirectionType.Ascending, first,
                                                                                                                             skipAmount))
                                                        .ToList(),
                                                    OrderByDirectionType.Ascending => (await
                                                                                    SubgraphQueryService.GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                                                    OrderByDirectionType.Descending,
                                                                                                                                                    first,
                                                                                                                                                    skipAmount))
                                                                                .ToList(),
                                                    _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                                                },
                        LootOrderByType.StolenCash => orderByDirection switch
                                                      {
                                                          OrderByDirectionType.Descending =>
                                                              (await
                                                                   SubgraphQueryService
                                                                       .GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                   OrderByDirectionType.Ascending, first,
                                                                                                                   skipAmount))
                                                              .ToList(),
                                                          OrderByDirectionType.Ascending => (await
                                                                                          SubgraphQueryService.GetPartLootStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                                                          OrderByDirectionType.Descending,
                                                                                                                                                          first,
                                                                                                                                                          skipAmount))
                                                                                      .ToList(),
                                                          _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                                                      },
                        _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                    };

                    // An empty batch means there are no more records at this offset. The loop
                    // stops even if res is short, which is how the last page ends.
                    if (!loots.Any())
                        break;

                    foreach (var loot in loots)
                    {
                        // StolenCash is replaced with the result of
                        // StatisticsService.GetNumberWithoutPrecision before the row is stored.
                        // The render code therefore formats the converted value.
                        loot.StolenCash = StatisticsService.GetNumberWithoutPrecision(loot.StolenCash);
                        // A My row is named after the looted crimer: the first UserInfo whose
                        // ContractId equals LootedCrimer is used. If none matches, a placeholder
                        // named "Unnamed" is used.
                        var user = users.FirstOrDefault(us => us.ContractId == loot.LootedCrimer) ??
                                                                                                  new UserInfo { Name = "Unnamed" };

                        res.Add((loot, user.Name));
                    }

                    // The skip advances by a full page, not by the size of the batch just
                    // received.
                    skipAmount += _elementsOnPage;

                    // Stop once a full page is collected. A batch larger than a page is cut down
                    // by the Take at the end.
                    if (res.Count == _elementsOnPage || res.Count >= _elementsOnPage)
                        break;
                }

                // Total for the My tab, queried with AppState.CurrentAccountAddress and the round
                // number. UpdatePaginationData and the footer read it later.
                _overallMyLootCount =
                    await SubgraphQueryService.GetLootStatisticsByUserAndSeasonNumberCount(AppState.CurrentAccountAddress, (int)AppState.RoundNumber);
            }

            // The same loop for loots others made against the selected account, using the Others
            // queries of the service.
            if (option == StatisticsLootHistoryType.OtherLoot)
            {
                while (true)
                {
                    // Same Default handling and the same column/direction switch as the My branch,
                    // run against the Others query. Unsupported columns or directions throw here
                    // too.
                    System.Collections.Generic.List<LootStatisticsGraphModel> loot = lootOrderByType switch
                    {
                        LootOrderByType.Default => (await
                                                       SubgraphQueryService.GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, LootOrderByType.Day,
                                                                                                                         OrderByDirectionType.Descending, first, skipAmount))
                                                   .OrderBy(stats => stats.RoundDay)
                                                   .ThenBy(stats => stats.Time)
                                                   .ToList(),
                        LootOrderByType.Day => orderByDirection switch
                                               {
                                                   OrderByDirectionType.Ascending =>
                                                       (await
                                                            SubgraphQueryService.GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                              OrderByDirectionType.Ascending,
                                                                                                                              first, skipAmount))
                                                       .ToList(),
                                                   OrderByDirectionType.Descending =>
                                                       (await
                                                            SubgraphQueryService.GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                              OrderByDirectionType.Descending, first,
                                                                                                                              skipAmount))
                                                       .ToList(),
                                                   _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                                               },
                        LootOrderByType.Time => orderByDirection switch
                                                {
                                                    OrderByDirectionType.Descending =>
                                                        (await
                                                             SubgraphQueryService.GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                               OrderByDirectionType.Ascending, first,
                                                                                                                               skipAmount))
                                                        .ToList(),
                                                    OrderByDirectionType.Ascending => (await
                                                                                    SubgraphQueryService
                                                                                        .GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                                      OrderByDirectionType.Descending,
                                                                                                                                      first, skipAmount))
                                                                                .ToList(),
                                                    _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                                                },
                        LootOrderByType.StolenCash => orderByDirection switch
                                                      {
                                                          OrderByDirectionType.Descending =>
                                                              (await
                                                                   SubgraphQueryService.GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                                                                                                                                     lootOrderByType,
                                                                                                                                     OrderByDirectionType.Ascending,
                                                                                                                                     first, skipAmount))
                                                              .ToList(),
                                                          OrderByDirectionType.Ascending => (await
                                                                                          SubgraphQueryService
                                                                                              .GetPartLootStatisticsByOthersAndSeasonNumber(_statisticsService.SelectedAccount, (int)AppState.RoundNumber, lootOrderByType,
                                                                                                                                            OrderByDirectionType.Descending,
                                                                                                                                            first, skipAmount))
                                                                                      .ToList(),
                                                          _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                                                      },
                        _ => throw new ArgumentOutOfRangeException(nameof(lootOrderByType), $"Not expected order by type value: {lootOrderByType}")
                    };

                    // An empty batch stops the loop, as in the My branch.
                    if (!loot.Any())
                        break;

                    foreach (var stats in loot)
                    {
                        // Cash is converted the same way as in the My branch before the row is
                        // stored.
                        stats.StolenCash = StatisticsService.GetNumberWithoutPrecision(stats.StolenCash);
                        // A row from others is named after the crimer who did the looting, matched
                        // by ContractId. If no user matches, "Unnamed" is used.
                        var user = users.FirstOrDefault(us => us.ContractId == stats.Crimer) ??
                                                                                              new UserInfo { Name = "Unnamed" };
                        res.Add((stats, user.Name));
                    }

                    // The skip advances by a full page, as in the My branch.
                    skipAmount += _elementsOnPage;

                    // The loop stops once a full page is collected.
                    if (res.Count == _elementsOnPage || res.Count >= _elementsOnPage)
                        break;
                }

                // Total for the OtherLoot tab, read later by UpdatePaginationData and the footer.
                _overallOtherLootCount = await SubgraphQueryService.GetLootStatisticsByOthersAndSeasonNumberCount(AppState.CurrentAccountAddress, (int)AppState.RoundNumber);
            }

            // Trim to one page; extra rows from an oversized batch are dropped.
            return res.Take(_elementsOnPage)
                      .ToList();
        }

        /// <summary>
        /// Order matters here. The service must exist before AttachInfo reads its SelectedAccount.
        /// Both AttachInfo calls must finish before the page counts are computed, because those
        /// calls write the totals that UpdatePaginationData turns into page counts.
        /// </summary>
        private async Task Initialize()
        {
            // Built here because it needs the injected Http and AppState. AttachInfo reads its
            // SelectedAccount on every fetch.
            _statisticsService = new StatisticsService(Http, AppState);

            // Page size by window width: below 640 gives 2, 641 to 991 gives 4, and 992 or more
            // gives 25. A width of exactly 640 matches none of the ranges, so the discard arm
            // keeps the field's current value.
            _elementsOnPage = AppState.Dimension.Width switch
                              {
                                  > 640 and < 992 => 4,
                                  < 640 => 2,
                                  >= 992 => 25,
                                  _ => _elementsOnPage
                              };

            // Both tabs are loaded up front with no sort, so switching tabs later needs no fetch.
            _myLoot = await AttachInfo(StatisticsLootHistoryType.My, _elementsOnPage, 0);
            _othersLoot = await AttachInfo(StatisticsLootHistoryType.OtherLoot, _elementsOnPage, 0);
            // Each call also resets both current page numbers to 1, so the order of these two
            // calls does not matter.
            _pagesMyLootCount = UpdatePaginationData(_overallMyLootCount);
            _pagesOtherLootCount = UpdatePaginationData(_overallOtherLootCount);

            // Re-render with the loaded rows and page counts.
            StateHasChanged();
        }

        /// <summary>
        /// Cycles the sort on the Day column: (None, Default), then Ascending Day, then Descending
        /// Day, then back to (None, Default). If another column is active in either direction, Day
        /// starts at Ascending. Any other state throws, such as None paired with a real column. The
        /// new filter is then applied to the active tab.
        /// </summary>
        private async Task OrderByDay()
        {
            var previous = _orderByFilter;
            _orderByFilter = (previous.Item1, previous.Item2) switch
                             {
                                 (OrderByDirectionType.None, LootOrderByType.Default) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Day) => (OrderByDirectionType.Descending, LootOrderByType.Day),
                                 (OrderByDirectionType.Descending, LootOrderByType.Day) => (OrderByDirectionType.None, LootOrderByType.Default),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Time) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Crimer) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 (OrderByDirectionType.Ascending, LootOrderByType.StolenCash) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 (OrderByDirectionType.Descending, LootOrderByType.Time) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 (OrderByDirectionType.Descending, LootOrderByType.Crimer) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 (OrderByDirectionType.Descending, LootOrderByType.StolenCash) => (OrderByDirectionType.Ascending, LootOrderByType.Day),
                                 _ => throw new ArgumentOutOfRangeException(nameof(previous),
                                                                            $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
                             };
            // Only the active tab is refetched. The other tab keeps its rows in their old order
            // until it is paged, at which point the new filter applies.
            await OrderByFilter(_lootHistoryType, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// The same three-step cycle for the User column, which is keyed by LootOrderByType.Crimer.
        /// OrderByFilter serves this column by sorting names on the client.
        /// </summary>
        private async Task OrderByUser()
        {
            var previous = _orderByFilter;
            _orderByFilter = (previous.Item1, previous.Item2) switch
                             {
                                 (OrderByDirectionType.None, LootOrderByType.Default) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Crimer) => (OrderByDirectionType.Descending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Descending, LootOrderByType.Crimer) => (OrderByDirectionType.None, LootOrderByType.Default),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Day) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Time) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Ascending, LootOrderByType.StolenCash) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Descending, LootOrderByType.Day) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Descending, LootOrderByType.Time) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 (OrderByDirectionType.Descending, LootOrderByType.StolenCash) => (OrderByDirectionType.Ascending, LootOrderByType.Crimer),
                                 _ => throw new ArgumentOutOfRangeException(nameof(previous),
                                                                            $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
                             };

            // Only the active tab is refetched with the new filter.
            await OrderByFilter(_lootHistoryType, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// The same three-step cycle for the cash column (StolenCash). Switching from any other
        /// active column starts this column at Ascending.
        /// </summary>
        private async Task OrderByCash()
        {
            var previous = _orderByFilter;
            _orderByFilter = (previous.Item1, previous.Item2) switch
                             {
                                 (OrderByDirectionType.None, LootOrderByType.Default) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Ascending, LootOrderByType.StolenCash) => (OrderByDirectionType.Descending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Descending, LootOrderByType.StolenCash) => (OrderByDirectionType.None, LootOrderByType.Default),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Day) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Time) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Crimer) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Descending, LootOrderByType.Day) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Descending, LootOrderByType.Time) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 (OrderByDirectionType.Descending, LootOrderByType.Crimer) => (OrderByDirectionType.Ascending, LootOrderByType.StolenCash),
                                 _ => throw new ArgumentOutOfRangeException(nameof(previous),
                                                                            $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
                             };

            // Only the active tab is refetched with the new filter.
            await OrderByFilter(_lootHistoryType, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// The same three-step cycle for the Time column. Switching from any other active column
        /// starts this column at Ascending.
        /// </summary>
        private async Task OrderByTime()
        {
            var previous = _orderByFilter;
            _orderByFilter = (previous.Item1, previous.Item2) switch
                             {
                                 (OrderByDirectionType.None, LootOrderByType.Default) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Time) => (OrderByDirectionType.Descending, LootOrderByType.Time),
                                 (OrderByDirectionType.Descending, LootOrderByType.Time) => (OrderByDirectionType.None, LootOrderByType.Default),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Day) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 (OrderByDirectionType.Ascending, LootOrderByType.Crimer) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 (OrderByDirectionType.Ascending, LootOrderByType.StolenCash) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 (OrderByDirectionType.Descending, LootOrderByType.Day) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 (OrderByDirectionType.Descending, LootOrderByType.Crimer) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 (OrderByDirectionType.Descending, LootOrderByType.StolenCash) => (OrderByDirectionType.Ascending, LootOrderByType.Time),
                                 _ => throw new ArgumentOutOfRangeException(nameof(previous),
                                                                            $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
                             };

            // Only the active tab is refetched with the new filter.
            await OrderByFilter(_lootHistoryType, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// Refetches page one of a tab under a new sort and stores it. Day, Time and StolenCash go
        /// to AttachInfo with the given direction; Default fetches with no sort. Crimer fetches
        /// page one ordered by Day and then orders those rows by display name on the client, so the
        /// name order covers only the current page. The parameter named lootOrderByType carries the
        /// direction.
        /// </summary>
        private async Task OrderByFilter(StatisticsLootHistoryType option, OrderByDirectionType lootOrderByType, LootOrderByType orderBy)
        {
            if (option == StatisticsLootHistoryType.My)
            {
                // Each arm pairs a column with a direction through a when guard. Default accepts
                // any direction. A real column with None reaches the throwing discard arm, but the
                // OrderBy handlers never produce that pair.
                System.Collections.Generic.List<(LootStatisticsGraphModel, string)> loots = orderBy switch
                                                                                            {
                                                                                                LootOrderByType.Default => await
                                                                                                                               AttachInfo(_lootHistoryType, _elementsOnPage,
                                                                                                                                          0),
                                                                                                LootOrderByType.Day when lootOrderByType == OrderByDirectionType.Descending =>
                                                                                                    await
                                                                                                        AttachInfo(_lootHistoryType,
                                                                                                                   _elementsOnPage,
                                                                                                                   0,
                                                                                                                   OrderByDirectionType.Descending,
                                                                                                                   LootOrderByType.Day),
                                                                                                LootOrderByType.Day when lootOrderByType == OrderByDirectionType.Ascending => await
                                                                                                                                                                           AttachInfo(_lootHistoryType,
                                                                                                                                                                               _elementsOnPage,
                                                                                                                                                                               0, OrderByDirectionType.Ascending,
                                                                                                                                                                               LootOrderByType.Day),
                                                                                                LootOrderByType.Time when lootOrderByType == OrderByDirectionType.Descending => await
                                                                                                                                                                          AttachInfo(_lootHistoryType,
                                                                                                                                                                              _elementsOnPage,
                                                                                                                                                                              0,
                                                                                                                                                                              OrderByDirectionType.Descending,
                                                                                                                                                                              LootOrderByType.Time),
                                                                                                LootOrderByType.Time when lootOrderByType == OrderByDirectionType.Ascending => await
                                                                                                                                                                          AttachInfo(_lootHistoryType,
                                                                                                                                                                              _elementsOnPage,
                                                                                                                                                                              0, OrderByDirectionType.Ascending,
                                                                                                                                                                              LootOrderByType.Time),
                                                                                                LootOrderByType.StolenCash when lootOrderByType == OrderByDirectionType.Descending =>
                                                                                                                                    await
                                                                                                                                    AttachInfo(_lootHistoryType,
                                                                                                                                               _elementsOnPage,
                                                                                                                                               0,
                                                                                                                                               OrderByDirectionType.Descending,
                                                                                                                                               LootOrderByType
                                                                                                                                                  .StolenCash),
                                                                                                LootOrderByType.StolenCash when lootOrderByType == OrderByDirectionType.Ascending => await
                                                                                                                                                                               AttachInfo(_lootHistoryType,
                                                                                                                                                                                   _elementsOnPage,
                                                                                                                                                                                   0,
                                                                                                                                                                                   OrderByDirectionType.Ascending,
                                                                                                                                                                                   LootOrderByType.StolenCash),
                                                                                                LootOrderByType.Crimer when lootOrderByType == OrderByDirectionType.Descending => (await
                                                                                                                                                                                AttachInfo(_lootHistoryType, _elementsOnPage, 0,
                                                                                                                                                                                           OrderByDirectionType.Descending,
                                                                                                                                                                                           LootOrderByType.Day))
                                                                                                                                                                            .OrderBy(tuple => tuple.Item2)
                                                                                                                                                                            .ToList(),
                                                                                                LootOrderByType.Crimer when lootOrderByType == OrderByDirectionType.Ascending =>
                                                                                                                                                                             (await
                                                                                                                                                                                  AttachInfo(_lootHistoryType,
                                                                                                                                                                                      _elementsOnPage, 0,
                                                                                                                                                                                      OrderByDirectionType.Descending,
                                                                                                                                                                                      LootOrderByType.Day))
                                                                                                                                                                          .OrderByDescending(tuple => tuple.Item2)
                                                                                                                                                                          .ToList(),
                                                                                                _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                                                                                            };

                // Store the new first page. The UpdatePaginationData call resets both current page
                // numbers to 1 to match it, and the stored page count stays as computed in
                // Initialize.
                _myLoot = loots;
                UpdatePaginationData(_overallMyLootCount);
            }

            // The same mapping for the OtherLoot tab, storing the result into _othersLoot.
            if (option == StatisticsLootHistoryType.OtherLoot)
            {
                System.Collections.Generic.List<(LootStatisticsGraphModel, string)> loots = orderBy switch
                                                                                            {
                                                                                                LootOrderByType.Default => await
                                                                                                                               AttachInfo(_lootHistoryType, _elementsOnPage,
                                                                                                                                          0),
                                                                                                LootOrderByType.Day when lootOrderByType == OrderByDirectionType.Descending =>
                                                                                                    await
                                                                                                        AttachInfo(_lootHistoryType,
                                                                                                                   _elementsOnPage,
                                                                                                                   0,
                                                                                                                   OrderByDirectionType.Descending,
                                                                                                                   LootOrderByType.Day),
                                                                                                LootOrderByType.Day when lootOrderByType == OrderByDirectionType.Ascending => await
                                                                                                                                                                           AttachInfo(_lootHistoryType,
                                                                                                                                                                               _elementsOnPage,
                                                                                                                                                                               0, OrderByDirectionType.Ascending,
                                                                                                                                                                               LootOrderByType.Day),
                                                                                                LootOrderByType.Time when lootOrderByType == OrderByDirectionType.Descending => await
                                                                                                                                                                          AttachInfo(_lootHistoryType,
                                                                                                                                                                              _elementsOnPage,
                                                                                                                                                                              0,
                                                                                                                                                                              OrderByDirectionType.Descending,
                                                                                                                                                                              LootOrderByType.Time),
                                                                                                LootOrderByType.Time when lootOrderByType == OrderByDirectionType.Ascending => await
                                                                                                                                                                          AttachInfo(_lootHistoryType,
                                                                                                                                                                              _elementsOnPage,
                                                                                                                                                                              0, OrderByDirectionType.Ascending,
                                                                                                                                                                              LootOrderByType.Time),
                                                                                                LootOrderByType.StolenCash when lootOrderByType == OrderByDirectionType.Descending =>
                                                                                                                                    await
                                                                                                                                    AttachInfo(_lootHistoryType,
                                                                                                                                               _elementsOnPage,
                                                                                                                                               0,
                                                                                                                                               OrderByDirectionType.Descending,
                                                                                                                                               LootOrderByType
                                                                                                                                                  .StolenCash),
                                                                                                LootOrderByType.StolenCash when lootOrderByType == OrderByDirectionType.Ascending => await
                                                                                                                                                                               AttachInfo(_lootHistoryType,
                                                                                                                                                                                   _elementsOnPage,
                                                                                                                                                                                   0,
                                                                                                                                                                                   OrderByDirectionType.Ascending,
                                                                                                                                                                                   LootOrderByType.StolenCash),
                                                                                                LootOrderByType.Crimer when lootOrderByType == OrderByDirectionType.Descending => (await
                                                                                                                                                                                AttachInfo(_lootHistoryType, _elementsOnPage, 0,
                                                                                                                                                                                           OrderByDirectionType.Descending,
                                                                                                                                                                                           LootOrderByType.Day))
                                                                                                                                                                            .OrderBy(tuple => tuple.Item2)
                                                                                                                                                                            .ToList(),
                                                                                                LootOrderByType.Crimer when lootOrderByType == OrderByDirectionType.Ascending =>
                                                                                                                                                                             (await
                                                                                                                                                                                  AttachInfo(_lootHistoryType,
                                                                                                                                                                                      _elementsOnPage, 0,
                                                                                                                                                                                      OrderByDirectionType.Ascending,
                                                                                                                                                                                      LootOrderByType.Day))
                                                                                                                                                                          .OrderByDescending(tuple => tuple.Item2)
                                                                                                                                                                          .ToList(),
                                                                                                _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                                                                                            };

                // Store the new first page for the OtherLoot tab and reset both current page
                // numbers to 1.
                _othersLoot = loots;
                UpdatePaginationData(_overallOtherLootCount);
            }

            // Re-render so the new rows and the updated sort icons appear.
            StateHasChanged();
        }
    }
}
