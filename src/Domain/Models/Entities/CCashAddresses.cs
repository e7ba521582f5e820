/*
 * Holds a single address string in its CrimeCash property.
 */
namespace Domain.Models.Entities;

public class CCashAddresses
{
    public string CrimeCash { get; set; }
}
