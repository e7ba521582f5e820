/*
 * Renders a header row with two column names, then one data row for each index from StartIndexRow
 * up to but not including MaxIndexRow. Each data row shows a 1-based row number and the matching
 * PoolsValues entry followed by SymbolUnit.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Shared.Components.Tables;

public class GridResponsiveTable : ComponentBase
{
    [Parameter] public string FirstColumnName { get; set; }
    [Parameter] public string SecondColumnName { get; set; }
    [Parameter] public int StartIndexRow { get; set; }
    [Parameter] public int MaxIndexRow { get; set; }
    [Parameter] public string SymbolUnit { get; set; }
    [Parameter] public ulong[] PoolsValues { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row text-orange border-bottom-for-row-orange");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col p-0-5");
        builder.AddContent(4, FirstColumnName);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n    ");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col p-0-5 text-end");
        builder.AddContent(8, SecondColumnName);
        builder.CloseElement();
        builder.CloseElement();

        // With StartIndexRow 0 and MaxIndexRow 3 this draws rows numbered 1 to 3 for
        // PoolsValues[0] to [2]; if MaxIndexRow is not above StartIndexRow no data rows appear,
        // and MaxIndexRow must not exceed PoolsValues.Length.
        for (int index = StartIndexRow; index < MaxIndexRow; index++)
        {
            int rowNumber = index + 1;
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "row border-bottom-for-row");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col p-0-5");
            builder.AddContent(13, rowNumber);
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n        ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col text-end p-0-5");
            // For a ulong the .## part never prints, so 1234567 shows as 1,234,567 and 0 as 0.
            builder.AddContent(17, $"{PoolsValues[index]:#,##0.##}");
            builder.AddContent(18, " ");
            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "text-orange");
            builder.AddContent(21, SymbolUnit);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
