/*
 * Holds the state behind a modal that lists NFT asset entries passed in by the parent. Picking an
 * entry records it as the chosen item and opens a confirmation window, and a toggle can close that
 * window again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Shared.Components.NftAsset;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace Client.Shared.Modals
{
    public partial class NFTAssetListModal
    {
        [Parameter] public EventCallback<bool> IsClose { get; set; }
        
        [Parameter] public List<NftAssetComponent.NftAssetInfo> NFTAssetInfoList { get; set; }
        [Parameter] public EventCallback<NftAssetComponent.NftAssetInfo> CurrenItem { get; set; }
        [Parameter] public bool OnConfirmationWindow { get; set; }

        /// <summary>
        /// Starts closed. TakeItem always sets it true, while ShowConfirmationWindow flips it, so
        /// calling the toggle after a pick closes the window.
        /// </summary>
        private bool isOpenConfrimationWindow = false;
        [Parameter] public string PricePerks { get; set; } = string.Empty;
        [Parameter] public string PriceWeapons { get; set; } = string.Empty;
        /// <summary>
        /// Not cleared when the window closes; the next TakeItem overwrites it.
        /// </summary>
        private NftAssetComponent.NftAssetInfo ChosenItem { get; set; }
        
        private void ShowConfirmationWindow() => isOpenConfrimationWindow = !isOpenConfrimationWindow;

        private async Task TakeItem(NftAssetComponent.NftAssetInfo item)
        {
            isOpenConfrimationWindow = true;
            ChosenItem = item;
        }

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        
    }
}
