/*
 * Shows a modal telling the player they lack enough tokens to keep spinning, with a button that
 * opens an external swap page in a new tab and a way to cancel. The render tree is built by hand.
 * Both the background overlay and the cancel button call Cancel, which closes the modal as
 * cancelled and navigates back to the fortune wheel page. The anchor sits inside the button, so
 * following the link leaves the modal open.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Client.Services;
using Client.Services.Http;
using Client.Shared.Components.Loader;
using Domain.Extensions;
using Domain.Models.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.SessionStorage;
using System.Threading.Tasks;

namespace Client.Shared.Modals
{
    public class FortuneWheelPancakeswapModal : ComponentBase
    {
        // FTM address is lowercase, because blockchain treats addresses as lowercase 
        private const string CrimeAddressFtm = "0xf378f05a51868c29d94f57e4240d7423cb526083";
        /// <summary>
        /// Used only as the href of the anchor in BuildRenderTree, where target _blank opens it in
        /// a new tab.
        /// </summary>
        private string _spookyCrimeLink = "https://spookyswap.finance/swap?inputCurrency=0xf378f05a51868c29d94f57e4240d7423cb526083&outputCurrency=0x04068da6c83afcfa0e13ba15a6696662335d5b75&exactAmount=1";

        [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Sequence numbers are fixed constants so the renderer can match elements between renders;
        /// the overlay has no children and comes before the content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "overlay-wrapper");
            // Clicking anywhere on the overlay cancels, the same as the cancel button.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.CloseElement();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "fortune-wheel-modal-content");
            builder.AddMarkupContent(5, "<div class=\"text-center fortune-wheel-modal-text\"><label class=\"text-saria-condensed fortune-wheel-modal-title\">you don’t have enough Crime <br> to continue spinning...</label></div>");
            builder.AddMarkupContent(6, "<div class=\"text-center fortune-wheel-modal-img\"><img src=\"/icons/sad smiley.png\" alt=\"sad-smile\"></div>");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text-center fortune-wheel-modal-btn");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "id", "fortune-wheel-pancakeswap-btn");
            builder.AddAttribute(11, "class", "btn btn-interaction text-barlow-condensed position-relative");
            builder.AddAttribute(12, "type", "button");
            builder.AddMarkupContent(13, "<img src=\"/icons/spookyswap.svg\" alt=\"spookyswap\" class=\"fortune-wheel-pancakeswap-icon\">");
            // The anchor carries the navigation, because the button itself has no click handler.
            builder.OpenElement(14, "a");
            builder.AddAttribute(15, "href", _spookyCrimeLink);
            builder.AddAttribute(16, "target", "_blank");
            builder.AddAttribute(17, "style", "color: white; text-underline: none; text-decoration: none;");
            builder.AddContent(18, "spookyswap");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "text-center fortune-wheel-modal-btn");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "id", "frotune-wheel-pancakeswap-cancel-btn");
            builder.AddAttribute(23, "class", "text-barlow-condensed");
            builder.AddAttribute(24, "type", "button");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(26, "cancel");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Closing first and then navigating with forceLoad false returns to the wheel page without
        /// reloading the app.
        /// </summary>
        private async Task Cancel()
        {
            await ModalInstance.CancelAsync();
            NavigationManager.NavigateTo("/fortune-wheel", false);
        }
    }
}
