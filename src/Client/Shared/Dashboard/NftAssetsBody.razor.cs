/*
 * Shows the chosen NFT assets as a row of cards on a carousel and, on request, a modal listing the
 * inventory so that a slot can be filled. When a card raises AddNewAssetNFTBySpecificIndex,
 * GetCurrentEmptyIndex records that slot and opens the modal. Picking an item there runs
 * ChoseItem, which puts the item in the recorded slot, takes it out of the inventory, notifies the
 * parent and hides the modal. Closing a card swaps it for an empty placeholder and returns its
 * asset to the inventory. Both lists are parameters changed in place, so the parent sees every
 * move.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Client.Pages;
using System.Threading.Tasks;

namespace Client.Shared.Dashboard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Client.Shared.Components.NftAsset;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using NftAssetInfo = Client.Shared.Components.NftAsset.NftAssetComponent.NftAssetInfo;

    public class NftAssetsBody : StateDataChangeableBase
    {
        [Inject] private IModalService ModalService { get; set; }

        [Inject] private IJSRuntime Js { get; set; }
        
        [Inject] private ILogger Logger { get; set; }

        [Parameter] public int MaxSlots { get; set; }

        [Parameter] public List<NftAssetInfo> CurrentInventory { get; set; }

        [Parameter] public List<NftAssetInfo> ChosenAssets { get; set; }

        [Parameter] public EventCallback OnUpdate { get; set; }

        private bool _isShowAssetInInventory = false;

        /// <summary>
        /// Slot that the next ChoseItem fills. GetCurrentEmptyIndex sets it, and it starts at 0.
        /// </summary>
        private int _chosenEmptyIndexInInventory = 0;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container-fluid p-0 slider");
            __builder.AddAttribute(2, "b-zr3sq1iluy");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "row slider-list");
            __builder.AddAttribute(5, "b-zr3sq1iluy");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "slider-track");
            __builder.AddAttribute(8, "b-zr3sq1iluy");

            // Renders one card per slot, empty placeholders included, so ChosenAssets must not be
            // null.
            for (var index = 0; index < ChosenAssets.Count; index++)
            {
                __builder.OpenComponent<NftAssetComponent>(9);
                __builder.AddAttribute(10, "IndexAssetCard", index);
                __builder.AddAttribute(11, "Asset", ChosenAssets[index]);
                __builder.AddAttribute(12, "Closable", true);
                __builder.AddAttribute(13, "OnUnchosenItem",
                    EventCallback.Factory.Create<(NftAssetInfo, int)>(this, OnUnchosenItem));
                __builder.AddAttribute(14, "AddNewAssetNFTBySpecificIndex",
                    EventCallback.Factory.Create<int>(this, GetCurrentEmptyIndex));
                __builder.CloseComponent();
            }

            __builder.CloseElement();

            // Uses the same threshold as the JS call below: 3 slots get arrows, 2 do not.
            if (MaxSlots > 2)
            {
                __builder.AddMarkupContent(15, "<div class=\"nft-asset-slider-arrows\" b-zr3sq1iluy><button type=\"button\" class=\"btn-prev-arrow\" b-zr3sq1iluy></button>\n                <button type=\"button\" class=\"btn-next-arrow\" b-zr3sq1iluy></button></div>");
            }

            __builder.CloseElement();
            __builder.CloseElement();

            if (_isShowAssetInInventory)
            {
                __builder.OpenComponent<Modals.NFTAssetListModal>(16);
                __builder.AddAttribute(17, "NFTAssetInfoList", CurrentInventory);
                // Both callbacks toggle the modal's visibility, and IsClose ignores the bool it
                // receives.
                __builder.AddAttribute(18, "CurrenItem", EventCallback.Factory.Create<NftAssetInfo>(this, ChoseItem));
                __builder.AddAttribute(19, "IsClose", EventCallback.Factory.Create<bool>(this, ShowAvailableAssetNft));
                __builder.CloseComponent();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var isShouldShowArrows = MaxSlots > 2;

                // Runs only on the first render, so the carousel is set up once. Later changes to
                // MaxSlots do not reach it.
                await Js.InvokeVoidAsync("CarouselImplement", 1, isShouldShowArrows);
            }
        }

        private async Task OnUnchosenItem((NftAssetInfo asset, int index) chosenAsset)
        {
            // Blanks the slot instead of removing it, so the other cards keep their indexes.
            ChosenAssets[chosenAsset.index] = new NftAssetInfo { IsEmpty = true, Id = -1 };

            CurrentInventory.Add(chosenAsset.asset);

            await OnUpdate.InvokeAsync();
        }

        private async Task ChoseItem(NftAssetInfo item)
        {
            Logger.LogWarning($"ChoseItem::item.Id =  {item.Id}");

            // Writes to the slot recorded by GetCurrentEmptyIndex, or to slot 0 if none was
            // recorded.
            ChosenAssets[_chosenEmptyIndexInInventory] = item;

            var currentAsset = CurrentInventory.Where(i => i.Id == item.Id);

            // First throws if no inventory entry has the item's Id. With duplicate Ids, only the
            // first match is removed.
            CurrentInventory.Remove(currentAsset.First());

            await OnUpdate.InvokeAsync();

            // The modal is open when an item is picked, so this toggle closes it.
            ShowAvailableAssetNft();
        }

        private void ShowAvailableAssetNft()
        {
            _isShowAssetInInventory = !_isShowAssetInInventory;
        }

        private void GetCurrentEmptyIndex(int currentEmptyIndex)
        {
            Logger.LogWarning($"GetCurrentEmptyIndex::currentEmptyIndex =  {currentEmptyIndex}");
            
            // Toggles rather than opens, so a second request while the modal is shown would hide
            // it.
            ShowAvailableAssetNft();
            
            _chosenEmptyIndexInInventory = currentEmptyIndex;
        }
    }
}
