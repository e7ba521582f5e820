/*
 * HTTP model wrapping one contract address string.
 */
namespace Domain.Models.HttpModels;

public class ContractAddress
{
    public string Address { get; set; }
}
