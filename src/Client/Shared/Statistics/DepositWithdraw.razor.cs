/*
 * Drives a statistics view that lists an account's deposits and withdrawals for the current round,
 * fetched page by page from the subgraph query service. Initialize sizes pages from the window
 * width, loads the first page of each list, fetches total counts and derives page counts, then
 * shows deposits. Page changes and the three column sort handlers all refetch through AttachInfo,
 * which keeps querying until a full page is gathered or the source runs dry. The current sort
 * lives in _orderByFilter and is reused by paging, and the displayed list is whichever of
 * _deposits or _withdrawals was last assigned to _collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.Pages;
using Client.Services;
using Client.Shared.Components.Loader;
using Domain.Enums;
using Domain.Enums.OrderByTypes;
using Domain.GraphQl;
using Domain.GraphQl.Models;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Nethereum.Hex.HexTypes;
using Nethereum.UI;

namespace Client.Shared.Statistics
{
    public partial class DepositWithdraw : StateDataChangeableBase
    {
        /// <summary>
        /// Decimal count passed when rescaling each fetched Amount; it is applied only when
        /// ServiceManager.CrimeCashService is set.
        /// </summary>
        private const int CrimeCashDecimals = 2;
        /// <summary>
        /// Rows per page, chosen once in Initialize from the window width; it is also the target
        /// size AttachInfo fills and the stride used to compute skips.
        /// </summary>
        private int _elementsOnPage;
        /// <summary>
        /// Holds the deposit total after Initialize; OrderByFilter passes it to
        /// UpdatePaginationData, whose return value is dropped there.
        /// </summary>
        private int _overallCount;
        /// <summary>
        /// Totals for each list in the selected account and round, used to derive the page counts.
        /// </summary>
        private int _overallCountDeposits;
        private int _overallCountWithdrawals;
        /// <summary>
        /// Built in Initialize; AttachInfo and GetOverallCount read its SelectedAccount, so neither
        /// may run before Initialize.
        /// </summary>
        private StatisticsService _statisticsService;
        /// <summary>
        /// Selects which list the sort handlers refetch; Initialize sets it to Deposit.
        /// </summary>
        private FundMoveType _type;
        /// <summary>
        /// Latest fetched page of each list; _collection points at one of them.
        /// </summary>
        private List<FundMoveStatisticsGraphModel> _deposits;
        private List<FundMoveStatisticsGraphModel> _withdrawals;
        /// <summary>
        /// Current sort as (direction, column); the Order handlers treat (None, None) as unsorted,
        /// and OnPageChanged reuses it so later pages keep the same ordering.
        /// </summary>
        private (OrderByDirectionType, CashOrderByType) _orderByFilter;

        /// <summary>
        /// Supplied by an ancestor component; OnInitializedAsync calls it directly, so rendering
        /// without a cascaded Loader fails.
        /// </summary>
        [CascadingParameter] public Loader Loader { get; set; }

        /// <summary>
        /// Asks the query service how many records of the given type exist for the selected account
        /// in the current round.
        /// </summary>
        private async Task<int> GetOverallCount(FundMoveType type)
        {
            return await SubgraphQueryService.GetFundMoveStatisticsCount(_statisticsService.SelectedAccount,
                (int) AppState.RoundNumber, (int) type);
        }

        /// <summary>
        /// Resets every current-page index to 1 and returns how many pages totalCount fills,
        /// rounding up: 53 rows at 25 per page gives ceil(2.12) = 3.
        /// </summary>
        private int UpdatePaginationData(int totalCount)
        {
            _currentPage = 1;
            _currentPageDeposits = 1;
            _currentPageWithdrawals = 1;

            return (int) Math.Ceiling((double) totalCount / _elementsOnPage);
        }

        /// <summary>
        /// Loads the requested page of the given list with the active sort and makes it the
        /// displayed collection. Skip is rows per page times (newPage - 1), so page 3 at 25 rows
        /// skips 50.
        /// </summary>
        private async Task OnPageChanged(FundMoveType type, int newPage)
        {
            Logger.LogInformation($"new page: {newPage}");
            _currentPage = newPage;

            if (type == FundMoveType.Deposit)
            {
                _currentPage = newPage;
                _deposits = await AttachInfo(FundMoveType.Deposit, _elementsOnPage,
                    _elementsOnPage * (newPage - 1), _orderByFilter.Item1,
                    _orderByFilter.Item2);
                _collection = _deposits;
            }

            if (type == FundMoveType.Withdraw)
            {
                _currentPage = newPage;

                _withdrawals = await AttachInfo(FundMoveType.Withdraw, _elementsOnPage,
                    _elementsOnPage * (newPage - 1),
                    _orderByFilter.Item1,
                    _orderByFilter.Item2);
                _collection = _withdrawals;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Runs the whole initial load under the Loader so the view waits for it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Loader.WaitFor(Initialize(), true);
        }

        /// <summary>
        /// Gathers one page of records for the type: it queries with the given sort starting at
        /// skipAmount, appends the batch and advances the skip by a page until _elementsOnPage rows
        /// are collected or a query returns nothing, then trims to one page. With 4 rows per page,
        /// a first batch of 3 and a second of 4 give 7 rows, trimmed to 4. An unknown column, or a
        /// None direction paired with a real column, throws ArgumentOutOfRangeException.
        /// </summary>
        private async Task<List<FundMoveStatisticsGraphModel>> AttachInfo(FundMoveType type, int first = 1,
            int skipAmount = 0,
            OrderByDirectionType orderByDirection = OrderByDirectionType.None,
            CashOrderByType cashOrderByType = CashOrderByType.None)
        {
            var fundMoveStatisticsPaginated = new List<FundMoveStatisticsGraphModel>();
            do
            {
                // For None the service is asked for Day ascending and the batch is then sorted
                // locally by RoundDay and then Time, so rows within a day come in time order.
                var list = cashOrderByType switch
                {
                    CashOrderByType.None => (await SubgraphQueryService.GetPartFundMoveStatisticsOrderByParam(
                            _statisticsService.SelectedAccount,
                            (int) AppState.RoundNumber, (int) type, CashOrderByType.Day,
                            OrderByDirectionType.Ascending,
                            first, skipAmount)).OrderBy(obj => obj.RoundDay)
                        .ThenBy(obj => obj.Time)
                        .ToList(),
                    CashOrderByType.Day => orderByDirection switch
                    {
                        OrderByDirectionType.Ascending => (await SubgraphQueryService
                            .GetPartFundMoveStatisticsOrderByParam(
                                _statisticsService.SelectedAccount, (int) AppState.RoundNumber, (int) type,
                                CashOrderByType.Day, OrderByDirectionType.Ascending, first, skipAmount)).ToList(),
                        OrderByDirectionType.Descending => (await SubgraphQueryService
                            .GetPartFundMoveStatisticsOrderByParam(
                                _statisticsService.SelectedAccount, (int) AppState.RoundNumber, (int) type,
                                CashOrderByType.Day, OrderByDirectionType.Descending, first, skipAmount)).ToList(),
                        _ => throw new ArgumentOutOfRangeException(nameof(cashOrderByType),
                            $"Not expected order by type value: {cashOrderByType}")
                    },
                    CashOrderByType.Time => orderByDirection switch
                    {
                        OrderByDirectionType.Descending => (await SubgraphQueryService
                            .GetPartFundMoveStatisticsOrderByParam(_statisticsService.SelectedAccount,
                                (int) AppState.RoundNumber, (int) type,
                                CashOrderByType.Time, OrderByDirectionType.Ascending, first,
                                skipAmount)).ToList(),
                        OrderByDirectionType.Ascending => (await SubgraphQueryService
                            .GetPartFundMoveStatisticsOrderByParam(_statisticsService.SelectedAccount,
                                (int) AppState.RoundNumber, (int) type,
                                CashOrderByType.Time, OrderByDirectionType.Descending, first, skipAmount)).ToList(),
                        _ => throw new ArgumentOutOfRangeException(nameof(cashOrderByType),
                            $"Not expected order by type value: {cashOrderByType}")
                    },
                    CashOrderByType.Amount => orderByDirection switch
                    {
                        OrderByDirectionType.Ascending => (await SubgraphQueryService
                            .GetPartFundMoveStatisticsOrderByParam(_statisticsService.SelectedAccount,
                                (int) AppState.RoundNumber, (int) type,
                                CashOrderByType.Amount, OrderByDirectionType.Ascending, first,
                                skipAmount)).ToList(),
                        OrderByDirectionType.Descending => (await SubgraphQueryService
                            .GetPartFundMoveStatisticsOrderByParam(_statisticsService.SelectedAccount,
                                (int) AppState.RoundNumber, (int) type,
                                CashOrderByType.Amount, OrderByDirectionType.Descending, first, skipAmount)).ToList(),
                        _ => throw new ArgumentOutOfRangeException(nameof(cashOrderByType),
                            $"Not expected order by type value: {cashOrderByType}")
                    },
                    _ => throw new ArgumentOutOfRangeException(nameof(cashOrderByType),
                        $"Not expected order by type value: {cashOrderByType}")
                };

                // An empty batch means no more rows; this also ends the loop when the list is
                // shorter than a page or empty, returning whatever was gathered so far.
                if (!list.Any()) break;

                // Amounts are rescaled only when the CrimeCashService exists; otherwise they stay
                // as returned by the query.
                if (ServiceManager.CrimeCashService != null)
                {
                    foreach (var obj in list)
                    {
                        obj.Amount = StatisticsService.GetNumberWithoutPrecision(obj.Amount, CrimeCashDecimals);
                    }
                }

                fundMoveStatisticsPaginated.AddRange(list);

                // Advances by _elementsOnPage rather than by first; every call in this class
                // passes _elementsOnPage as first, so the two match.
                skipAmount += _elementsOnPage;
            } while (fundMoveStatisticsPaginated.Count != _elementsOnPage &&
                     fundMoveStatisticsPaginated.Count < _elementsOnPage);

            // A later batch can overshoot the page size, so the result is cut back to exactly one
            // page.
            fundMoveStatisticsPaginated = fundMoveStatisticsPaginated.Take(_elementsOnPage).ToList();

            return fundMoveStatisticsPaginated;
        }

        /// <summary>
        /// Must complete before any paging or sorting, since it builds the statistics service and
        /// fixes the page size.
        /// </summary>
        private async Task Initialize()
        {
            _statisticsService = new StatisticsService(Http, AppState);
            
            // Widths up to 640 give 2 rows, 641 to 991 give 4, and 992 or more give 25.
            _elementsOnPage = AppState.Dimension.Width switch
            {
                > 640 and < 992 => 4,
                >= 992 => 25,
                <= 640 => 2,
                _ => _elementsOnPage
            };

            // Both lists start unsorted at their first page, with skip 0.
            _deposits = await AttachInfo(FundMoveType.Deposit, _elementsOnPage);
            _withdrawals = await AttachInfo(FundMoveType.Withdraw, _elementsOnPage);

            var temp = await GetOverallCount(FundMoveType.Deposit);
            _overallCountDeposits = temp;
            temp = await GetOverallCount(FundMoveType.Withdraw);
            _overallCountWithdrawals = temp;
            // Each call also resets the current-page indices to 1; the second call repeats that
            // without further effect.
            _pagesCountDeposits = UpdatePaginationData(_overallCountDeposits);
            _pagesCountWithdrawals = UpdatePaginationData(_overallCountWithdrawals);
            // Deposits are the list shown first, so the shared paging fields take the deposit
            // values.
            _overallCount = _overallCountDeposits;
            _currentPage = _currentPageDeposits;
            _pagesCount = _pagesCountDeposits;
            _collection = _deposits;
            _type = FundMoveType.Deposit;

            StateHasChanged();
        }

        /// <summary>
        /// Cycles the Day sort: from unsorted or another column it goes to Day descending, then Day
        /// ascending, then back to unsorted, and refetches the active list. Any pair not listed,
        /// such as a None direction with a real column, throws.
        /// </summary>
        private async Task OrderByDay()
        {
            _orderByFilter = _orderByFilter switch
            {
                (OrderByDirectionType.None, CashOrderByType.None) =>
                    (OrderByDirectionType.Descending, CashOrderByType.Day),
                (OrderByDirectionType.Descending, CashOrderByType.Day) =>
                    (OrderByDirectionType.Ascending, CashOrderByType.Day),
                (OrderByDirectionType.Descending, CashOrderByType.Time) => (OrderByDirectionType.Descending,
                    CashOrderByType.Day),
                (OrderByDirectionType.Descending, CashOrderByType.Amount) => (OrderByDirectionType.Descending,
                    CashOrderByType.Day),
                (OrderByDirectionType.Ascending, CashOrderByType.Day) => (OrderByDirectionType.None,
                    CashOrderByType.None),
                (OrderByDirectionType.Ascending, CashOrderByType.Time) => (OrderByDirectionType.Descending,
                    CashOrderByType.Day),
                (OrderByDirectionType.Ascending, CashOrderByType.Amount) => (OrderByDirectionType.Descending,
                    CashOrderByType.Day),
                _ => throw new ArgumentOutOfRangeException("previous",
                    $"Not expected order by : {_orderByFilter.Item2} or directionType : {_orderByFilter.Item1}")
            };
            await OrderByFilter(_type, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// Same three-step cycle for the Time column: unsorted or another column leads to Time
        /// descending, then Time ascending, then unsorted.
        /// </summary>
        private async Task OrderByTime()
        {
            _orderByFilter = _orderByFilter switch
            {
                (OrderByDirectionType.None, CashOrderByType.None) =>
                    (OrderByDirectionType.Descending, CashOrderByType.Time),
                (OrderByDirectionType.Descending, CashOrderByType.Day) => (OrderByDirectionType.Descending,
                    CashOrderByType.Time),
                (OrderByDirectionType.Descending, CashOrderByType.Time) =>
                    (OrderByDirectionType.Ascending, CashOrderByType.Time),
                (OrderByDirectionType.Descending, CashOrderByType.Amount) => (OrderByDirectionType.Descending,
                    CashOrderByType.Time),
                (OrderByDirectionType.Ascending, CashOrderByType.Day) => (OrderByDirectionType.Descending,
                    CashOrderByType.Time),
                (OrderByDirectionType.Ascending, CashOrderByType.Time) => (OrderByDirectionType.None,
                    CashOrderByType.None),
                (OrderByDirectionType.Ascending, CashOrderByType.Amount) => (OrderByDirectionType.Descending,
                    CashOrderByType.Time),
                _ => throw new ArgumentOutOfRangeException("previous",
                    $"Not expected order by : {_orderByFilter.Item2} or directionType : {_orderByFilter.Item1}")
            };
            await OrderByFilter(_type, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// Same cycle for Amount; for example, from (Ascending, Day) a click gives (Descending,
        /// Amount), and two more clicks return to (None, None).
        /// </summary>
        private async Task OrderByAmount()
        {
            _orderByFilter = _orderByFilter switch
            {
                (OrderByDirectionType.None, CashOrderByType.None) =>
                    (OrderByDirectionType.Descending, CashOrderByType.Amount),
                (OrderByDirectionType.Descending, CashOrderByType.Day) => (OrderByDirectionType.Descending,
                    CashOrderByType.Amount),
                (OrderByDirectionType.Descending, CashOrderByType.Time) => (OrderByDirectionType.Descending,
                    CashOrderByType.Amount),
                (OrderByDirectionType.Descending, CashOrderByType.Amount) =>
                    (OrderByDirectionType.Ascending, CashOrderByType.Amount),
                (OrderByDirectionType.Ascending, CashOrderByType.Day) => (OrderByDirectionType.Descending,
                    CashOrderByType.Amount),
                (OrderByDirectionType.Ascending, CashOrderByType.Time) => (OrderByDirectionType.Descending,
                    CashOrderByType.Amount),
                (OrderByDirectionType.Ascending, CashOrderByType.Amount) => (OrderByDirectionType.None,
                    CashOrderByType.None),
                _ => throw new ArgumentOutOfRangeException("previous",
                    $"Not expected order by : {_orderByFilter.Item2} or directionType : {_orderByFilter.Item1}")
            };
            await OrderByFilter(_type, _orderByFilter.Item1, _orderByFilter.Item2);
        }

        /// <summary>
        /// Refetches the first page (skip 0) of the given list with the chosen sort and makes it
        /// the displayed collection, so a sort change always returns to the start of the data.
        /// </summary>
        private async Task OrderByFilter(FundMoveType type, OrderByDirectionType statisticsOrderByType,
            CashOrderByType orderBy)
        {
            // The Deposit and Withdraw branches are alike; a type that is neither leaves the lists
            // and _collection unchanged but still resets paging.
            if (type == FundMoveType.Deposit)
            {
                _deposits = orderBy switch
                {
                    CashOrderByType.None => await AttachInfo(type, _elementsOnPage),
                    CashOrderByType.Day => statisticsOrderByType switch
                    {
                        OrderByDirectionType.Ascending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Ascending, CashOrderByType.Day),
                        OrderByDirectionType.Descending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Descending, CashOrderByType.Day),
                        _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                    },
                    CashOrderByType.Time => statisticsOrderByType switch
                    {
                        OrderByDirectionType.Ascending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Ascending, CashOrderByType.Time),
                        OrderByDirectionType.Descending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Descending, CashOrderByType.Time),
                        _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                    },
                    CashOrderByType.Amount => statisticsOrderByType switch
                    {
                        OrderByDirectionType.Ascending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Ascending, CashOrderByType.Amount),
                        OrderByDirectionType.Descending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Descending, CashOrderByType.Amount),
                        _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                    },
                    _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                };

                _collection = _deposits;
            }

            if (type == FundMoveType.Withdraw)
            {
                _withdrawals = orderBy switch
                {
                    CashOrderByType.None => await AttachInfo(type, _elementsOnPage),
                    CashOrderByType.Day => statisticsOrderByType switch
                    {
                        OrderByDirectionType.Ascending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Ascending, CashOrderByType.Day),
                        OrderByDirectionType.Descending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Descending, CashOrderByType.Day),
                        _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                    },
                    CashOrderByType.Time => statisticsOrderByType switch
                    {
                        OrderByDirectionType.Ascending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Ascending,
                            CashOrderByType.Time),
                        OrderByDirectionType.Descending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Descending, CashOrderByType.Time),
                        _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                    },
                    CashOrderByType.Amount => statisticsOrderByType switch
                    {
                        OrderByDirectionType.Ascending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Ascending, CashOrderByType.Amount),
                        OrderByDirectionType.Descending => await AttachInfo(type, _elementsOnPage, 0,
                            OrderByDirectionType.Descending,
                            CashOrderByType.Amount),
                        _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                    },
                    _ => throw new ArgumentOutOfRangeException(nameof(orderBy), orderBy, null)
                };

                _collection = _withdrawals;
            }

            // Only the side effect matters here: current-page indices go back to 1 to match the
            // refetched first page, and the computed page count is discarded.
            UpdatePaginationData(_overallCount);

            // Re-renders with the new collection and page indices.
            StateHasChanged();
        }
    }
}
