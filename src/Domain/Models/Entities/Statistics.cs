/*
 * Carries only a crimer id string.
 */
namespace Domain.Models.Entities;

public class Statistics
{
    public string CrimerId { get; set; }
}
