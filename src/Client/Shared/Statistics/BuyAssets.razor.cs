/*
 * Blazor component, built by hand in BuildRenderTree, that lists the selected account's bought
 * assets for the current round in three tabs: Attack, Defense and Boost. Initialize loads the
 * first page of each tab from the subgraph, pairs each row with an entry from the HTTP assets
 * catalog, and works out page counts from per-tab totals. A tab click only swaps which cached
 * list, total, page and page count are current. Page changes and sort clicks refetch through
 * AttachInfo for the tab held in _type. One sort state in _orderByFilter is shared by every tab,
 * and the layout switches between mobile and desktop at a width of 992.
 */
using BlazorPagination;
using Client.Pages;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Client.Shared.Components.Loader;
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
using Nethereum.Hex.HexTypes;
using Nethereum.UI;

namespace Client.Shared.Statistics;

using Asset = Domain.Models.Entities.Asset;

/// <summary>
/// AppState, which supplies the round number and the window width, is not declared in this class
/// and comes through StateDataChangeableBase.
/// </summary>
public class BuyAssets : StateDataChangeableBase
{
    /// <summary>
    /// Decimal count passed to StatisticsService.GetNumberWithoutPrecision when AttachInfo adjusts
    /// Cost and Price, so changing it changes every Cost and Price shown in both layouts.
    /// </summary>
    private const int CrimeCashDecimals = 2;

    #region Injections

        /// <summary>
        /// Source of both the paged asset rows and the per-type totals. Every query is keyed by the
        /// selected account, the round number and the asset type cast to int.
        /// </summary>
        [Inject]
        private SubgraphQueryService SubgraphQueryService { get; set; }

        /// <summary>
        /// Only its CrimeCashService is checked. When that is null, AttachInfo adds no rows at all,
        /// so every tab renders as empty.
        /// </summary>
        [Inject]
        private ServiceManager ServiceManager { get; set; }
    
        /// <summary>
        /// Supplies the apiUrl value that GetAssetImageUrl puts in front of each image path.
        /// </summary>
        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private ILogger Logger { get; set; }

        /// <summary>
        /// Used twice: once to build the StatisticsService instance in Initialize, and once for
        /// each row in AttachInfo to fetch the assets catalog.
        /// </summary>
        [Inject]
        private IHttpService Http { get; set; }

        [Inject]
        private IEthereumHostProvider MetamaskHostProvider { get; set; }

    #endregion

    #region Private Properties

