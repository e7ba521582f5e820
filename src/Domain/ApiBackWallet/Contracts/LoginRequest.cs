/*
 * Holds the email and password pair for a login request.
 */
namespace ApiBackWallet.Contracts;

public class LoginRequest
{
    public string Email { get; set; }

    public string Password { get; set; }
}
