/*
 * Request carrying the address of the new clan leader.
 */
namespace Domain.Models.HttpModels;

public class ChangeClanLeaderRequest
{
    public string newClanLeaderAddress { get; set; }
}
