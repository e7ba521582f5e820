/*
 * Renders the prize dialog shown after a fortune wheel spin, building the render tree by hand
 * rather than from Razor markup. BuildRenderTree draws a clickable overlay and then a content
 * panel, which RenderPrize fills with the heading, an optional image and the prize name, and
 * RenderActions fills with the buttons. Every path out reports through the cascaded
 * BlazoredModalInstance. The overlay and the accept button cancel the modal, while the reroll
 * button closes it with an Ok(true) result that the opener can tell apart from a cancel.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Client.Shared.Modals;

public class FortuneWheelWinningAssetNFT: ComponentBase
{
    /// <summary>
    /// Both action buttons share this class string, so they keep the same styling.
    /// </summary>
    private const string ButtonClass = "btn fortune-wheel-modal-btn btn-interaction text-saria-condensed position-relative";

    /// <summary>
    /// Inserted through AddMarkupContent, so it is emitted as raw HTML rather than escaped text,
    /// and it appears only beside the reroll button.
    /// </summary>
    private const string RerollBadgeMarkup =
        "<div class=\"badge-discount\"><p class=\"title\">-50%<br>CRIME</p>\n                " +
        "<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" x=\"0px\" y=\"0px\" width=\"50px\" height=\"50px\" viewBox=\"0 0 216 232\">" +
        "<path fill=\"#EB9735\" d=\"M207,0C171.827,0.001,43.875,0.004,9.003,0c-5.619-0.001-9,3.514-9,9c0,28.23-0.006,151.375,0,169    c0.005,13.875,94.499,54,107.999,54S216,191.57,216,178V9C216,3.298,212.732,0,207,0z\"></path></svg></div>";

    [Parameter] public string WinningText { get; set; }
    [Parameter] public string TitleAssetNFT { get; set; }
    
    [Parameter] public string PathOfImageAssetNFT { get; set; }
    
    /// <summary>
    /// When true, RenderActions stops after the accept button, so cash prizes offer no reroll.
    /// </summary>
    [Parameter] public bool IsCash { get; set; }
    
    /// <summary>
    /// Supplied by the Blazored modal host. Both Cancel and CancelAndReRoll dereference it, so
    /// outside a modal it is null and clicks throw a NullReferenceException.
    /// </summary>
    [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The overlay is closed with no children. Its only job is to catch clicks around the panel
        // and cancel the modal, the same as pressing accept.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay-wrapper");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.CloseElement();
        builder.AddMarkupContent(3, "\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "fortune-wheel-modal-content");
        // The sequence numbers continue across the helpers (RenderPrize uses 6–25, RenderActions
        // 26–41), so each literal position keeps a unique, constant number for Blazor's diffing.
        RenderPrize(builder);
        RenderActions(builder);
        builder.CloseElement();
    }

    private void RenderPrize(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "text-center pt-40px");
        builder.OpenElement(8, "label");
        builder.AddAttribute(9, "class", "text-saria-condensed fortune-wheel-modal-title");
        builder.AddContent(10, WinningText);
        builder.CloseElement();
        builder.CloseElement();

        // Only an exactly empty path skips the image block. Any other value, null included,
        // renders the img element.
        if (PathOfImageAssetNFT != string.Empty)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "text-center pt-20px");
            builder.OpenElement(13, "img");
            builder.AddAttribute(14, "src", PathOfImageAssetNFT);
            builder.AddAttribute(15, "class", "fortune-wheel-modal-img");
            builder.AddAttribute(16, "alt", TitleAssetNFT);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "text-center pt-30px");
        builder.OpenElement(19, "p");
        builder.AddAttribute(20, "class", "text-saria-condensed fortune-wheel-modal-title fortune-wheel-modal-description-prize");
        // The sentence is split so that only TitleAssetNFT gets the orange, uppercase styling.
        builder.AddContent(21, "You won the ");
        builder.OpenElement(22, "span");
        builder.AddAttribute(23, "class", "text-orange text-uppercase");
        builder.AddContent(24, TitleAssetNFT);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n    ");
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "text-center pt-30px");
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", ButtonClass);
        builder.AddAttribute(30, "type", "button");
        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddMarkupContent(32, "\n            accept\n            <img class=\"finger-print\" src=\"/icons/fingerprint.svg\">");
        builder.CloseElement();
        builder.CloseElement();

        // With IsCash true, the render tree ends here with just the accept button.
        if (IsCash)
            return;

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "text-center pt-30px");
        builder.OpenElement(35, "button");
        builder.AddAttribute(36, "class", ButtonClass);
        builder.AddAttribute(37, "type", "button");
        builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAndReRoll));
        builder.AddMarkupContent(39, "\n                Do you want to ReRoll ?\n                <img class=\"finger-print\" src=\"/icons/fingerprint.svg\">");
        builder.CloseElement();
        builder.AddMarkupContent(40, "\n            ");
        // The badge sits inside the same div after the reroll button, so it is laid out next to
        // that button.
        builder.AddMarkupContent(41, RerollBadgeMarkup);
        builder.CloseElement();
    }
    
    /// <summary>
    /// A cancelled result is shared by the overlay and the accept button, so the opener cannot tell
    /// accepting from dismissing.
    /// </summary>
    private async Task Cancel() => await ModalInstance.CancelAsync();

    /// <summary>
    /// Closing with Ok(true) instead of cancelling is the only signal the opener receives that the
    /// user asked for a reroll.
    /// </summary>
    private async Task CancelAndReRoll() => await ModalInstance.CloseAsync(ModalResult.Ok(true));
}
