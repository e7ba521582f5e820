/*
 * Game asset record with name, index, type and power, and cost kept as text.
 */
namespace Domain.Models.Entities;

public class Asset
{
    public string Name { get; set; }
    public long Index { get; set; }
    public long Type { get; set; }
    public long Power { get; set; }
    public string Cost { get; set; }
}
