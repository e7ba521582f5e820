/*
 * SubgraphQueryService maps each member but None to a sort field; None adds no ordering.
 */
namespace Domain.Enums.OrderByTypes;

public enum AssetOrderByType
{
    None,
    Day,
    Time,
    Cost,
    Power
}
