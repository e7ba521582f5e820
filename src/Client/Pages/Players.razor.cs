/*
 * Renders the players table for the current round, with paging, sorting by power or cash, a name
 * search and an option to hide players already looted. The page builds its markup by hand in
 * BuildRenderTree, where each helper opens its own region. Rows come from three sources. Subgraph
 * queries give the on-chain records, the "contracts/users" HTTP endpoint gives names and
 * descriptions, and one contract call gives the steal counts. These are merged into
 * CrimerPaginatedInfo items that CrimerComponent displays. Every handler rewrites the shared
 * fields (_userInfos, _orderByFilter, _currentUserSearchFilter, paging) and then calls
 * StateHasChanged. LoadPage must run before other loads because it sets the steal limit and the
 * profile list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BlazorPagination;
using Client.Models;
using Client.Shared;
using Client.Shared.Components.Loader;
using Domain.CrimerInfo.ContractDefinition;
using Domain.CrimerInfoStorage.ContractDefinition;
using Domain.Enums;
using Domain.Enums.OrderByTypes;
using Domain.GraphQl;
using Domain.GraphQl.Models;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Nethereum.RPC.Eth.DTOs;
using Nethereum.UI;
using Nethereum.Util;
using Nethereum.Web3;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;

namespace Client.Pages
{
    /// <summary>
    /// Page component routed at /players; it renders only after AppState reports a connected
    /// wallet, a deployed game and an open round.
    /// </summary>
    [Route("/players")]
    public class Players : StateDataChangeableBase
    {
        /// <summary>
        /// Cascaded from a parent component; OnInitializedAsync and OnMetamaskAccountChange run
        /// LoadPage through its WaitFor.
        /// </summary>
        [CascadingParameter] public Loader Loader { get; set; }
        [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }
        [Inject] private ILogger Logger { get; set; }
        [Inject] private ServiceManager ServiceManager { get; set; }
        /// <summary>
        /// Its SelectedAccountChanged event is subscribed in OnInitializedAsync and removed in
        /// Dispose, so a wallet account switch reloads the page.
        /// </summary>
        [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private IHttpService Http { get; set; }
        /// <summary>
        /// Only OnPageChanged writes this field, and it mirrors _currentPage there.
        /// </summary>
        private int _queryPage = 1;
        /// <summary>
        /// 1-based page shown by the pager; UpdatePaginationData resets it to 1 on every reload.
        /// </summary>
        private int _currentPage = 1;
        private bool _isDontShowLootedChecked;
        /// <summary>
        /// Rows of the visible page. Null means nothing is loaded yet, which shows "Loading..." and
        /// disables the search box; an empty list shows "No players found".
        /// </summary>
        private List<CrimerPaginatedInfo> _userInfos;
        /// <summary>
        /// Name and description profiles from the "contracts/users" endpoint, keyed by contract
        /// address; the name search filters only this list.
        /// </summary>
        private List<UserInfo> userInfosFromDB;
        /// <summary>
        /// Daily steal limit per target, read from the game settings in LoadPage. A row whose
        /// StolenCount has reached it counts as looted.
        /// </summary>
        private byte _stolenCountLimit;
        /// <summary>
        /// Drives the hide-looted checkbox. LoadPage writes the backing field directly, so a reset
        /// there does not trigger the reload this setter starts.
        /// </summary>
        private bool IsDontShowLootedChecked
        {
            set
            {
                _isDontShowLootedChecked = value;
                // The returned task is not awaited, so the setter returns at once and
                // CheckLootedCrimers calls StateHasChanged itself when its query finishes.
                CheckLootedCrimers();
            }
            get => _isDontShowLootedChecked;
        }

        /// <summary>
        /// Clamps to the range 1.._pagesCount: with 4 pages, 7 becomes 4 and 0 becomes 1; when
        /// _pagesCount is 0, any value above 1 becomes 0.
        /// </summary>
        private int QueryPage
        {
            set
            {
                if (value <= 1)
                    _queryPage = 1;
                else if (value >= _pagesCount)
                    _queryPage = _pagesCount;
                else
                    _queryPage = value;
            }

            get => _queryPage;
        }

        /// <summary>
        /// Trimmed search text. A length of 3 or more switches loading, paging and looted checks
        /// into name-filter mode.
        /// </summary>
        private string _currentUserSearchFilter;
        /// <summary>
        /// Page size; it also sets the desktop padding and the batch size used by
        /// LoadUpCrimerInfoStoragesBySeasonNumber.
        /// </summary>
        private const int PlayersOnPage = 10;
        /// <summary>
        /// Computed as ceil(total / 10) by UpdatePaginationData; 0 hides the footer counters.
        /// </summary>
        private int _pagesCount;
        /// <summary>
        /// Current sort as (direction, column). OrderByPower and OrderByCoin cycle it, and the sort
        /// icons read it.
        /// </summary>
        private (OrderByDirectionType OrderByDirectionType, CrimerInfoStorageOrderByType crimerInfoStorageOrderByType) _orderByFilter;
        /// <summary>
        /// Web3 instance fetched once in OnInitializedAsync and passed to every CrimerComponent.
        /// </summary>
        private Web3 _web3;

        /// <summary>
        /// Bare attribute added to every element built here; the markup constants below carry the
        /// same token, so scoped styles apply to both.
        /// </summary>
        private const string CssScope = "b-j2gxiwdu55";
        /// <summary>
        /// Viewport width in pixels below which the mobile card layout replaces the desktop table.
        /// </summary>
        private const double DesktopMinWidth = 992d;

        private const string TipsMarkup =
            "<div class=\"players-tips\" b-j2gxiwdu55><ul class=\"players-tips-ul\" b-j2gxiwdu55><li b-j2gxiwdu55>If your attack level is higher than the defense of your opponent, then you will randomly receive from, 10-50% of their cash money. </li>\n" +
            "                <li b-j2gxiwdu55>You can attack each player a maximum of 5 times a day.</li></ul></div>\n    ";

        private const string SortDownIcon = "<img alt=\"sort-down\" src=\"/icons/sort_down.svg\" class=\"sort-img\" b-j2gxiwdu55>";
        /// <summary>
        /// Uses the same image as SortDownIcon, turned 180 degrees with an inline style.
        /// </summary>
        private const string SortUpIcon = "<img alt=\"sort-up\" src=\"/icons/sort_down.svg\" class=\"sort-img\" style=\"transform: rotate(180deg);\" b-j2gxiwdu55>";
        private const string SortNoneIcon = "<img alt=\"sort-none\" src=\"/icons/sort.svg\" class=\"sort-img\" b-j2gxiwdu55>";
        private const string RefreshIcon = "<i class=\"bi bi-arrow-counterclockwise\" b-j2gxiwdu55></i>";

        private const string MobileHideLootedLabel =
            "<label class=\"text-white hide-looted-crimers-lbl\" for=\"isDontShowLootedChecked\" b-j2gxiwdu55><b b-j2gxiwdu55>HIDE LOOTED CRIMINALS</b></label>";
        private const string DesktopHideLootedLabel =
            "<label class=\"text-white ide-looted-crimers-lbl\" for=\"isDontShowLootedChecked\" b-j2gxiwdu55><b b-j2gxiwdu55>HIDE LOOTED CRIMINALS</b>&nbsp;&nbsp;&nbsp;</label>";

        private const string MobileRowTitles =
            "<div class=\"mobile-table-col-left\" b-j2gxiwdu55><div class=\"mobile-table-row\" b-j2gxiwdu55><span class=\"mobile-table-title\" b-j2gxiwdu55>Profile Photo</span></div>\n" +
            "                                    <div class=\"mobile-table-row\" b-j2gxiwdu55><span class=\"mobile-table-title\" b-j2gxiwdu55>Name</span></div>\n" +
            "                                    <div class=\"mobile-table-row\" b-j2gxiwdu55><span class=\"mobile-table-title\" b-j2gxiwdu55>Power</span></div>\n" +
            "                                    <div class=\"mobile-table-row\" b-j2gxiwdu55><span class=\"mobile-table-title\" b-j2gxiwdu55>Cash</span></div></div>\n\n                                ";

        /// <summary>
        /// Each failed precondition renders a single message and returns before any container is
        /// opened. Otherwise it emits the tips, the search bar, one table layout and the footer in
        /// that fixed order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!AppState.IsMetamaskConnected)
            {
                builder.AddMarkupContent(0, "<span class=\"text-white\" b-j2gxiwdu55>Connect Metamask before using this page</span>");
                return;
            }

            if (!AppState.IsEverythingDeployed)
            {
                builder.AddMarkupContent(1, "<span class=\"text-white\" b-j2gxiwdu55>Deploy everything before using this page</span>");
                return;
            }

            if (!AppState.IsRoundOpened)
            {
                builder.AddMarkupContent(2, "<span class=\"text-white\" b-j2gxiwdu55>Round is not opened yet</span>");
                return;
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, TipsMarkup);
            RenderSearchBar(builder, 7);

            // Re-evaluated on each render, so a resize reported through AppState.Dimension
            // switches between the layouts.
            if (AppState.Dimension.Width < DesktopMinWidth)
                RenderMobileTable(builder, 8);
            else
                RenderDesktopTable(builder, 9);

            RenderFooter(builder, 10);
            builder.CloseElement();
        }

        private void RenderSearchBar(RenderTreeBuilder builder, int sequence)
        {
            // Opening a region lets this helper number its frames from 0 without clashing with the
            // caller's sequence numbers; every helper below follows the same pattern.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "players-input-search mb-4");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "search-input-group");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "class", "crime-input none-selectable");
            builder.AddAttribute(8, "id", "userSearch");
            builder.AddAttribute(9, "value", _currentUserSearchFilter);
            builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchInputValueChanged));
            builder.AddAttribute(11, "placeholder", "Search");
            // Typing is blocked until the first load sets _userInfos, because the search relies on
            // userInfosFromDB, which is filled in that same load.
            builder.AddAttribute(12, "disabled", _userInfos == null);
            builder.AddAttribute(13, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n            <i class=\"players-search\" b-j2gxiwdu55></i>");
            builder.CloseElement();

            builder.AddMarkupContent(15, "\n        ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "refresh-btn");
            builder.AddAttribute(18, CssScope);
            RenderRefreshButton(builder, 19);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderRefreshButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-border-orange");
            builder.AddAttribute(3, "style", "line-height: 1.5rem");
            // The refresh button calls LoadPage, which also resets the search text, the sort and
            // the hide-looted flag.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadPage));
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, RefreshIcon);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared by the mobile sort buttons and the desktop column headers. A "type" attribute is
        /// added only for buttons, and the icon reflects whether this column is the active sort.
        /// </summary>
        private void RenderSortHeader(RenderTreeBuilder builder, int sequence, string elementName, string cssClass,
            Func<Task> onClick, string title, CrimerInfoStorageOrderByType orderBy)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, elementName);
            if (elementName == "button")
                builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "b");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "\n" + title + "\n");
            RenderSortIcon(builder, 8, orderBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the down arrow when this column is sorted descending, the rotated arrow when
        /// ascending, and the neutral icon when another column or no column is sorted.
        /// </summary>
        private void RenderSortIcon(RenderTreeBuilder builder, int sequence, CrimerInfoStorageOrderByType orderBy)
        {
            builder.OpenRegion(sequence);
            if (_orderByFilter.OrderByDirectionType == OrderByDirectionType.Descending && _orderByFilter.crimerInfoStorageOrderByType == orderBy)
                builder.AddMarkupContent(0, SortDownIcon);
            else if (_orderByFilter.OrderByDirectionType == OrderByDirectionType.Ascending && _orderByFilter.crimerInfoStorageOrderByType == orderBy)
                builder.AddMarkupContent(1, SortUpIcon);
            else
                builder.AddMarkupContent(2, SortNoneIcon);
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the same checkbox id in both layouts; only one layout is rendered at a time.
        /// </summary>
        private void RenderHideLootedCheckbox(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "checkbox");
            builder.AddAttribute(2, "class", "mobile-hide-looted-crimers");
            builder.AddAttribute(3, "id", "isDontShowLootedChecked");
            // Disabled when there is no current player, when that player does not exist on chain,
            // or when the account is the owner.
            builder.AddAttribute(4, "disabled", AppState?.CurrentCrimer == null || !AppState.CurrentCrimer.Exist || AppState.IsOwner);
            builder.AddAttribute(5, "checked", BindConverter.FormatValue(IsDontShowLootedChecked));
            // Two-way binding: the change event parses the checked value and assigns it through
            // the property setter, which starts the reload.
            builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, new Action<bool>(value => IsDontShowLootedChecked = value), IsDontShowLootedChecked));
            // Tells the renderer that this event updates "checked", so its stored attribute value
            // stays in step with the browser's checkbox state.
            builder.SetUpdatesAttributeName("checked");
            builder.AddAttribute(7, CssScope);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Mobile layout: sort buttons, the hide-looted checkbox and a refresh button on top, then
        /// one card per player.
        /// </summary>
        private void RenderMobileTable(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table-wrapper");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sorting-wrapper");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, "<div class=\"sorting-title\" b-j2gxiwdu55>Sort by:</div>\n                    ");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "sorting-buttons");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "sorting-buttons-top");
            builder.AddAttribute(12, CssScope);
            RenderSortHeader(builder, 13, "button", "sorting-power btn btn-border-orange", OrderByPower, "Power", CrimerInfoStorageOrderByType.Power);
            builder.AddMarkupContent(14, "\n                            ");
            RenderSortHeader(builder, 15, "button", "sorting-cash btn btn-border-orange", OrderByCoin, "Cash", CrimerInfoStorageOrderByType.CoinInHand);
            builder.CloseElement();

            builder.AddMarkupContent(16, "\n                        ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "sorting-buttons-bottom");
            builder.AddAttribute(19, CssScope);

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "hide-looted");
            builder.AddAttribute(22, CssScope);
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "mobile-table-title");
            builder.AddAttribute(25, CssScope);
            RenderHideLootedCheckbox(builder, 26);
            builder.AddMarkupContent(27, "\n                                    ");
            builder.AddMarkupContent(28, MobileHideLootedLabel);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(29, "\n                            ");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "mobile-refresh-btn");
            builder.AddAttribute(32, CssScope);
            RenderRefreshButton(builder, 33);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // true selects card rows and turns off the empty-row padding used on desktop.
            RenderPlayerRows(builder, 34, true);

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Desktop layout: a header row whose Power and Cash cells act as sort toggles, followed by
        /// the player rows.
        /// </summary>
        private void RenderDesktopTable(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "players-header");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, "<div class=\"players-header__item\" b-j2gxiwdu55><b b-j2gxiwdu55>User</b></div>\n                ");
            builder.AddMarkupContent(4, "<div class=\"players-header__item\" b-j2gxiwdu55><b b-j2gxiwdu55>Profile Photo</b></div>\n                ");
            builder.AddMarkupContent(5, "<div class=\"players-header__item\" b-j2gxiwdu55><b b-j2gxiwdu55>Name</b></div>\n                ");
            RenderSortHeader(builder, 6, "div", "players-header__item", OrderByPower, "Power", CrimerInfoStorageOrderByType.Power);
            builder.AddMarkupContent(7, "\n                ");
            RenderSortHeader(builder, 8, "div", "players-header__item", OrderByCoin, "Cash", CrimerInfoStorageOrderByType.CoinInHand);
            builder.AddMarkupContent(9, "\n                ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "players-header__item");
            builder.AddAttribute(12, CssScope);
            RenderHideLootedCheckbox(builder, 13);
            builder.AddMarkupContent(14, "\n                    ");
            builder.AddMarkupContent(15, DesktopHideLootedLabel);
            builder.CloseElement();

            builder.CloseElement();

            RenderPlayerRows(builder, 16, false);
            builder.CloseRegion();
        }

        /// <summary>
        /// Picks loading, empty or populated output from the state of _userInfos.
        /// </summary>
        private void RenderPlayerRows(RenderTreeBuilder builder, int sequence, bool isMobile)
        {
            builder.OpenRegion(sequence);
            if (_userInfos == null)
            {
                builder.AddMarkupContent(0, "<div b-j2gxiwdu55>Loading...</div>");
            }
            else if (!_userInfos.Any())
            {
                builder.AddMarkupContent(1, "<div class=\"text-center text-orange h2 pt-4 pb-4\" b-j2gxiwdu55>No players found</div>");
            }
            else
            {
                foreach (CrimerPaginatedInfo info in _userInfos)
                {
                    if (isMobile)
                        RenderMobileRow(builder, 2, info);
                    else
                        RenderCrimer(builder, 3, info);
                }

                // Pads the desktop table to a constant height: with 7 rows, 10 - 7 = 3 empty divs
                // are appended.
                if (!isMobile && _userInfos.Count < PlayersOnPage)
                {
                    int dummyCount = PlayersOnPage - _userInfos.Count;
                    for (int i = 0; i < dummyCount; i++)
                        builder.AddMarkupContent(4, "<div class=\"players-body-dummy\" style=\"min-height: 2rem;\" b-j2gxiwdu55></div>");
                }
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Card for one player: a "User N" caption, then the column titles beside the
        /// CrimerComponent output.
        /// </summary>
        private void RenderMobileRow(RenderTreeBuilder builder, int sequence, CrimerPaginatedInfo info)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "mobile-table-user");
            builder.AddAttribute(5, CssScope);
            builder.AddContent(6, "User ");
            // Index is the item's position in the batch built by GetCrimerPaginatedInfo, so the
            // caption shows that position plus one.
            builder.AddContent(7, info.Index + 1);
            builder.CloseElement();

            builder.AddMarkupContent(8, "\n                            ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "mobile-table-content");
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, MobileRowTitles);
            RenderCrimer(builder, 13, info);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The image path is derived from the contract address, e.g. "/images/" + address +
        /// ".jpeg".
        /// </summary>
        private void RenderCrimer(RenderTreeBuilder builder, int sequence, CrimerPaginatedInfo info)
        {
            string imageUrl = "/images/" + info.CrimerContractAddress + ".jpeg";

            builder.OpenRegion(sequence);
            builder.OpenComponent<CrimerComponent>(0);
            // Passed as a (row, index) tuple in the form the Item parameter expects.
            builder.AddAttribute(1, "Item", (info, info.Index));
            builder.AddAttribute(2, "Web3", _web3);
            builder.AddAttribute(3, "ImageUrl", imageUrl);
            builder.AddAttribute(4, "StolenCountLimit", _stolenCountLimit);
            // Both callbacks let the row component trigger a reload of the first page here,
            // through either the looted check or the current sort.
            builder.AddAttribute(5, "OnLooted", EventCallback.Factory.Create(this, CheckLootedCrimers));
            builder.AddAttribute(6, "SortOnLoot", EventCallback.Factory.Create(this, SortOnLoot));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Counters appear only after a load with at least one page; the pager below is always
        /// rendered.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "players-footer");
            builder.AddAttribute(2, "style", "flex-direction: " + (AppState.Dimension.Width > DesktopMinWidth ? "row" : "column") + ";");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "players-footer__left");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "players-footer__left--up");
            builder.AddAttribute(9, CssScope);
            if (_userInfos != null && _pagesCount != 0)
            {
                // Estimates the rows shown so far: page 2 of 10-row pages gives 20, while the last
                // page uses the total from AppState.Criminals.
                int shownCount = _currentPage != _pagesCount ? _userInfos.Count * _currentPage : (int)AppState.Criminals;
                RenderCounter(builder, 10, null, shownCount, " users", (int)AppState.Criminals);
                builder.AddMarkupContent(11, "\n                        ");
                RenderCounter(builder, 12, "page ", _currentPage, null, _pagesCount, "ml-20px");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n            ");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "paginator");
            builder.AddAttribute(16, CssScope);
            builder.OpenComponent<BlazorPager>(17);
            builder.AddAttribute(18, "CurrentPage", _currentPage);
            builder.AddAttribute(19, "PageCount", _pagesCount);
            // Page clicks reload data through OnPageChanged instead of slicing a list held in
            // memory, except in search mode.
            builder.AddAttribute(20, "OnPageChanged", new Func<int, Task>(OnPageChanged));
            builder.AddAttribute(21, "ShowFirstLast", false);
            builder.AddAttribute(22, "ShowPageNumbers", true);
            builder.AddAttribute(23, "VisiblePages", 5);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders "prefix value suffix from total", with value and total in orange; a null prefix,
        /// suffix or class is left out.
        /// </summary>
        private void RenderCounter(RenderTreeBuilder builder, int sequence, string prefix, int value, string suffix, int total, string cssClass = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            if (cssClass != null)
                builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "mr-5");
            builder.AddAttribute(5, CssScope);
            if (prefix != null)
                builder.AddContent(6, prefix);
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "text-orange");
            builder.AddAttribute(9, CssScope);
            builder.AddContent(10, value);
            builder.CloseElement();
            if (suffix != null)
                builder.AddContent(11, suffix);
            builder.CloseElement();

            builder.AddContent(12, " ");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, CssScope);
            builder.AddContent(15, "from ");
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "text-orange");
            builder.AddAttribute(18, CssScope);
            builder.AddContent(19, total);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns early if the game is not playable or the contract service is missing; the page
        /// then stays at "Loading..." with no account subscription.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (!AppState.IsEverythingDeployed || !AppState.IsRoundOpened || ServiceManager.CrimerInfoService == null)
                return;

            _web3 = await EthereumHostProvider.GetWeb3Async();
            // Subscribed before the first load, so an account switch during that load also
            // triggers a reload.
            MetamaskHostProvider.SelectedAccountChanged += OnMetamaskAccountChange;
            await Loader.WaitFor(LoadPage());
        }

        /// <summary>
        /// Callback for both the hide-looted toggle and a row's looted notice. It rebuilds page 1
        /// and resets the pager to page 1.
        /// </summary>
        private async Task CheckLootedCrimers()
        {
            // In search mode it reruns the name filter; the page count then follows the number of
            // matches after looted rows are removed.
            if (_currentUserSearchFilter?.Length >= 3)
            {
                _userInfos = await GetFilteredInfos();
                UpdatePaginationData(_userInfos.Count);
                StateHasChanged();
                return;
            }

            // Outside search mode it reloads the first page in the current sort, and the page
            // count follows the total player count.
            _userInfos = await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage, 0, _orderByFilter.OrderByDirectionType, _orderByFilter.crimerInfoStorageOrderByType);
            UpdatePaginationData((int)AppState.Criminals);

            StateHasChanged();
        }

        /// <summary>
        /// Reloads the first page in the current sort; OrderByFilter also clears the search text.
        /// </summary>
        private async Task SortOnLoot()
        {
            await OrderByFilter(_orderByFilter.OrderByDirectionType, _orderByFilter.crimerInfoStorageOrderByType);
        }

        /// <summary>
        /// Full reset: empty search, hide-looted on, no sort. The steal limit and profiles must be
        /// loaded before the rows because the row query filters and names by them.
        /// </summary>
        private async Task LoadPage()
        {
            _currentUserSearchFilter = string.Empty;
            // Writes the backing field so that the property setter's reload is not started.
            _isDontShowLootedChecked = true;
            _orderByFilter = (OrderByDirectionType.None, CrimerInfoStorageOrderByType.None);
            // Game settings come from a contract query on each load, so a changed limit takes
            // effect on refresh.
            GetGameSettingsOutputDTO gameSettings = await ServiceManager.CrimerInfoService.GetGameSettingsQueryAsync();
            _stolenCountLimit = gameSettings.MaxStolenCountLimit;

            // Requested on every load; the row loader below fetches it again only if this result
            // is null or empty.
            userInfosFromDB = await Http.GetAsync<List<UserInfo>>("contracts/users");
            _userInfos = await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage);

            UpdatePaginationData((int)AppState.Criminals);
            StateHasChanged();
        }

        /// <summary>
        /// Collects at least `first` rows that pass the hide-looted filter. It queries the subgraph
        /// in batches of `first` records, starting at skipAmount, in the requested order. Sorting
        /// by Power or CoinInHand needs a direction of Ascending or Descending; a direction of None
        /// with a column throws ArgumentOutOfRangeException.
        /// </summary>
        private async Task<List<CrimerPaginatedInfo>> LoadUpCrimerInfoStoragesBySeasonNumber(
            int first = 1,
            int skipAmount = 0,
            OrderByDirectionType orderByDirection = OrderByDirectionType.None,
            CrimerInfoStorageOrderByType crimerInfoStorageOrderByType = CrimerInfoStorageOrderByType.None)
        {
            List<CrimerPaginatedInfo> crimerPaginatedInfos = new List<CrimerPaginatedInfo>();
            do
            {
                // A column of None ignores the direction and uses the unordered query; each query
                // is limited to AppState.RoundNumber.
                IEnumerable<CrimerInfoStorageGraphModel> userInfosDtos = crimerInfoStorageOrderByType switch
                {
                    CrimerInfoStorageOrderByType.None =>
                        await SubgraphQueryService.GetPartCrimerInfoStoragesBySeasonNumber((int)AppState.RoundNumber, first, skipAmount),
                    CrimerInfoStorageOrderByType.Power when orderByDirection == OrderByDirectionType.Descending =>
                        await SubgraphQueryService.GetPartCrimerInfoStoragesBySeasonNumberOrderByParam((int)AppState.RoundNumber, CrimerInfoStorageOrderByType.Power, OrderByDirectionType.Descending, first, skipAmount),
                    CrimerInfoStorageOrderByType.Power when orderByDirection == OrderByDirectionType.Ascending =>
                        await SubgraphQueryService.GetPartCrimerInfoStoragesBySeasonNumberOrderByParam((int)AppState.RoundNumber, CrimerInfoStorageOrderByType.Power, OrderByDirectionType.Ascending, first, skipAmount),
                    CrimerInfoStorageOrderByType.CoinInHand when orderByDirection == OrderByDirectionType.Ascending =>
                        await SubgraphQueryService.GetPartCrimerInfoStoragesBySeasonNumberOrderByParam((int)AppState.RoundNumber, CrimerInfoStorageOrderByType.CoinInHand, OrderByDirectionType.Ascending, first, skipAmount),
                    CrimerInfoStorageOrderByType.CoinInHand when orderByDirection == OrderByDirectionType.Descending =>
                        await SubgraphQueryService.GetPartCrimerInfoStoragesBySeasonNumberOrderByParam((int)AppState.RoundNumber, CrimerInfoStorageOrderByType.CoinInHand, OrderByDirectionType.Descending, first, skipAmount),
                    _ => throw new ArgumentOutOfRangeException(nameof(crimerInfoStorageOrderByType), $"Not expected order by type value: {crimerInfoStorageOrderByType}")
                };

                // An empty batch means the subgraph has no more records, which ends the loop even
                // when fewer than `first` rows were collected.
                if (!userInfosDtos.Any()) break;

                // Refetches profiles only when the list is missing or empty, so names are
                // available for the merge.
                if (userInfosFromDB == null || userInfosFromDB.Count == 0)
                    userInfosFromDB = await Http.GetAsync<List<UserInfo>>("contracts/users");

                // When hide-looted is on, keeps only rows whose steal count is below the limit.
                // With a limit of 5, a row at 5 is dropped and a row at 4 is kept.
                List<CrimerPaginatedInfo> paginatedInfos =  (await GetCrimerPaginatedInfo(userInfosDtos, userInfosFromDB)).Where(x => !_isDontShowLootedChecked || x.StolenCount < _stolenCountLimit)
                    .ToList();

                crimerPaginatedInfos.AddRange(paginatedInfos);

                // Advances past the batch just read. The loop repeats while fewer than `first`
                // rows are collected. Example with first = 10: batch 1 keeps 7 of 10, batch 2
                // keeps 10, giving 17, so the loop stops and Take returns 10.
                skipAmount += first;
            } while (crimerPaginatedInfos.Count != first && crimerPaginatedInfos.Count < first);

            // Trims the surplus of the last batch; the result can hold fewer than `first` rows
            // when the subgraph runs out.
            return crimerPaginatedInfos.Take(first).ToList();
        }

        /// <summary>
        /// Search path: fetches the current round's records only for the contract addresses of the
        /// given profiles, then merges and adds steal counts. The list must be non-null because
        /// Select is called on it.
        /// </summary>
        private async Task<List<CrimerPaginatedInfo>> GetCrimerInfoStorageBySeasonNumberAndAddress(List<UserInfo> crimersInfoInDB)
        {
            IEnumerable<CrimerInfoStorageGraphModel> userInfosDtos = await SubgraphQueryService.GetCrimerInfoStorageBySeasonNumberAndAddressList(
                (int)AppState.RoundNumber,
                crimersInfoInDB.Select(x => x.ContractId));

            return await GetCrimerPaginatedInfo(userInfosDtos, crimersInfoInDB);
        }

        /// <summary>
        /// Merges the records with their profiles, then asks the storage contract in one call for
        /// the current account's steal counts against every address for the current round day.
        /// </summary>
        private async Task<List<CrimerPaginatedInfo>> GetCrimerPaginatedInfo(IEnumerable<CrimerInfoStorageGraphModel> userInfosDtos, List<UserInfo> userInfosFromDB)
        {
            List<CrimerInfo> crimerInfos = AttachCrimerInfoDBToCrimerInfo(userInfosDtos, userInfosFromDB);

            // The result is read by position, so stealCounts[i] must belong to crimerInfos[i]; the
            // addresses are sent in the same order as the merged list.
            var stealCounts = await ServiceManager.CrimerInfoStorageService.GetStealCashCountQueryAsync(new GetStealCashCountFunction
            {
                FromAddress = AppState.CurrentAccountAddress,
                Crimer = AppState.CurrentAccountAddress,
                Crimers = crimerInfos.Select(v => v.CrimerContractAddress).ToList(),
                RoundDay = AppState.CurrentRoundDay
            });

            // Index is the position in this call's list and starts at 0 for each call.
            return crimerInfos
                .Select((_, i) => new CrimerPaginatedInfo
                {
                    Name = crimerInfos[i].Name,
                    StolenCount = (int)stealCounts[i],
                    Index = i,
                    CoinInHand = crimerInfos[i].CoinInHand,
                    CrimerContractAddress = crimerInfos[i].CrimerContractAddress,
                    Description = crimerInfos[i].Description,
                    TotalPower = crimerInfos[i].TotalPower,
                })
                .ToList();
        }

        /// <summary>
        /// Merges on-chain figures with off-chain profile text, one output per subgraph record and
        /// in the same order. Null or empty input returns an empty list.
        /// </summary>
        private List<CrimerInfo> AttachCrimerInfoDBToCrimerInfo(IEnumerable<CrimerInfoStorageGraphModel> crimers, List<UserInfo> userInfos)
        {
            // userInfos must be non-null whenever records are present, because it is searched for
            // each record.
            if (crimers == null || !crimers.Any())
                return new List<CrimerInfo>();

            // Matches profile ContractId to CrimerAddress ignoring case, so the same hex address
            // in a different letter case still matches; with duplicate profiles the first one
            // wins.
            var crimerInfos = crimers.Select(crimer => new
                {
                    crimer,
                    userInfoDB = userInfos.FirstOrDefault(
                        db => string.Equals(db.ContractId, crimer.CrimerAddress, StringComparison.InvariantCultureIgnoreCase))
                })
                .Select(a => a.userInfoDB == null
                    ? new CrimerInfo
                    {
                        Name = ServiceManager.DefaultUserInfo.Name,
                        Description = string.Empty,
                        CrimerContractAddress = a.crimer.CrimerAddress,
                        CoinInHand = a.crimer.CoinInHand,
                        TotalPower = a.crimer.TotalCrimerPower
                    }
                    : new CrimerInfo
                    {
                        Name = a.userInfoDB.Name,
                        Description = a.userInfoDB.Description,
                        CrimerContractAddress = a.crimer.CrimerAddress,
                        CoinInHand = a.crimer.CoinInHand,
                        TotalPower = a.crimer.TotalCrimerPower
                    }).ToList();

            return crimerInfos;
        }

        /// <summary>
        /// Each keystroke either restores the unfiltered first page or runs the name search; both
        /// paths reset the pager to page 1.
        /// </summary>
        private async Task OnSearchInputValueChanged(ChangeEventArgs args)
        {
            // Trimming means "  abc " counts as 3 characters; a null value gives a null filter.
            _currentUserSearchFilter = args.Value?.ToString()?.Trim();
            // Below 3 characters it loads the first page in default order without changing
            // _orderByFilter.
            if (string.IsNullOrEmpty(_currentUserSearchFilter) || _currentUserSearchFilter.Length < 3)
            {
                _userInfos = await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage);
                UpdatePaginationData((int)AppState.Criminals);
                StateHasChanged();

                return;
            }

            // Search results are not sorted, so the sort state is cleared to make the icons show
            // no active column.
            _orderByFilter = (OrderByDirectionType.None, CrimerInfoStorageOrderByType.None);
            _userInfos = await GetFilteredInfos();
            UpdatePaginationData(_userInfos.Count);
            StateHasChanged();
        }

        /// <summary>
        /// Matches names containing the search text in any letter case. Only players with a profile
        /// in userInfosFromDB can be found, because the address list comes from those profiles.
        /// </summary>
        private async Task<List<CrimerPaginatedInfo>> GetFilteredInfos()
        {
            List<UserInfo> userInfosFilterByName = null;
            // The condition is true for any non-empty text; callers reach this method only with 3
            // or more characters, so the list is always built here.
            if (!string.IsNullOrEmpty(_currentUserSearchFilter) || !string.IsNullOrWhiteSpace(_currentUserSearchFilter))
                userInfosFilterByName =
                    userInfosFromDB.Where(v => v.Name.Contains(_currentUserSearchFilter, StringComparison.OrdinalIgnoreCase)).ToList();

            List<CrimerPaginatedInfo> crimerInfoStorageBySeasonNumberAndAddress =
                await GetCrimerInfoStorageBySeasonNumberAndAddress(userInfosFilterByName);

            // Sets the page count from the matches before looted rows are removed; callers then
            // recompute it from the filtered list, and that later value is the one kept.
            UpdatePaginationData(crimerInfoStorageBySeasonNumberAndAddress.Count);

            // Same hide-looted rule as the row loader: 23 matches with 5 at the limit leave 18
            // rows, which callers turn into 2 pages.
            List<CrimerPaginatedInfo> filteredInfos = crimerInfoStorageBySeasonNumberAndAddress.Where(x => !_isDontShowLootedChecked ||
                x.StolenCount <
                _stolenCountLimit).ToList();

            return filteredInfos;
        }

        /// <summary>
        /// Always jumps back to page 1, so callers that want another page must set _currentPage
        /// again afterwards.
        /// </summary>
        private void UpdatePaginationData(int totalCount)
        {
            _currentPage = 1;
            // Dividing as double makes the ceiling round up partial pages: 23 gives 2.3, so 3
            // pages; 20 gives 2; 0 gives 0.
            double doubleCount = totalCount / (double)PlayersOnPage;
            _pagesCount = (int)Math.Ceiling(doubleCount);
        }

        /// <summary>
        /// Moves the pager to a new page without resetting the search, sort or hide-looted state.
        /// </summary>
        private async Task OnPageChanged(int newPage)
        {
            Logger.LogInformation($"new page: {newPage}");
            _currentPage = newPage;
            _queryPage = _currentPage;
            // In search mode all matches are refetched and then sliced: page 2 takes items 10 to
            // 19 of the filtered list.
            if (_currentUserSearchFilter?.Length >= 3)
            {
                List<CrimerPaginatedInfo> filteredInfos = await GetFilteredInfos();
                UpdatePaginationData(filteredInfos.Count);
                // Restores the requested page, because UpdatePaginationData has just reset it to
                // 1.
                _currentPage = newPage;
                _userInfos = filteredInfos.Skip(PlayersOnPage * (newPage - 1)).Take(PlayersOnPage).ToList();
                StateHasChanged();
                return;
            }

            // Loads from offset 0 up to the end of the requested page and drops the earlier pages:
            // page 3 loads 30 rows and skips 20. The page count is left as it was.
            _userInfos = (await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage * newPage, 0, _orderByFilter.OrderByDirectionType, _orderByFilter.crimerInfoStorageOrderByType))
                .Skip(PlayersOnPage * (newPage - 1)).ToList();
            StateHasChanged();
        }

        /// <summary>
        /// Handler for the wallet account switch; steal counts depend on the current account, so
        /// every row is rebuilt.
        /// </summary>
        private async Task OnMetamaskAccountChange(string newAccount)
        {
            // Clearing the rows shows "Loading..." and disables the search box while the reload
            // runs.
            _userInfos = null;
            Logger.LogInformation("Metamask account change in players page!");
            await Loader.WaitFor(LoadPage());
        }

        /// <summary>
        /// Removes the account handler so that a disposed page is not reloaded; removing a handler
        /// that was never added has no effect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MetamaskHostProvider.SelectedAccountChanged -= OnMetamaskAccountChange;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Power column toggle: none, ascending, descending, then none again. Clicking it while
        /// Cash is sorted switches to Power ascending.
        /// </summary>
        private async Task OrderByPower()
        {
            (OrderByDirectionType OrderByDirectionType, CrimerInfoStorageOrderByType crimerInfoStorageOrderByType) previous = _orderByFilter;
            // Any state not listed, such as Power with a direction of None, throws
            // ArgumentOutOfRangeException instead of changing the sort.
            _orderByFilter = previous switch
            {
                (OrderByDirectionType.None, CrimerInfoStorageOrderByType.None) =>
                    (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.Power),
                (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.Power) =>
                    (OrderByDirectionType.Descending, CrimerInfoStorageOrderByType.Power),
                (OrderByDirectionType.Descending, CrimerInfoStorageOrderByType.Power) =>
                    (OrderByDirectionType.None, CrimerInfoStorageOrderByType.None),
                (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.CoinInHand) =>
                    (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.Power),
                (OrderByDirectionType.Descending, CrimerInfoStorageOrderByType.CoinInHand) =>
                    (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.Power),
                _ => throw new ArgumentOutOfRangeException(nameof(previous), $"Not expected order by : {previous.crimerInfoStorageOrderByType} or directionType : {previous.OrderByDirectionType}")
            };

            await OrderByFilter(_orderByFilter.OrderByDirectionType, _orderByFilter.crimerInfoStorageOrderByType);
        }

        /// <summary>
        /// Cash column toggle, the mirror of OrderByPower: none, ascending, descending, none.
        /// Clicking it while Power is sorted switches to Cash ascending.
        /// </summary>
        private async Task OrderByCoin()
        {
            (OrderByDirectionType OrderByDirectionType, CrimerInfoStorageOrderByType crimerInfoStorageOrderByType) previous = _orderByFilter;
            // Unlisted states throw ArgumentOutOfRangeException, just as in OrderByPower.
            _orderByFilter = previous switch
            {
                (OrderByDirectionType.None, CrimerInfoStorageOrderByType.None) =>
                    (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.CoinInHand),
                (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.CoinInHand) =>
                    (OrderByDirectionType.Descending, CrimerInfoStorageOrderByType.CoinInHand),
                (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.Power) =>
                    (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.CoinInHand),
                (OrderByDirectionType.Descending, CrimerInfoStorageOrderByType.CoinInHand) =>
                    (OrderByDirectionType.None, CrimerInfoStorageOrderByType.None),
                (OrderByDirectionType.Descending, CrimerInfoStorageOrderByType.Power) =>
                    (OrderByDirectionType.Ascending, CrimerInfoStorageOrderByType.CoinInHand),
                _ => throw new ArgumentOutOfRangeException(nameof(previous), $"Not expected order by : {previous.crimerInfoStorageOrderByType} or directionType : {previous.OrderByDirectionType}")
            };

            await OrderByFilter(_orderByFilter.OrderByDirectionType, _orderByFilter.crimerInfoStorageOrderByType);
        }

        /// <summary>
        /// Reloads the first page in the given order. Despite its name, the direction parameter
        /// applies to both columns.
        /// </summary>
        private async Task OrderByFilter(OrderByDirectionType orderByCoinDirection, CrimerInfoStorageOrderByType orderBy)
        {
            // Sorting leaves search mode; the bound input value becomes empty on the next render.
            _currentUserSearchFilter = string.Empty;
            List<CrimerPaginatedInfo> crimerInfos = orderBy switch
            {
                CrimerInfoStorageOrderByType.None =>
                    await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage),
                CrimerInfoStorageOrderByType.CoinInHand when orderByCoinDirection == OrderByDirectionType.Descending =>
                    await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage, orderByDirection: OrderByDirectionType.Descending,
                        crimerInfoStorageOrderByType: CrimerInfoStorageOrderByType.CoinInHand),
                CrimerInfoStorageOrderByType.CoinInHand when orderByCoinDirection == OrderByDirectionType.Ascending =>
                    await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage, orderByDirection: OrderByDirectionType.Ascending,
                        crimerInfoStorageOrderByType: CrimerInfoStorageOrderByType.CoinInHand),
                CrimerInfoStorageOrderByType.Power when orderByCoinDirection == OrderByDirectionType.Descending =>
                    await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage, orderByDirection: OrderByDirectionType.Descending,
                        crimerInfoStorageOrderByType: CrimerInfoStorageOrderByType.Power),
                CrimerInfoStorageOrderByType.Power when orderByCoinDirection == OrderByDirectionType.Ascending =>
                    await LoadUpCrimerInfoStoragesBySeasonNumber(PlayersOnPage, orderByDirection: OrderByDirectionType.Ascending,
                        crimerInfoStorageOrderByType: CrimerInfoStorageOrderByType.Power),
                _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
            };

            _userInfos = crimerInfos;
            // The page count comes from the total player count, not from the rows returned, so
            // looted players hidden by the filter still count toward the pages.
            UpdatePaginationData((int)AppState.Criminals);
            StateHasChanged();
        }
    }
}
