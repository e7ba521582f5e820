/*
 * Two values numbered from zero, so Assets is the default value.
 */
namespace Domain.Enums;

public enum DashboardAssetAndNFTAssetType
{
    Assets,
    NftAssets
}
