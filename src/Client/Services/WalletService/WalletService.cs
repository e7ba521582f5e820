/*
 * Asks the browser wallet, through JavaScript interop, to add a token given its address, symbol,
 * decimals and an optional image.
 */
using Microsoft.JSInterop;

namespace Client.Services.WalletService;

public class WalletService : IWalletService
{
    private readonly IJSRuntime _jsRuntime;

    public WalletService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// This shorter overload sends null for the image.
    /// </summary>
    public ValueTask AddToWallet(string tokenAddress, string tokenSymbol, int tokenDecimals) => AddToWallet(tokenAddress, tokenSymbol, tokenDecimals, null);
    public ValueTask AddToWallet(string tokenAddress, string tokenSymbol, int tokenDecimals, string? tokenImage) => _jsRuntime.InvokeVoidAsync("WalletService.addTokenToWallet", tokenAddress, tokenSymbol, tokenDecimals, tokenImage);
}
