namespace Service.NethereumRepository;

public enum AssetType
{
    Weapon = 1,
    Armor = 2,
    Boost = 3,
    Protection = 4
}
