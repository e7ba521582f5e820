/*
 * Renders a tooltip wrapper whose first child is a block of two lines, each a description, a colon
 * and a value, followed by ChildContent inside the same wrapper. Both values share one inline font
 * style and take their colour classes from ColorClass1 and ColorClass2, which default to
 * text-success and text-warning.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Shared.Components.Tooltip;

public class TooltipParameterValue : ComponentBase
{
    /// <summary>
    /// Written as a valueless attribute on each built element and repeated literally inside the br
    /// markup, so both must stay in step.
    /// </summary>
    private const string Scope = "b-r85erzcxdo";
    private const string ValueFontStyle = "font-family: 'Saira Condensed Semi Bold';";

    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string ParamDescription1 { get; set; }
    [Parameter] public string ParamValue1 { get; set; }
    [Parameter] public string ParamDescription2 { get; set; }
    [Parameter] public string ParamValue2 { get; set; }
    [Parameter] public string ColorClass1 { get; set; } = "text-success";
    [Parameter] public string ColorClass2 { get; set; } = "text-warning";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tooltip-wrapper");
        builder.AddAttribute(2, Scope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "tooltip-show-block");
        builder.AddAttribute(5, Scope);

        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "tooltip1level");
        builder.AddAttribute(8, Scope);
        builder.AddContent(9, ParamDescription1);
        // The colon is its own text node after the description, and the value follows in a nested
        // span carrying its own colour class.
        builder.AddContent(10, ": ");
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "style", ValueFontStyle);
        builder.AddAttribute(13, "class", ColorClass1);
        builder.AddAttribute(14, Scope);
        builder.AddContent(15, ParamValue1);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(16, " <br b-r85erzcxdo>\n        ");

        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "tooltip2level");
        builder.AddAttribute(19, Scope);
        builder.AddContent(20, ParamDescription2);
        builder.AddContent(21, ": ");
        builder.OpenElement(22, "span");
        builder.AddAttribute(23, "style", ValueFontStyle);
        builder.AddAttribute(24, "class", ColorClass2);
        builder.AddAttribute(25, Scope);
        builder.AddContent(26, ParamValue2);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(27, "\n    ");
        // ChildContent sits after the description block but inside the wrapper, so the block and
        // whatever the caller passes share one parent element.
        builder.AddContent(28, ChildContent);
        builder.CloseElement();
    }
}
