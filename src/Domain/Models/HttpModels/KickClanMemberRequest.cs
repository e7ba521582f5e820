/*
 * Request carrying the address of the clan member to remove.
 */
namespace Domain.Models.HttpModels;

public class KickClanMemberRequest
{
    public string ClanMemberAddress { get; set; }
}