        /// <summary>
        /// Created in Initialize from Http and AppState. Its SelectedAccount scopes every subgraph
        /// query, so AttachInfo and GetOverallCount must not run before Initialize has set it.
        /// Helpers such as IsActive, ChooseSection and GetNumberWithoutPrecision are called on the
        /// type, not on this instance.
        /// </summary>
        private Client.Services.StatisticsService _statisticsService;
        private AssetTypes _activeLinkName = AssetTypes.Attack;
        /// <summary>
        /// The current tab's list as the footer sees it. RenderFooter is skipped while it is null,
        /// and its Count feeds the shown-assets figure. The table rows themselves come from
        /// ActiveStatistics.
        /// </summary>
        private List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)> _collection;
        /// <summary>
        /// Tab that paging and sorting act on. Initialize and SelectSection set it, and the pager
        /// callback and the sort handlers read it.
        /// </summary>
        private AssetTypes _type;

        /// <summary>
        /// Single sort state, a direction plus a field, shared by all tabs. The four OrderBy
        /// methods move it through their cycles, and RenderSortIcon reads it to choose each
        /// column's icon. A sort click refetches only the tab in _type.
        /// </summary>
        private (OrderByDirectionType OrderBy, AssetOrderByType) _orderByFilter;
        
        /// <summary>
        /// Rows per page, fixed once in Initialize from the window width. AttachInfo uses it both
        /// as the query size and as the skip step, and UpdatePaginationData divides by it, so it
        /// must be set before either runs.
        /// </summary>
        private int _elementsOnPage;
        private int _overallCount = 0;//for paginator overall
        /// <summary>
        /// Per-tab totals from GetOverallCount, loaded once in Initialize. SelectSection copies the
        /// chosen tab's total into _overallCount. Sorting and paging never reload them.
        /// </summary>
        private int _overallPowerCount = 0;
        private int _overallDefenseCount = 0;
        private int _overallBoostCount = 0;

        /// <summary>
        /// Cached current page of rows for each tab. Each row pairs the subgraph record with its
        /// catalog Asset, which is null when no catalog entry matches.
        /// </summary>
        private List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)> _attackStatistics = new();
        private List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)> _defenseStatistics = new();
        private List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)> _boostStatistics = new();

        /// <summary>
        /// Marks the current tab: the value is appended to that tab's CSS class, and
        /// ActiveStatistics tests it with IsActive. Attack starts as the active one, matching the
        /// tab Initialize shows first.
        /// </summary>
        private Dictionary<Enum, string> _buyAssetsSections = new()
        {
            { AssetTypes.Attack, "active" },
            { AssetTypes.Defense, "" },
            { AssetTypes.Boost, "" },
        };

        /// <summary>
        /// Header texts that change with the tab. On Boost, Column3 is empty, which drops that
        /// header and label in both layouts, and Column4 reads Boost instead of Power.
        /// </summary>
        private string Column3 { get; set; } = "Asset";
        private string Column4 { get; set; } = "Power";

        /// <summary>
        /// Cascaded from an ancestor component. OnInitializedAsync calls it directly, so the
        /// component cannot load its data without one.
        /// </summary>
        [CascadingParameter]
        private Loader Loader { get; set; }

        /// <summary>
        /// Page shown in the footer and pager. SelectSection and OnPageChanged keep it in step with
        /// the per-tab page counters below.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// Remembered page of each tab, so switching tabs brings back the page last viewed there.
        /// UpdatePaginationData rewinds all of them to 1.
        /// </summary>
        private int _currentPowerPage = 1;
        private int _currentDefensePage = 1;
        private int _currentBoostPage = 1;

        /// <summary>
        /// Page count of the current tab and of each tab. A tab with no assets gets 0, and a
        /// current count of 0 hides the footer.
        /// </summary>
        private int _pagesCount = 1;
        private int _pagesPowerCount = 1;
        private int _pagesDefenseCount = 1;
        private int _pagesBoostCount = 1;

        /// <summary>
        /// Picks the list to render by testing Attack, then Defense, in _buyAssetsSections.
        /// Anything else falls through to the Boost list, so the rendered list follows those
        /// markings rather than _type.
        /// </summary>
        private List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)> ActiveStatistics =>
            StatisticsService.IsActive(_buyAssetsSections[AssetTypes.Attack])
                ? _attackStatistics
                : StatisticsService.IsActive(_buyAssetsSections[AssetTypes.Defense])
                    ? _defenseStatistics
                    : _boostStatistics;

        /// <summary>
        /// Asks the subgraph how many rows of one asset type the selected account has in the
        /// current round. Initialize uses this to size each tab's pager.
        /// </summary>
        private async Task<int> GetOverallCount(AssetTypes type)
        {
            return await SubgraphQueryService.GetUserAssetsByUserAndSeasonNumberCount(
                _statisticsService.SelectedAccount, (int)AppState.RoundNumber, (int)type);
        }

        /// <summary>
        /// Resets the shared page and all three per-tab pages to 1, then returns the page count for
        /// totalCount. For example, 53 rows at 25 per page gives ceil(2.12) = 3 pages, and 0 rows
        /// gives 0. The reset runs on every call, so sizing one tab also rewinds the others.
        /// </summary>
        private int UpdatePaginationData(int totalCount)
        {
            _currentPage = 1;

            _currentPowerPage = 1;
            _currentDefensePage = 1;
            _currentBoostPage = 1;

            return (int)Math.Ceiling((double)totalCount / _elementsOnPage);
        }

        /// <summary>
        /// Handles a pager click for the given tab. It refetches that tab's rows at the new offset
        /// with the current sort, stores them in the tab's cache and in _collection, and records
        /// the page both as current and for that tab. A type outside the three tabs only updates
        /// _currentPage.
        /// </summary>
        private async Task OnPageChanged(AssetTypes type, int newPage)
        {
            Logger.LogInformation($"new page: {newPage}");

            // Set before the awaited fetch, so the footer can show the new page number while the
            // old rows are still cached.
            _currentPage = newPage;

            if (type == AssetTypes.Attack)
            {
                _currentPowerPage = newPage;
                // The offset is the rows per page times the pages before this one, so page 3 at 4
                // rows per page skips 8 rows. The sort pair is passed on unchanged, so the new
                // page keeps the order chosen for the tab.
                _attackStatistics = await AttachInfo
                    (
                        AssetTypes.Attack,
                        _elementsOnPage,
                        _elementsOnPage * (newPage - 1), 
                        _orderByFilter.OrderBy,
                        _orderByFilter.Item2
                    );

                // _collection points at the same list as the tab cache, which keeps the footer's
                // Count in line with the rows shown.
                _collection = _attackStatistics;
            }
            else if (type == AssetTypes.Defense)
            {
                _currentDefensePage = newPage;
                _defenseStatistics = await AttachInfo
                    (
                        AssetTypes.Defense, 
                        _elementsOnPage,
                        _elementsOnPage * (newPage - 1),
                        _orderByFilter.OrderBy,
                        _orderByFilter.Item2
                    );

                _collection = _defenseStatistics;
            }
            else if (type == AssetTypes.Boost)
            {
                _currentBoostPage = newPage;
                _boostStatistics = await AttachInfo
                    (
                        AssetTypes.Boost, 
                        _elementsOnPage,
                        _elementsOnPage * (newPage - 1),
                        _orderByFilter.OrderBy,
                        _orderByFilter.Item2
                    );

                _collection = _boostStatistics;
            }

            // The pager gets a plain Func rather than an EventCallback, so this component
            // re-renders only through this call.
            StateHasChanged();
        }


        /// <summary>
        /// Fetches one page of rows for a tab and pairs each row with its catalog Asset. It queries
        /// first rows from skipAmount and adjusts Cost and Price. It then keeps querying further
        /// blocks, moving skipAmount on by _elementsOnPage each time, until it holds a full page or
        /// the subgraph returns nothing. With its defaults, a bare call asks for one row from the
        /// start in the default order.
        /// </summary>
        private async Task<List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)>> AttachInfo(AssetTypes type, int first = 1, int skipAmount = 0,
            OrderByDirectionType orderByDirection = OrderByDirectionType.None,
            AssetOrderByType assetOrderBy = AssetOrderByType.None)
        {
            List<(UserAssetsGraphModel user, Domain.Models.Entities.Asset? asset)> assetsPaginated = new();

            do
            {
                // Maps the sort pair onto the query. Order None ignores the direction and asks for
                // Day descending, which is also the initial order. Every other field needs
                // Ascending or Descending; any other pairing, for example Cost with None, makes
                // the switch throw ArgumentOutOfRangeException.
                List<UserAssetsGraphModel?> newData = assetOrderBy switch
                {
                    AssetOrderByType.None
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Day, OrderByDirectionType.Descending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Cost
                        when orderByDirection == OrderByDirectionType.Descending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Cost, OrderByDirectionType.Descending, 
                            first,
                            skipAmount)).ToList(),
                    
                    AssetOrderByType.Cost
                        when orderByDirection == OrderByDirectionType.Ascending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Cost, OrderByDirectionType.Ascending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Power
                        when orderByDirection == OrderByDirectionType.Descending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Power, OrderByDirectionType.Descending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Power
                        when orderByDirection == OrderByDirectionType.Ascending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Power, OrderByDirectionType.Ascending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Time
                        when orderByDirection == OrderByDirectionType.Ascending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Time, OrderByDirectionType.Ascending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Time
                        when orderByDirection == OrderByDirectionType.Descending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Time, OrderByDirectionType.Descending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Day
                        when orderByDirection == OrderByDirectionType.Ascending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Day, OrderByDirectionType.Ascending,
                            first,
                            skipAmount)).ToList(),

                    AssetOrderByType.Day
                        when orderByDirection == OrderByDirectionType.Descending
                        => (await SubgraphQueryService.GetPartUserAssetsByUserAndSeasonNumber(
                            _statisticsService.SelectedAccount, (int)AppState.RoundNumber,
                            (int)type, AssetOrderByType.Day, OrderByDirectionType.Descending,
                            first,
                            skipAmount)).ToList(),

                    _ => throw new ArgumentOutOfRangeException(
                        nameof(assetOrderBy),
                        $"Not expected order by type value: {assetOrderBy}")
                };

                // An empty block means the subgraph has no more rows at this offset, so the loop
                // ends with what it holds, which may be less than a page or nothing.
                if (!newData.Any())
                {
                    break;
                }

                // Rows are added only when CrimeCashService exists. Otherwise each block is read
                // and dropped, and the loop keeps moving on until a block comes back empty, so the
                // result is empty.
                if (ServiceManager.CrimeCashService != null)
                {
                    foreach (var userAssetsInfo in newData)
                    {
                        // Cost and Price are overwritten in place on the fetched model, so both
                        // layouts show the adjusted numbers rather than the raw subgraph ones.
                        userAssetsInfo.Cost = StatisticsService.GetNumberWithoutPrecision(userAssetsInfo.Cost,
                            CrimeCashDecimals);

                        userAssetsInfo.Price = StatisticsService.GetNumberWithoutPrecision(userAssetsInfo.Price,
                            CrimeCashDecimals);

                        // The catalog is requested again for every row. A null response is treated
                        // as an empty catalog, so the row is still added, with a null Asset.
                        var assets = await Http.GetAsync<IEnumerable<Asset>>("assets");

                        // A catalog entry matches only when both Index and Type agree with the
                        // row, and the first match wins.
                        var asset = (assets ?? Array.Empty<Asset>()).
                            FirstOrDefault(a => a.Index == userAssetsInfo.AssetIndex
                                                && a.Type == userAssetsInfo.AssetType);

                        assetsPaginated.Add((userAssetsInfo, asset));
                    }
                }

                // The next block starts one page further on, whatever the size of the block just
                // read.
                skipAmount += _elementsOnPage;
            }
            // Together the two tests keep the loop running only while fewer than _elementsOnPage
            // rows are held.
            while (assetsPaginated.Count != _elementsOnPage 
                   && assetsPaginated.Count < _elementsOnPage);

            // Trims any overshoot. At 4 rows per page, a first block of 3 and a second block of 4
            // give 7 rows, and the first 4 are returned.
            return assetsPaginated.Take(_elementsOnPage).ToList();
        }

        /// <summary>
        /// Hands the whole load to the cascaded Loader as a single task.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(Initialize());
        }

        /// <summary>
        /// Builds the statistics service, fixes the page size, loads page one of all three tabs and
        /// their totals, then makes Attack current. The service and the page size must be set
        /// before the fetches, because every query reads SelectedAccount and _elementsOnPage.
        /// </summary>
        private async Task Initialize()
        {
            _statisticsService = new Services.StatisticsService(Http, AppState);   
            
            // Breakpoints: below 640 pixels gives 2 rows, 640 to 991 gives 4, and 992 or more
            // gives 25. The value is not recomputed if the width changes later.
            _elementsOnPage = AppState.Dimension.Width switch
            {
                < 640 => 2,
                >= 640 and < 992 => 4,
                _ => 25,
            };

            // The three first pages are fetched one after another with no sort, which AttachInfo
            // turns into Day descending.
            _attackStatistics = await AttachInfo(AssetTypes.Attack, 
                _elementsOnPage, 
                0,
                OrderByDirectionType.None);

            _defenseStatistics = await AttachInfo(
                AssetTypes.Defense, 
                _elementsOnPage, 
                0, 
                OrderByDirectionType.None);

            _boostStatistics = await AttachInfo(
                AssetTypes.Boost, 
                _elementsOnPage,
                0,
                OrderByDirectionType.None);

            // The totals come from a separate count query, since each cached list holds only one
            // page.
            var overallCount = await GetOverallCount(AssetTypes.Attack);
            _overallPowerCount = overallCount;

            overallCount = await GetOverallCount(AssetTypes.Defense);
            _overallDefenseCount = overallCount;

            overallCount = await GetOverallCount(AssetTypes.Boost);
            _overallBoostCount = overallCount;

            // Each call also rewinds all pages to 1, which changes nothing here because no page
            // has been turned yet.
            _pagesPowerCount = UpdatePaginationData(_overallPowerCount);
            _pagesDefenseCount = UpdatePaginationData(_overallDefenseCount);
            _pagesBoostCount = UpdatePaginationData(_overallBoostCount);

            // Attack is shown first, matching the initial active marking in _buyAssetsSections.
            _overallCount = _overallPowerCount;
            _currentPage = _currentPowerPage;
            _pagesCount = _pagesPowerCount;
            _collection = _attackStatistics;
            _type = AssetTypes.Attack;

            StateHasChanged();
        }

        /// <summary>
        /// Switches tab without any fetch. It updates the tab markings and column headers, then
        /// copies the chosen tab's cached total, page, page count and rows into the shared fields.
        /// The sort state is left as it is, and the cached rows keep the order they were fetched
        /// in.
        /// </summary>
        private void SelectSection(AssetTypes type)
        {
            // The dictionary is handed to ChooseSection, and its markings drive both the tab CSS
            // classes and the list that ActiveStatistics returns.
            StatisticsService.ChooseSection(type, _buyAssetsSections);

            Column4 = type == AssetTypes.Boost ? "Boost" : "Power";
            Column3 = type == AssetTypes.Boost ? string.Empty : "Asset";

            if (type == AssetTypes.Attack)
            {
                _overallCount = _overallPowerCount;
                _currentPage = _currentPowerPage;
                _pagesCount = _pagesPowerCount;
                _collection = _attackStatistics;
            }
            else if (type == AssetTypes.Defense)
            {
                _overallCount = _overallDefenseCount;
                _currentPage = _currentDefensePage;
                _pagesCount = _pagesDefenseCount;
                _collection = _defenseStatistics;
            }
            else if (type == AssetTypes.Boost)
            {
                _overallCount = _overallBoostCount;
                _currentPage = _currentBoostPage;
                _pagesCount = _pagesBoostCount;
                _collection = _boostStatistics;
            }

            _type = type;
        }

        /// <summary>
        /// Moves the shared sort for the Day column. From no sort or any other field it goes to Day
        /// ascending, from Day ascending to Day descending, and from Day descending back to no
        /// sort. It then refetches page one of the current tab.
        /// </summary>
        private async Task OrderByDay()
        {
            var previous = _orderByFilter;

            // Only the listed pairs are handled. A pair outside this table, such as a direction
            // paired with field None, throws.
            _orderByFilter = previous switch
            {
                { OrderBy: OrderByDirectionType.None, Item2: AssetOrderByType.None } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Descending, AssetOrderByType.Day),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.None, AssetOrderByType.None),
                _ => throw new ArgumentOutOfRangeException(nameof(previous),
                    $"Not expected order by : {previous.Item2} or directionType : {previous.OrderBy}"),
            };


            // The current tab is refetched from offset 0, and OrderByFilter also rewinds every
            // page to 1.
            await OrderByFilter(_type, _orderByFilter.OrderBy, _orderByFilter.Item2);
        }

        /// <summary>
        /// Same three-step cycle as OrderByDay, applied to the Time field: ascending, then
        /// descending, then no sort. Coming from any other field always starts at Time ascending.
        /// </summary>
        private async Task OrderByTime()
        {
            var previous = _orderByFilter;

            _orderByFilter = previous switch
            {
                { OrderBy: OrderByDirectionType.None, Item2: AssetOrderByType.None } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Descending, AssetOrderByType.Time),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.None, AssetOrderByType.None),
                _ => throw new ArgumentOutOfRangeException(nameof(previous),
                    $"Not expected order by : {previous.Item2} or directionType : {previous.OrderBy}"),
            };

            await OrderByFilter(_type, _orderByFilter.OrderBy, _orderByFilter.Item2);
        }

        /// <summary>
        /// Same three-step cycle for the Cost field, which the Total Price header and button
        /// trigger. From Power, Time or Day it starts at Cost ascending.
        /// </summary>
        private async Task OrderByPrice()
        {
            var previous = _orderByFilter;

            _orderByFilter = previous switch
            {
                { OrderBy: OrderByDirectionType.None, Item2: AssetOrderByType.None } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Descending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.None, AssetOrderByType.None),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                _ => throw new ArgumentOutOfRangeException(nameof(previous),
                    $"Not expected order by : {previous.Item2} or directionType : {previous.OrderBy}"),
            };


            await OrderByFilter(_type, _orderByFilter.OrderBy, _orderByFilter.Item2);
        }

        /// <summary>
        /// Same three-step cycle for the Power field, reached from the header or button labelled
        /// with Column4. Since Column4 reads Boost on the Boost tab, that label sorts by Power
        /// there too.
        /// </summary>
        private async Task OrderByPower()
        {
            var previous = _orderByFilter;

            _orderByFilter = previous switch
            {
                { OrderBy: OrderByDirectionType.None, Item2: AssetOrderByType.None } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Cost } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.Descending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Power } => new(
                    OrderByDirectionType.None, AssetOrderByType.None),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Time } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Ascending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                { OrderBy: OrderByDirectionType.Descending, Item2: AssetOrderByType.Day } => new(
                    OrderByDirectionType.Ascending, AssetOrderByType.Power),
                _ => throw new ArgumentOutOfRangeException(nameof(previous),
                    $"Not expected order by : {previous.Item2} or directionType : {previous.OrderBy}"),

            };


            await OrderByFilter(_type, _orderByFilter.OrderBy, _orderByFilter.Item2);
        }

        /// <summary>
        /// Refetches page one, at offset 0, of one tab with the given sort and stores it in that
        /// tab's cache. Each case passes the pair on unchanged, and order None is sent with
        /// direction None. A field paired with direction None throws here, before AttachInfo is
        /// reached.
        /// </summary>
        private async Task OrderByFilter(AssetTypes type, OrderByDirectionType statisticsOrderByType,
            AssetOrderByType orderBy)
        {
            List<(UserAssetsGraphModel UserAssets, Domain.Models.Entities.Asset? Asset)> result;

            if (type == AssetTypes.Attack)
            {
                // The Defense and Boost branches below repeat this switch and differ only in which
                // cache receives the result.
                result = orderBy switch
                {
                    AssetOrderByType.None =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.None, AssetOrderByType.None),
                    AssetOrderByType.Day
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Day),
                    AssetOrderByType.Day
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Day),
                    AssetOrderByType.Time
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Time),
                    AssetOrderByType.Time
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Time),
                    AssetOrderByType.Cost
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Cost),
                    AssetOrderByType.Cost
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                    AssetOrderByType.Power
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Power),
                    AssetOrderByType.Power
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Power),
                    _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null),
                };

                // Only the tab cache is replaced here, which is the list ActiveStatistics reads
                // for rendering.
                _attackStatistics = result;
            }
            else if (type == AssetTypes.Defense)
            {
                result = orderBy switch
                {
                    AssetOrderByType.None =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.None, AssetOrderByType.None),
                    AssetOrderByType.Day
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Day),
                    AssetOrderByType.Day
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Day),
                    AssetOrderByType.Time
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Time),
                    AssetOrderByType.Time
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Time),
                    AssetOrderByType.Cost
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Cost),
                    AssetOrderByType.Cost
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                    AssetOrderByType.Power
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Power),
                    AssetOrderByType.Power
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Power),
                    _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null),
                };

                _defenseStatistics = result;
            }
            else if (type == AssetTypes.Boost)
            {
                result = orderBy switch
                {
                    AssetOrderByType.None =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.None, AssetOrderByType.None),
                    AssetOrderByType.Day
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Day),
                    AssetOrderByType.Day
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Day),
                    AssetOrderByType.Time
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Time),
                    AssetOrderByType.Time
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Time),
                    AssetOrderByType.Cost
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Cost),
                    AssetOrderByType.Cost
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Cost),
                    AssetOrderByType.Power
                        when statisticsOrderByType == OrderByDirectionType.Descending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Descending, AssetOrderByType.Power),
                    AssetOrderByType.Power
                        when statisticsOrderByType == OrderByDirectionType.Ascending =>
                        await AttachInfo(type, _elementsOnPage,
                            0,
                            OrderByDirectionType.Ascending, AssetOrderByType.Power),
                    _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null),
                };

                _boostStatistics = result;
            }

            // Only the page reset matters here. The returned count is discarded because the total,
            // and so the page count, does not depend on the sort order. Every page goes back to 1
            // to match the freshly fetched first page.
            UpdatePaginationData(_overallCount);

            StateHasChanged();
        }

        /// <summary>
        /// Builds the markup by hand: a tip line, three tab headers, then a mobile or desktop table
        /// chosen from the current width, then the footer. Sequence numbers are fixed per code
        /// position so Blazor's diff can match elements across renders. Each helper opens a region,
        /// which lets it restart its numbering at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container asset-scroll asset-scroll-statistic");
            builder.AddMarkupContent(2, "<div class=\"row\"><div class=\"col text-saria-condensed tips-text \"><p><span class=\"text-orange\">Tip:</span> each round consists of 30 days. Keep track on what day it is here.</p></div></div>\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row mb-30px text-saria-condensed asset-title-text justify-content-center wrapper");
            RenderSectionTab(builder, 7, AssetTypes.Attack, "attack");
            builder.AddMarkupContent(8, "\n");
            RenderSectionTab(builder, 9, AssetTypes.Defense, "defense");
            builder.AddMarkupContent(10, "\n");
            RenderSectionTab(builder, 11, AssetTypes.Boost, "boost");
            builder.CloseElement();
            builder.CloseElement();

            // Uses the same 992-pixel breakpoint as the page-size choice, but reads the width on
            // every render.
            if (AppState.Dimension.Width < 992)
            {
                RenderMobileView(builder, 12);
            }
            else
            {
                RenderDesktopView(builder, 13);
            }

            // The footer waits until Initialize has filled _collection, and stays hidden while the
            // current tab has zero pages.
            if (_pagesCount != 0 && _collection != null)
            {
                RenderFooter(builder, 14);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Renders one clickable tab whose CSS class carries that tab's active marking. The lambda
        /// captures type, so each tab's click calls SelectSection for its own type.
        /// </summary>
        private void RenderSectionTab(RenderTreeBuilder builder, int sequence, AssetTypes type, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col col-h asset-title-border-bottom asset-title me-30px max-h " + _buyAssetsSections[type]);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectSection(type)));
            builder.OpenElement(3, "a");
            builder.AddContent(4, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows a down icon when this column is the sorted field in descending order, the same
        /// icon turned 180 degrees for ascending, and a neutral icon otherwise. Each branch has its
        /// own sequence number, so the diff treats the three markups as different content.
        /// </summary>
        private void RenderSortIcon(RenderTreeBuilder builder, int sequence, AssetOrderByType orderBy)
        {
            builder.OpenRegion(sequence);

            if (_orderByFilter.OrderBy == OrderByDirectionType.Descending && _orderByFilter.Item2 == orderBy)
            {
                builder.AddMarkupContent(0, "<img alt=\"sort-down\" src=\"/icons/sort_down.svg\" class=\"sort-img\">");
            }
            else if (_orderByFilter.OrderBy == OrderByDirectionType.Ascending && _orderByFilter.Item2 == orderBy)
            {
                builder.AddMarkupContent(1, "<img alt=\"sort-up\" src=\"/icons/sort_down.svg\" class=\"sort-img\" style=\"transform: rotate(180deg);\">");
            }
            else
            {
                builder.AddMarkupContent(2, "<img alt=\"sort-none\" src=\"/icons/sort.svg\" class=\"sort-img\">");
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// Mobile sort control: a button whose bold label is followed by the sort icon for its
        /// field. The click goes through EventCallback.Factory with this component as the receiver.
        /// </summary>
        private void RenderSortButton(RenderTreeBuilder builder, int sequence, string cssClass, Func<Task> onClick,
            string title, AssetOrderByType orderBy)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.OpenElement(4, "b");
            builder.AddContent(5, title);
            RenderSortIcon(builder, 6, orderBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Desktop sort control: a clickable header div with its title and sort icon. A null style
        /// leaves out the style attribute, while an empty string still adds it.
        /// </summary>
        private void RenderSortableHeader(RenderTreeBuilder builder, int sequence, string cssClass, string? style,
            Func<Task> onClick, string title, AssetOrderByType orderBy)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(4, title);
            RenderSortIcon(builder, 5, orderBy);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders four sort buttons, then one card for each row of the active tab, or a notice
        /// when that tab has no rows.
        /// </summary>
        private void RenderMobileView(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sorting-wrapper");
            builder.AddMarkupContent(2, "<div class=\"sorting-title pb-1\">Sort by:</div>\n");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sorting-buttons");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "sorting-buttons-top");
            RenderSortButton(builder, 7, "sorting-day btn btn-border-orange", OrderByDay, "Day ", AssetOrderByType.Day);
            builder.AddMarkupContent(8, "\n");
            RenderSortButton(builder, 9, "sorting-power btn btn-border-orange", OrderByPrice, "Total Price ", AssetOrderByType.Cost);
            builder.AddMarkupContent(10, "\n");
            RenderSortButton(builder, 11, "sorting-power btn btn-border-orange", OrderByPower, Column4, AssetOrderByType.Power);
            builder.AddMarkupContent(12, "\n");
            RenderSortButton(builder, 13, "sorting-power btn btn-border-orange", OrderByTime, "Time ", AssetOrderByType.Time);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Read once, so the emptiness test and the loop use the same list.
            var statistics = ActiveStatistics;

            if (!statistics.Any())
            {
                builder.AddMarkupContent(14, "<h2 class=\"text-white\">You dont have assets</h2>");
            }
            else
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "mobile-table-wrapper");
                foreach (var (userAssets, asset) in statistics)
                {
                    // Every card reuses the same sequence number, which is allowed because each
                    // call opens its own region.
                    RenderMobileRow(builder, 17, userAssets, asset);
                }
                builder.CloseElement();
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one card: a day caption, a left column of labels and a right column of values.
        /// Power, Cost and Price are parsed with HexBigInteger and formatted with group separators
        /// and at most two decimals, so a parsed 1234567 prints as 1,234,567 under an English
        /// culture.
        /// </summary>
        private void RenderMobileRow(RenderTreeBuilder builder, int sequence, UserAssetsGraphModel userAssets,
            Domain.Models.Entities.Asset? asset)
        {
            var power = $"{new HexBigInteger(userAssets.Power).Value:#,##0.##}";
            // The percent suffix follows the Boost tab marking, not the row's own asset type.
            var suffix = StatisticsService.IsActive(_buyAssetsSections[AssetTypes.Boost]) ? "%" : "";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table");

            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "mobile-table-day");
            builder.AddContent(4, "Day ");
            builder.AddContent(5, userAssets.RoundDay);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mobile-table-content");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "mobile-table-col-left");
            RenderMobileCell(builder, 10, "mobile-table-title", "Name");
            // The label follows the tab through Column3, while the image value below follows the
            // asset's Type, so the two are decided separately.
            if (!string.IsNullOrEmpty(Column3))
            {
                RenderMobileCell(builder, 11, "mobile-table-title", Column3);
            }
            RenderMobileCell(builder, 12, "mobile-table-title", Column4);
            RenderMobileCell(builder, 13, "mobile-table-title", "Price");
            RenderMobileCell(builder, 14, "mobile-table-title", "Quantity");
            RenderMobileCell(builder, 15, "mobile-table-title", "Total Price");
            RenderMobileCell(builder, 16, "mobile-table-title", "Time");
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "mobile-table-col-right");
            RenderMobileCell(builder, 19, "mobile-table-text", asset?.Name ?? "");
            // Only assets with Type 1 or 2 get an image. For any other type, or a missing catalog
            // entry, the cell is left out.
            if (asset?.Type == 1 || asset?.Type == 2)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "mobile-table-row");
                builder.OpenElement(22, "span");
                builder.AddAttribute(23, "class", "mobile-table-text");
                builder.OpenElement(24, "img");
                builder.AddAttribute(25, "class", "asset-image");
                builder.AddAttribute(26, "src", GetAssetImageUrl(asset));
                builder.AddAttribute(27, "alt", "asset");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            RenderMobileCell(builder, 28, "mobile-table-text", power + " " + suffix);
            RenderMobileCell(builder, 29, "mobile-table-text", $"{new HexBigInteger(userAssets.Cost).Value:#,##0.##}");
            RenderMobileCell(builder, 30, "mobile-table-text", userAssets.Count);
            RenderMobileCell(builder, 31, "mobile-table-text", $"{new HexBigInteger(userAssets.Price).Value:#,##0.##}");
            // Time is read as Unix seconds and formatted at offset zero, so a value of 0 renders
            // as 01/01/1970 00:00:00.
            RenderMobileCell(builder, 32, "mobile-table-text",
                DateTimeOffset.FromUnixTimeSeconds((long)userAssets.Time).ToString("dd/MM/yyyy HH:mm:ss"));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps one value in a row div and span. Content is taken as object, so numbers and
        /// strings both pass straight to AddContent.
        /// </summary>
        private void RenderMobileCell(RenderTreeBuilder builder, int sequence, string spanClass, object? content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-table-row");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", spanClass);
            builder.AddContent(4, content);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the desktop header row, with sortable Day, Power, Total Price and Time headers,
        /// then one row for each entry of the active tab, or a notice when that tab has no rows.
        /// </summary>
        private void RenderDesktopView(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row align-items-center text-saria-condensed asset-property-text m-b-14px");
            RenderSortableHeader(builder, 2, "col-1 p-0 asset-property-border b-s-t-b", null,
                OrderByDay, "Day ", AssetOrderByType.Day);
            builder.AddMarkupContent(3, "<div class=\"col-3 p-0 asset-property-border b-t-e-b-l\">Name</div>");
            // The Column3 header is left out on the Boost tab, so that tab's header row has one
            // column fewer.
            if (!string.IsNullOrEmpty(Column3))
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "col-2 p-0 asset-property-border b-t-e-b-l");
                builder.AddContent(6, Column3);
                builder.CloseElement();
            }
            RenderSortableHeader(builder, 7, "col-2 p-0 asset-property-border b-t-e-b-l", null,
                OrderByPower, Column4, AssetOrderByType.Power);
            builder.AddMarkupContent(8, "<div class=\"col-3 p-0 asset-property-border b-t-e-b-l\">Price</div>\n<div class=\"col-2 p-0 asset-property-border b-t-e-b-l\">Quantity</div>\n");
            RenderSortableHeader(builder, 9, "col-3 p-0 asset-property-border b-t-e-b-l", null,
                OrderByPrice, "Total Price ", AssetOrderByType.Cost);
            // When the Column3 header is left out, the Time header gets an explicit width.
            // Otherwise an empty style string is passed, which still adds the attribute.
            RenderSortableHeader(builder, 10, "col-3 p-0 asset-property-border b-t-e-b",
                string.IsNullOrEmpty(Column3) ? "width: 26.2%;" : "",
                OrderByTime, "Time ", AssetOrderByType.Time);
            builder.CloseElement();

            var statistics = ActiveStatistics;

            if (!statistics.Any())
            {
                builder.AddMarkupContent(11, "<h2 class=\"text-white\">You dont have assets</h2>");
            }
            else
            {
                foreach (var (userAssets, asset) in statistics)
                {
                    RenderDesktopRow(builder, 12, userAssets, asset);
                }
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one desktop row with cells for day, name, an optional image, power with its
        /// suffix, Cost, Count, Price and Time. Numbers and time use the same parsing and formats
        /// as the mobile card.
        /// </summary>
        private void RenderDesktopRow(RenderTreeBuilder builder, int sequence, UserAssetsGraphModel userAssets,
            Domain.Models.Entities.Asset? asset)
        {
            var power = $"{new HexBigInteger(userAssets.Power).Value:#,##0.##}";
            var suffix = StatisticsService.IsActive(_buyAssetsSections[AssetTypes.Boost]) ? "%" : "";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row text-saria-condensed asset-description-text asset-min-h border-top-bottom");
            RenderDesktopCell(builder, 2, "col-1 my-auto d-flex justify-content-end", "padding-right: 1em;", userAssets.RoundDay);
            RenderDesktopCell(builder, 3, "col-3 my-auto", null, asset?.Name ?? "");
            // Same image rule as the mobile card: only Type 1 or 2, and nothing when the catalog
            // entry is missing.
            if (asset?.Type == 1 || asset?.Type == 2)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "col-2 my-auto");
                builder.OpenElement(6, "img");
                builder.AddAttribute(7, "style", "max-height: 33px; max-width: 61px;");
                builder.AddAttribute(8, "src", GetAssetImageUrl(asset));
                builder.AddAttribute(9, "alt", "asset");
                builder.CloseElement();
                builder.CloseElement();
            }
            RenderDesktopCell(builder, 10, "col-2 my-auto d-flex justify-content-end", "padding-right: 1.8em;",
                power + " " + suffix);
            RenderDesktopCell(builder, 11, "col-3 my-auto d-flex justify-content-end", "padding-right: 3.2em;",
                $"{new HexBigInteger(userAssets.Cost).Value:#,##0.##}");
            RenderDesktopCell(builder, 12, "col-2 my-auto d-flex justify-content-end", "padding-right: 2.6em;",
                userAssets.Count);
            RenderDesktopCell(builder, 13, "col-3 my-auto d-flex justify-content-end", "padding-right: 2.8em;",
                $"{new HexBigInteger(userAssets.Price).Value:#,##0.##}");
            RenderDesktopCell(builder, 14, "col-3 my-auto d-flex justify-content-end", null,
                DateTimeOffset.FromUnixTimeSeconds((long)userAssets.Time).ToString("dd/MM/yyyy HH:mm:ss"));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one cell. A null style leaves out the attribute, and content of any type is
        /// written through AddContent.
        /// </summary>
        private void RenderDesktopCell(RenderTreeBuilder builder, int sequence, string cssClass, string? style, object? content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddContent(3, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the image path from the configured apiUrl and the asset's Type and Index, so Type
        /// 1 and Index 3 give {apiUrl}/images/1-3.png.
        /// </summary>
        private string GetAssetImageUrl(Domain.Models.Entities.Asset asset)
        {
            return $"{Configuration["apiUrl"]}/images/{asset.Type}-{asset.Index}.png";
        }

        /// <summary>
        /// Renders the counts line, the page line and the pager for the current tab. Every figure
        /// comes from the shared fields that SelectSection and OnPageChanged keep up to date.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder, int sequence)
        {
            // Estimates how many rows have been seen so far. Before the last page it multiplies
            // the current list size by the page number, and on the last page it uses the total.
            // With 25 per page and 60 assets, page 2 shows 50 and page 3 shows 60.
            var shownCount = _currentPage != _pagesCount ? _collection.Count * _currentPage : _overallCount;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "tables-footer");
            // The footer stacks its parts in a column below the same 992-pixel width that selects
            // the mobile table.
            builder.AddAttribute(2, "style", "flex-direction: " + (AppState.Dimension.Width < 992 ? "column" : "row"));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "tables-footer__left");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "tables-footer__left--up");
            builder.OpenElement(7, "div");
            RenderHighlighted(builder, 8, shownCount);
            builder.AddContent(9, " assets from ");
            RenderHighlighted(builder, 10, _overallCount);
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "m-1");
            builder.AddContent(13, "page ");
            RenderHighlighted(builder, 14, _currentPage);
            builder.AddContent(15, " from ");
            RenderHighlighted(builder, 16, _pagesCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "paginator");
            builder.OpenComponent<BlazorPager>(19);
            builder.AddAttribute(20, "CurrentPage", (object)_currentPage);
            builder.AddAttribute(21, "PageCount", (object)_pagesCount);
            // The lambda reads _type when the pager fires, so a page click always applies to
            // whichever tab is current at that moment.
            builder.AddAttribute(22, "OnPageChanged", new Func<int, Task>(page => OnPageChanged(_type, page)));
            builder.AddAttribute(23, "ShowFirstLast", false);
            builder.AddAttribute(24, "ShowPageNumbers", true);
            builder.AddAttribute(25, "VisiblePages", (object)3);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes one number in the orange highlight span used by the footer.
        /// </summary>
        private void RenderHighlighted(RenderTreeBuilder builder, int sequence, int value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "text-orange");
            builder.AddContent(2, value);
            builder.CloseElement();
            builder.CloseRegion();
        }
    #endregion
}
