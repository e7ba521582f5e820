/*
 * Renders a div wrapper that holds an optional text span followed by the caller's child content.
 * The parameters supply the span's text, class and style and the wrapper's style, and
 * isDisplayText decides whether the span appears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Shared.Components.Tooltip
{
    public class Tooltip : ComponentBase
    {
        // Content rendered inside RenderFragment tags will get rendered
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string Style { get; set; } = string.Empty;

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string WrapperStyle { get; set; } = string.Empty;

        [Parameter]
        public bool isDisplayText { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "tooltip-wrapper");
            __builder.AddAttribute(2, "style", WrapperStyle);
            __builder.AddAttribute(3, "b-nlzjnblins");
            // When false, the span and its text are left out and only ChildContent sits in the
            // wrapper. The sequence numbers stay fixed literals so Blazor can match elements
            // between renders.
            if (isDisplayText)
            {
                __builder.OpenElement(4, "span");
                __builder.AddAttribute(5, "class", Class);
                __builder.AddAttribute(6, "style", Style);
                __builder.AddAttribute(7, "b-nlzjnblins");
                __builder.AddContent(8, Text);
                __builder.CloseElement();
            }
            // The child content follows the span, so the text comes before it inside the wrapper.
            __builder.AddContent(9, ChildContent);
            __builder.CloseElement();
        }

    }
}
