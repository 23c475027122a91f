/*
 * Renders one labelled row for a confirmation screen. It emits a style block, then a rounded-box
 * item holding a flex container with two cells pushed apart by space-between: Text on the left and
 * Value on the right. Both parameters are added as text content, so any markup in them is escaped,
 * and a null value leaves its cell empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.App.Pages.Transactions.Components;

public class ConfirmDetailsItem : ComponentBase
{
    [Parameter]
    public string Text { get; set; }

    [Parameter]
    public string Value { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The style block is emitted with every instance, so each row repeats the same rules; the
        // label column is held to 30% of the row width.
        __builder.AddMarkupContent(0, "<style>\r\n\t.confirm-details-item {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t}\r\n\r\n\t.confirm-details-item-text {\r\n\t\tcolor: #A8A8A8;\r\n\t\tfont-size: 14px;\r\n\t\tfont-weight: 400;\r\n\t\twidth: 30%;\r\n\t}\r\n\r\n\t.confirm-details-item-value {\r\n\t\tcolor: #F9F9F9;\r\n\t\tfont-size: 14px;\r\n\t\tfont-weight: 400;\r\n\t}\r\n</style>\r\n\r\n");
        __builder.OpenComponent<global::Wallet.UI.Components.RoundBox.RoundBoxItem>(1);
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(3, "div");
            __builder2.AddAttribute(4, "class", "confirm-details-item");
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "confirm-details-item-text");
            __builder2.AddContent(7, Text);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(8, "\r\n\t\t");
            __builder2.OpenElement(9, "div");
            __builder2.AddAttribute(10, "class", "confirm-details-item-value");
            __builder2.AddContent(11, Value);
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
    }
}
