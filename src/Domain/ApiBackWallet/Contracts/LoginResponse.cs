/*
 * Holds the token string returned by a login response.
 */
namespace ApiBackWallet.Contracts;

public class LoginResponse
{
    public string Token { get; set; }
}
