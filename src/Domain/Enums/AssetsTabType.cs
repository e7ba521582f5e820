/*
 * Two values numbered from zero, so Weapons is the default value.
 */
namespace Domain.Enums;

public enum AssetsTabType
{
    Weapons,
    Perks
}
