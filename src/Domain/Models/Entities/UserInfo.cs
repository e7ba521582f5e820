/*
 * User name, description and contract id. Clone returns a shallow copy.
 */
namespace Domain.Models.Entities;

public class UserInfo
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string ContractId { get; set; }

    public UserInfo Clone() => (UserInfo)MemberwiseClone();
}
