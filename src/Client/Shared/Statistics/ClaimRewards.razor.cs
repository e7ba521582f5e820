/*
 * Loads the selected account's claim-reward records for the current round from the subgraph, a
 * page at a time, and pairs each record with the symbol of its pool's LP token, read on chain.
 * Initialize sets the page size from the viewport width, loads the first page and the total count,
 * and only then computes the page count. The sort handlers update the shared _orderByFilter and
 * reload the first page, and page changes reuse that filter so paging keeps the chosen order.
 * AttachInfo is the fetch path for rows: it queries the subgraph, enriches each row and keeps
 * fetching until a page is full or a batch comes back empty.
 */
namespace Client.Shared.Statistics;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Client.Pages;
using Client.Services;
using Client.Services.Http;
using Client.Services.NethereumServiceManager;
using Domain.Enums;
using Domain.Enums.OrderByTypes;
using Domain.GraphQl;
using Domain.GraphQl.Models;
using Domain.IERC20;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;
using Nethereum.Web3;

public partial class ClaimRewards : StateDataChangeableBase
{
    [Inject] private SubgraphQueryService SubgraphQueryService { get; set; }

    [Inject] private ServiceManager ServiceManager { get; set; }

    [Inject] private ILogger Logger { get; set; }

    [Inject] private IHttpService Http { get; set; }

    [Inject] private IEthereumHostProvider MetamaskHostProvider { get; set; }

    [CascadingParameter] private Components.Loader.Loader Loader { get; set; }

    /// <summary>
    /// Passed to StatisticsService.GetNumberWithoutPrecision to convert each raw amount before the
    /// row is stored.
    /// </summary>
    private const int CrimeCashDecimals = 2;

    private Web3 _web3;
    /// <summary>
    /// Rows per page, chosen once in Initialize from the viewport width; it sets both the fetch
    /// size and the skip step, and it is the divisor for the page count.
    /// </summary>
    private int _elementsOnPage;
    private int _currentPage = 1;
    private int _pagesCount = 1;
    private int _overallCount;
    private StatisticsService _statisticsService;
    /// <summary>
    /// Each entry pairs a claim record with the LP token symbol of its pool.
    /// </summary>
    private List<(ClaimRewardsStatisticsGraphModel, string)> _claimRewardsStatistics;
    /// <summary>
    /// Current sort as (direction, column), read by OnPageChanged and advanced by the three OrderBy
    /// handlers.
    /// </summary>
    private (OrderByDirectionType, CashOrderByType) _orderByFilter;

    /// <summary>
    /// Always resets to the first page, because every caller has just loaded the first page or kept
    /// the same total.
    /// </summary>
    private void UpdatePaginationData(int totalCount)
    {
        _currentPage = 1;
        // The page count is rounded up. For example, 51 rows at 25 per page gives 2.04, which
        // becomes 3 pages; a total of 0 gives 0 pages.
        var pagesCountExact = (double)totalCount / _elementsOnPage;
        _pagesCount = (int)Math.Ceiling(pagesCountExact);
    }

    private async Task OnPageChanged(int newPage)
    {
        Logger.LogInformation($"new page: {newPage}");
        _currentPage = newPage;
        
        // The skip is page size times the zero-based page. Page 3 at 4 rows per page skips 8 rows,
        // and the active sort is passed so the page continues the same order.
        var getClaimRewardsStatisticsResult = await AttachInfo(_elementsOnPage, _elementsOnPage * (newPage - 1), _orderByFilter.Item1, _orderByFilter.Item2);
        _claimRewardsStatistics = getClaimRewardsStatisticsResult.ToList();

        StateHasChanged();
    }

    protected override async Task OnInitializedAsync()
    {
        // The whole of Initialize runs under the cascading Loader.
        await Loader.WaitFor(Initialize(), true);
    }

