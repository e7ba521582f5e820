/*
 * Ties a crimer address to a clan id and its ClanRole there.
 */
using Domain.Models.Enums;

namespace Domain.Models.Entities;

public class CrimerWithClanInfo
{
    public int ClanId { get; set; }
    public ClanRole ClanRole { get; set; }
    public string CrimerAddress { get; set; }
}
