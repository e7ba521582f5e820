/*
 * Request carrying AddressAddTo, AddressFrom and the IsMetamaskInstalled flag.
 */
namespace Domain.Models.HttpModels;

public class AddReferralRequest
{
    public string AddressAddTo { get; set; }
    public string AddressFrom { get; set; }
    public bool IsMetamaskInstalled { get; set; }
}
