/*
 * A bonus key string paired with a decimal amount of tokens.
 */
namespace Domain.Models.Entities;

public class BonusKey
{
    public string Key { get; set; }
    public decimal AmountOfTokens { get; set; }
}
