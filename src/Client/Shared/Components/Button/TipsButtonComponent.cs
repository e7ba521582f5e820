/*
 * Renders a Tips button and, when open, an overlay plus a modal panel with a title, a close cross
 * and a bulleted list of tips. The open state lives in _isDisplay, but the component never flips
 * it itself. Every click on the button, the overlay or the cross runs TipsDisplayEvent. That
 * method stores whatever the parent's TipsTogglerEventHandler returns and then asks page
 * JavaScript to disable or enable scrolling to match.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Client.Shared.Components.Button;

public class TipsButtonComponent : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to every element built here; the same literal is also written
    /// inside the raw markup strings, so both places must change together.
    /// </summary>
    private const string Scope = "b-r09drx2qjs";

    /// <summary>
    /// Must be supplied: it is called on every click and its result becomes the new open state.
    /// </summary>
    [Parameter] public Func<MouseEventArgs, Task<bool>> TipsTogglerEventHandler { get; set; }
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string StyleTipsModal { get; set; } = string.Empty;
    /// <summary>
    /// Must be non-null whenever the panel is shown; an empty array renders an empty list.
    /// </summary>
    [Parameter] public string[] TipsArray { get; set; }
    [Parameter] public string OverlayClass { get; set; } = string.Empty;
    [Inject] private IJSRuntime Js { get; set; }
    private bool _isDisplay;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn btn-tips text-saria-condensed btn-tips-text");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TipsDisplayEvent));
        builder.AddAttribute(4, Scope);
        builder.AddMarkupContent(5, "<img src=\"/icons/lamp.svg\" alt=\"lamp-tips\" class=\"lamp-tips\" b-r09drx2qjs> ");
        builder.AddMarkupContent(6, "<span class=\"tips-text\" b-r09drx2qjs>Tips</span>");
        builder.CloseElement();

        // When closed, only the button is rendered; the overlay and panel keep their own fixed
        // sequence numbers from 7 onward, so diffing between the open and closed layouts stays
        // consistent.
        if (!_isDisplay)
            return;

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", OverlayClass + " overlay-wrapper");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TipsDisplayEvent));
        builder.AddAttribute(10, Scope);
        builder.CloseElement();

        builder.AddMarkupContent(11, "\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "modal-tips");
        builder.AddAttribute(14, "style", StyleTipsModal);
        builder.AddAttribute(15, Scope);

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex justify-content-between");
        builder.AddAttribute(18, Scope);
        builder.OpenElement(19, "label");
        builder.AddAttribute(20, "class", "modal-title text-saria-condensed");
        builder.AddAttribute(21, Scope);
        builder.AddContent(22, Title);
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n            ");
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "type", "button");
        builder.AddAttribute(26, "class", "btn-cross");
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TipsDisplayEvent));
        builder.AddAttribute(28, Scope);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(29, "\n        ");

        builder.OpenElement(30, "ul");
        builder.AddAttribute(31, "class", "text-saria-condensed ul-tips-text text-start");
        builder.AddAttribute(32, Scope);
        // Every tip reuses sequence numbers 33 to 35, because the builder expects numbers tied to
        // source position, not to the item.
        foreach (string tip in TipsArray)
        {
            builder.OpenElement(33, "li");
            builder.AddAttribute(34, Scope);
            builder.AddContent(35, tip);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    private async Task TipsDisplayEvent(MouseEventArgs mouseEvent)
    {
        // The returned value, not a local toggle, decides the state; the EventCallback created
        // with this component as receiver re-renders it after this method finishes, so the new
        // state shows then.
        _isDisplay = await TipsTogglerEventHandler.Invoke(mouseEvent);
        if (_isDisplay)
            await Js.InvokeVoidAsync("appScroll.Disable");
        else
            await Js.InvokeVoidAsync("appScroll.Enable");
    }
}
