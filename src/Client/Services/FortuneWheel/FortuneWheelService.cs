/*
 * Forwards fortune wheel actions to global FortuneWheel JavaScript functions through IJSRuntime,
 * passing NFT asset lists and indices unchanged.
 */
using Domain.Models.Nft;
using Microsoft.JSInterop;

namespace Client.Services.FortuneWheel;

public class FortuneWheelService
{
    private readonly IJSRuntime _js;

    public FortuneWheelService(IJSRuntime js)
    {
        _js = js;
    }

    public ValueTask LoadAssetNFTOnPage(IEnumerable<AssetNFT> imagesAdresses)
    {
        return _js.InvokeVoidAsync("FortuneWheel.LoadingAssetNFTOnPage", imagesAdresses);
    }

    /// <summary>
    /// The caller picks the winning asset id; the script only animates the wheel to it.
    /// </summary>
    public ValueTask SpinTheWheel(IEnumerable<AssetNFT> imagesAdresses, int randomIdAssetNft)
    {
        return _js.InvokeVoidAsync("FortuneWheel.StartRouletteNFT", imagesAdresses, randomIdAssetNft);
    }

    public ValueTask ActiveWinningCard(int winningIndex)
    {
        return _js.InvokeVoidAsync("FortuneWheel.ActiveWinningSection", winningIndex);
    }
}
