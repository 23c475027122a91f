/*
 * Renders a confirmation card inside CaptionRoundBox, with a caption above a row that holds an
 * icon and a two-line block of header and detail text. The parent sets all four parameters, and
 * they are only read while rendering. Caption goes to the round box's caption slot, and the other
 * three fill its child content.
 */
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.App.Pages.Transactions.Components;

public class ConfirmRoundBox : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The style element is written into the DOM with every instance and its rules are not
        // scoped, so the confirm-rounb-box classes apply page-wide. Header text is 16px light grey
        // and detail text is 14px in a darker grey.
        __builder.AddMarkupContent(0, "<style>\r\n    .confirm-rounb-box--layout {\r\n        display: flex;\r\n        gap: 12px\r\n    }\r\n\r\n    .confirm-rounb-box--layout-icon {\r\n    }\r\n\r\n    .confirm-rounb-box--layout-details {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 2px\r\n    }\r\n\r\n    .confirm-rounb-box--layout-details-header {\r\n        color: #F9F9F9;\r\n        font-size: 16px;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .confirm-rounb-box--layout-details-text {\r\n        color: #A8A8A8;\r\n        font-size: 14px;\r\n        font-weight: 400;\r\n    }\r\n</style>\r\n\r\n");
        __builder.OpenComponent<Wallet.UI.Components.RoundBox.CaptionRoundBox>(1);
        __builder.AddAttribute(2, "Caption", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            // Caption is wrapped in a fragment because the round box receives its caption as a
            // RenderFragment, and a null string adds no visible text.
            __builder2.AddContent(3, Caption);
        }
        ));
        __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "confirm-rounb-box--layout");
            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "confirm-rounb-box--layout-icon utils--h-v-center");
            // Icon is markup supplied by the parent. When it is null the icon cell stays empty but
            // still sits in the flex row, 12px from the details column.
            __builder2.AddContent(9, Icon);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\r\n            ");
            __builder2.OpenElement(11, "div");
            __builder2.AddAttribute(12, "class", "confirm-rounb-box--layout-details");
            __builder2.OpenElement(13, "div");
            __builder2.AddAttribute(14, "class", "confirm-rounb-box--layout-details-header");
            __builder2.AddContent(15, DetailHeader);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(16, "\r\n                ");
            __builder2.OpenElement(17, "div");
            __builder2.AddAttribute(18, "class", "confirm-rounb-box--layout-details-text");
            __builder2.AddContent(19, DetailText);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
    }
    [Parameter]
    public string? Caption { get; set; }

    [Parameter]
    public RenderFragment? Icon { get; set; }

    [Parameter]
    public string? DetailHeader { get; set; }

    [Parameter]
    public string? DetailText { get; set; }
}
