/*
 * Three values numbered from zero, so Weapon is the default value.
 */
namespace Domain.Enums;

public enum FortuneWheelType
{
    Weapon,
    Perk,
    Cash
}
