using Domain.Models.Nft;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Services;

/// <summary>
/// Wraps CommonSwiper JS functions. InitializeSwiper comes first, then FillSwiper, then the swipe
/// and highlight calls.
/// </summary>
public class SwiperService
{
    private readonly IJSRuntime _js;
    public SwiperService(IJSRuntime js)
    {
        _js = js;
    }

    /// <summary>
    /// just for downloading all needed nfts
    /// </summary>
    public ValueTask InitializeSwiper() => _js.InvokeVoidAsync("CommonSwiper.InitializeSwiper");

    /// <summary>
    /// called after initialization
    /// </summary>
    /// <param name="imagesAdresses"></param>
    public ValueTask FillSwiper(IEnumerable<AssetNFT> imagesAdresses) => _js.InvokeVoidAsync("CommonSwiper.FillSwiper", imagesAdresses);

    /// <summary>
    /// This method just swipes swiper and highlights image car
    /// </summary>
    public ValueTask SwipeTheSwiper(string imageAdress, int randomIdAssetNft) => _js.InvokeVoidAsync("CommonSwiper.StartRouletteNFT", imageAdress, randomIdAssetNft);

    /// <summary>
    /// This method just make active element
    /// </summary>
    public ValueTask SwiperActiveWinningCard(int randomIdAssetNft) => _js.InvokeVoidAsync("CommonSwiper.ActiveWinningSection", randomIdAssetNft);
    
}
