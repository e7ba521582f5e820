namespace Domain.Enums;

public enum StatisticsLootHistoryType
{
    My,
    OtherLoot
}
