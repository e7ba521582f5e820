/*
 * Contract for adding a token to a wallet by its address, symbol and decimals, with an optional
 * image.
 */
namespace Client.Services.WalletService;

public interface IWalletService
{
    ValueTask AddToWallet(string tokenAddress, string tokenSymbol, int tokenDecimals);
    ValueTask AddToWallet(string tokenAddress, string tokenSymbol, int tokenDecimals, string tokenImage);
}
