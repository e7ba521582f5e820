/*
 * Pairs an address and an NFT id with a transaction hash.
 */
namespace Domain.Models.Entities;

public class NFTAutoSenderInfo
{
    public string Address { get; set; }
    public int NFTId { get; set; }
    public string TxHash { get; set; }
}
