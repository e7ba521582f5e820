/*
 * Numbers asset kinds explicitly from 1, so a default zero matches no member.
 */
namespace Domain.Enums;

public enum AssetTypes
{
    Attack = 1,
    Defense = 2,
    Boost = 3
}
