/*
 * Clan role, with Member as the default value 0 and Leader as 1.
 */
namespace Domain.Models.Enums;

public enum ClanRole
{
    Member,
    Leader
}
