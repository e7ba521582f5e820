// Stand-in for the Nethereum.Metamask.Blazor package (Nethereum.UI), written from this project's callers.
namespace Nethereum.UI;

public class NethereumAuthenticator
{
}
