/*
 * Request with a key count and a decimal token amount.
 */
namespace Domain.Models.HttpModels;

public class GenerateBonusKeysRequest
{
    public int AmountOfKeys { get; set; }
    public decimal AmountOfTokens { get; set; }
}
