/*
 * Carries a user's address as its only property.
 */
namespace ApiBackWallet.Contracts;

public class UserInfoDto
{
    public string Address { get; set; }
}
