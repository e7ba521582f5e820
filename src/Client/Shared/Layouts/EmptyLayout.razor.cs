/*
 * Layout that renders only the page body, with no surrounding markup or parent layout.
 */
using Microsoft.AspNetCore.Components;

namespace Client.Shared.Layouts;

public class EmptyLayout: LayoutComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddContent(0, Body);
    }
}
