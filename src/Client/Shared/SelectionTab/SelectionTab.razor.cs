/*
 * Renders a button styled as a tab that adds the "active" class when IsSelected is true. It
 * forwards clicks to OnClick and shows ChildContent as its label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Client.Shared.SelectionTab;

public class SelectionTab : ComponentBase
{
     [Parameter] public bool IsSelected { get; set; }
     
     [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
    __builder.OpenElement(0, "button");
    __builder.AddAttribute(1, "type", "button");
    // When IsSelected is false, the class list ends in an empty slot and no "active" class.
    __builder.AddAttribute(2, "class", $"btn btn-border-orange btn_max {(IsSelected ? "active" : "")}");
    __builder.AddAttribute(3, "style", "margin-top:5px");
    __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
    __builder.AddAttribute(5, "b-7f2f0y2guq");
    __builder.AddContent(6, ChildContent);
    __builder.CloseElement();
}
}
