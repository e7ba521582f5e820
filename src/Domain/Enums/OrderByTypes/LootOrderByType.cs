/*
 * Day, Time and StolenCash map to sort fields; Default and any unmapped member add none.
 */
namespace Domain.Enums.OrderByTypes;

public enum LootOrderByType
{
    Default,
    Day,
    Crimer,
    StolenCash,
    Time
}
