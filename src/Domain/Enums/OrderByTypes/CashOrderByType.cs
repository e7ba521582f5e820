/*
 * CashOrderByField maps these; Time and TimeStampOrderByType both sort by time, None by nothing.
 */
namespace Domain.Enums.OrderByTypes;

public enum CashOrderByType
{
    None,
    Day,
    Time,
    Amount,
    TimeStampOrderByType,
    PoolIndex
}
