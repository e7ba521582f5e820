/*
 * NFT asset with a BigInteger id, a name and an image path.
 */
using System.Numerics;

namespace Domain.Models.Nft;

public class AssetNFT
{
    public BigInteger Id { get; set; }
    public string Name { get; set; }
    public string ImagePath { get; set; }
}
