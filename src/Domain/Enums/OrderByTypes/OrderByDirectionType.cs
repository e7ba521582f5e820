/*
 * None adds no orderDirection, which Arguments also omits whenever no sort field is set.
 */
namespace Domain.Enums.OrderByTypes;

public enum OrderByDirectionType
{
    None,
    Ascending,
    Descending
}
