/*
 * Request pairing a bonus key with a destination address.
 */
namespace Domain.Models.HttpModels;

public class SendBonusRequest
{
    public string Key { get; set; }
    public string Address { get; set; }
}
