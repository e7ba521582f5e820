/*
 * Renders a tooltip wrapper holding an unordered list of ListItems, styled inline by StyleULTag,
 * followed by ChildContent in the same wrapper.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Shared.Components.Tooltip;

public class TooltipUnorderedList : ComponentBase
{
    private const string Scope = "b-9kihmuk3q1";

    [Parameter] public List<string> ListItems { get; set; }
    [Parameter] public string StyleULTag { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tooltip-wrapper");
        builder.AddAttribute(2, Scope);

        builder.OpenElement(3, "ul");
        builder.AddAttribute(4, "style", StyleULTag);
        builder.AddAttribute(5, Scope);
        // ListItems must be non-null; an empty list yields an empty ul, and every item reuses
        // sequence numbers 6 to 8 because they are tied to source position.
        for (int index = 0; index < ListItems.Count; index++)
        {
            builder.OpenElement(6, "li");
            builder.AddAttribute(7, Scope);
            builder.AddContent(8, ListItems[index]);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(9, "\n    ");
        builder.AddContent(10, ChildContent);
        builder.CloseElement();
    }
}