    /// <summary>
    /// Gathers up to _elementsOnPage enriched rows starting at skipAmount. All callers pass first
    /// equal to _elementsOnPage, so one full batch normally ends the loop.
    /// </summary>
    private async Task<List<(ClaimRewardsStatisticsGraphModel, string)>> AttachInfo(int first = 1,
        int skipAmount = default, OrderByDirectionType orderByDirection = default,
        CashOrderByType cashOrderByType = default)
    {
        var res = new List<(ClaimRewardsStatisticsGraphModel, string)>();
        do
        {
            // Each sort combination maps to one subgraph query. The None case requests descending
            // by timestamp, then reorders just the fetched batch by RoundDay and then Time. Any
            // other pairing, such as a timestamp sort with direction None, throws.
            var getClaimRewards = cashOrderByType switch
            {
                CashOrderByType.None => (await SubgraphQueryService
                        .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount,
                            (int)AppState.RoundNumber, CashOrderByType.TimeStampOrderByType, OrderByDirectionType.Descending, first, skipAmount))
                    .OrderBy(obj => obj.RoundDay).ThenBy(obj => obj.Time).ToList(),
                CashOrderByType.TimeStampOrderByType when orderByDirection == OrderByDirectionType.Descending => (await SubgraphQueryService
                        .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount,
                            (int)AppState.RoundNumber, CashOrderByType.TimeStampOrderByType, OrderByDirectionType.Descending, first, skipAmount))
                    .ToList(),
                CashOrderByType.TimeStampOrderByType when orderByDirection == OrderByDirectionType.Ascending => (await SubgraphQueryService
                        .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount,
                            (int)AppState.RoundNumber, CashOrderByType.TimeStampOrderByType, OrderByDirectionType.Ascending, first, skipAmount))
                    .ToList(),
                CashOrderByType.PoolIndex when orderByDirection == OrderByDirectionType.Ascending => (await SubgraphQueryService
                    .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, 
                        (int)AppState.RoundNumber, CashOrderByType.PoolIndex, OrderByDirectionType.Descending, first, skipAmount)).ToList(),
                CashOrderByType.PoolIndex when orderByDirection == OrderByDirectionType.Descending => (await SubgraphQueryService
                    .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, 
                        (int)AppState.RoundNumber, CashOrderByType.PoolIndex, OrderByDirectionType.Ascending, first, skipAmount)).ToList(),
                CashOrderByType.Amount when orderByDirection == OrderByDirectionType.Descending => (await SubgraphQueryService
                    .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, 
                        (int)AppState.RoundNumber, CashOrderByType.Amount, OrderByDirectionType.Descending, first, skipAmount)).ToList(),
                CashOrderByType.Amount when orderByDirection == OrderByDirectionType.Ascending => (await SubgraphQueryService
                    .GetPartClaimRewardsStatisticsByUserAndSeasonNumber(_statisticsService.SelectedAccount, 
                        (int)AppState.RoundNumber, CashOrderByType.Amount, OrderByDirectionType.Ascending, first, skipAmount)).ToList(),
                _ => throw new ArgumentOutOfRangeException(nameof(cashOrderByType),
                    $"Not expected order by type value: {cashOrderByType}")
            };

            // An empty batch means the skip has passed the last record, so the loop stops with
            // whatever was collected.
            if (!getClaimRewards.Any())
            {
                break;
            }

            // When either service is null, no rows are added, and the loop keeps paging forward
            // until a batch comes back empty.
            if (ServiceManager.CrimeCashService != null && ServiceManager.CrimeCashGameService != null)
            {
                foreach (var claimReward in getClaimRewards)
                {
                    // The pool is looked up by round number and PoolIndex, which is converted
                    // through HexBigInteger to the BigInteger the query takes. Each row therefore
                    // costs two chain calls: this one and the symbol query.
                    var poolInfo = await ServiceManager.CrimeCashGamePoolsService.GetPoolInfoQueryAsync(
                        AppState.RoundNumber, new HexBigInteger(claimReward.PoolIndex).Value);
                    // The token contract is the pool's LP token address, read with the Web3
                    // instance obtained in Initialize.
                    var erc20Service = new IERC20Service(_web3, poolInfo.ReturnValue1.LpToken);
                    var cum = await erc20Service.SymbolQueryAsync();
                    // The amount is overwritten in place, so each record should be converted only
                    // once.
                    claimReward.Amount = StatisticsService.GetNumberWithoutPrecision(claimReward.Amount, CrimeCashDecimals);
                    res.Add((claimReward, cum));
                }
            }

            // Advances by the page size rather than by first. With 4 per page and a skip of 4, the
            // next batch starts at 8.
            skipAmount += _elementsOnPage;
        } while (res.Count != _elementsOnPage && res.Count < _elementsOnPage);

        // Take trims the result to one page in case more rows were collected than fit.
        return res.Take(_elementsOnPage).ToList();
    }

    private async Task Initialize()
    {
        // Must exist before AttachInfo, which reads SelectedAccount from it.
        _statisticsService = new StatisticsService(Http, AppState);
        // AttachInfo needs _web3 to build the token service for each row, so it is set before the
        // first load.
        _web3 = await MetamaskHostProvider.GetWeb3Async();

        // Widths up to 640 give 2 rows, widths below 992 give 4, and wider views give 25. For
        // example, a width of 800 gives 4. Any other value keeps the current size.
        _elementsOnPage = AppState.Dimension.Width switch
        {
            <= 640 => 2,
            > 640 and < 992 => 4,
            >= 992 => 25,
            _ => _elementsOnPage
        };

        _claimRewardsStatistics =
            await AttachInfo(_elementsOnPage, 0, OrderByDirectionType.None, CashOrderByType.None);
        // The total comes from a separate count query, so it does not depend on the sort and is
        // reused unchanged by OrderByFilter.
        _overallCount =
            await SubgraphQueryService.GetClaimRewardsStatisticsByUserAndSeasonNumberCount(
                _statisticsService.SelectedAccount, (int)AppState.RoundNumber);
        
        UpdatePaginationData(_overallCount);
        StateHasChanged();
    }

    private async Task OrderByDay()
    {
        var previous = _orderByFilter;

        // Cycles the timestamp sort from none to ascending, then descending, then back to none.
        // Coming from a pool-index or amount sort, it starts at ascending timestamp, and any other
        // state throws.
        _orderByFilter = previous switch
        {
            (OrderByDirectionType.None, CashOrderByType.None) =>
                (OrderByDirectionType.Ascending, CashOrderByType.TimeStampOrderByType),
            (OrderByDirectionType.Ascending, CashOrderByType.TimeStampOrderByType) =>
                (OrderByDirectionType.Descending, CashOrderByType.TimeStampOrderByType),
            (OrderByDirectionType.Ascending, CashOrderByType.PoolIndex) or (OrderByDirectionType.Ascending, CashOrderByType.Amount) or
                (OrderByDirectionType.Descending, CashOrderByType.PoolIndex) or (OrderByDirectionType.Descending, CashOrderByType.Amount) =>
                (OrderByDirectionType.Ascending, CashOrderByType.TimeStampOrderByType),
            (OrderByDirectionType.Descending, CashOrderByType.TimeStampOrderByType) =>
                (OrderByDirectionType.None, CashOrderByType.None),
            _ => throw new ArgumentOutOfRangeException(nameof(previous),
                $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
        };

        await OrderByFilter(_orderByFilter.Item1, _orderByFilter.Item2);
    }

    /// <summary>
    /// Despite its name, this handler cycles the PoolIndex sort: none, then ascending, then
    /// descending, then none. A timestamp or amount sort restarts at ascending.
    /// </summary>
    private async Task OrderByTime()
    {
        var previous = _orderByFilter;

        _orderByFilter = previous switch
        {
            (OrderByDirectionType.None, CashOrderByType.None) or
                (OrderByDirectionType.Ascending, CashOrderByType.TimeStampOrderByType) or (OrderByDirectionType.Ascending, CashOrderByType.Amount) or
                (OrderByDirectionType.Descending, CashOrderByType.TimeStampOrderByType) or (OrderByDirectionType.Descending, CashOrderByType.Amount) =>
                (OrderByDirectionType.Ascending, CashOrderByType.PoolIndex),
            (OrderByDirectionType.Ascending, CashOrderByType.PoolIndex) =>
                (OrderByDirectionType.Descending, CashOrderByType.PoolIndex),
            (OrderByDirectionType.Descending, CashOrderByType.PoolIndex) =>
                (OrderByDirectionType.None, CashOrderByType.None),
            _ => throw new ArgumentOutOfRangeException(nameof(previous),
                $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
        };

        await OrderByFilter(_orderByFilter.Item1, _orderByFilter.Item2);
    }

    /// <summary>
    /// Cycles the Amount sort: none, then ascending, then descending, then none. A timestamp or
    /// pool-index sort restarts at ascending.
    /// </summary>
    private async Task OrderByAmount()
    {
        var previous = _orderByFilter;
        
        _orderByFilter = previous switch
        {
            (OrderByDirectionType.None, CashOrderByType.None) or
                (OrderByDirectionType.Ascending, CashOrderByType.TimeStampOrderByType) or (OrderByDirectionType.Ascending, CashOrderByType.PoolIndex) or
                (OrderByDirectionType.Descending, CashOrderByType.TimeStampOrderByType) or (OrderByDirectionType.Descending, CashOrderByType.PoolIndex) =>
                (OrderByDirectionType.Ascending, CashOrderByType.Amount),
            (OrderByDirectionType.Ascending, CashOrderByType.Amount) =>
                (OrderByDirectionType.Descending, CashOrderByType.Amount),
            (OrderByDirectionType.Descending, CashOrderByType.Amount) =>
                (OrderByDirectionType.None, CashOrderByType.None),
            _ => throw new ArgumentOutOfRangeException(nameof(previous),
                $"Not expected order by : {previous.Item2} or directionType : {previous.Item1}")
        };

        await OrderByFilter(_orderByFilter.Item1, _orderByFilter.Item2);
    }
    
    /// <summary>
    /// Reloads from skip 0 for the chosen column and direction. The None case relies on
    /// AttachInfo's defaults for its order.
    /// </summary>
    private async Task OrderByFilter(OrderByDirectionType statisticsOrderByType, CashOrderByType orderBy)
    {
        var getClaimRewardsStatisticsResult = orderBy switch
        {
            CashOrderByType.None => await AttachInfo(_elementsOnPage),
            CashOrderByType.TimeStampOrderByType when statisticsOrderByType == OrderByDirectionType.Descending =>
                await AttachInfo(_elementsOnPage, 0, OrderByDirectionType.Descending, CashOrderByType.TimeStampOrderByType),
            CashOrderByType.TimeStampOrderByType when statisticsOrderByType == OrderByDirectionType.Ascending =>
                await AttachInfo(_elementsOnPage, 0, OrderByDirectionType.Ascending,
                    CashOrderByType.TimeStampOrderByType),
            CashOrderByType.PoolIndex when statisticsOrderByType == OrderByDirectionType.Descending => await AttachInfo(
                _elementsOnPage, 0, OrderByDirectionType.Descending, CashOrderByType.PoolIndex),
            CashOrderByType.PoolIndex when statisticsOrderByType == OrderByDirectionType.Ascending => await AttachInfo(
                _elementsOnPage, 0, OrderByDirectionType.Ascending, CashOrderByType.PoolIndex),
            CashOrderByType.Amount when statisticsOrderByType == OrderByDirectionType.Descending => await AttachInfo(
                _elementsOnPage, 0, OrderByDirectionType.Descending, CashOrderByType.Amount),
            CashOrderByType.Amount when statisticsOrderByType == OrderByDirectionType.Ascending => await AttachInfo(
                _elementsOnPage, 0, OrderByDirectionType.Ascending, CashOrderByType.Amount),
            _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
        };
        
        _claimRewardsStatistics = getClaimRewardsStatisticsResult;
        // The count is unchanged by sorting, so this call only moves the page indicator back to 1
        // to match the reloaded first page.
        UpdatePaginationData(_overallCount);
        StateHasChanged();
    }
}
