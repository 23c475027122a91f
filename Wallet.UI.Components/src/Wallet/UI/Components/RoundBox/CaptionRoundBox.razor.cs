/*
 * Stacks a grey caption above a RoundBox that wraps the caller's content, laid out as a flex
 * column with an 8px gap. The style block for both classes is emitted ahead of the markup on each
 * render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.RoundBox;

public class CaptionRoundBox : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment Caption { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style>\r\n    .caption-round-box {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 8px;\r\n    }\r\n\r\n    .caption-round-box--caption {\r\n        color: #A8A8A8;\r\n        font-size: 13px;\r\n        font-weight: 400;\r\n    }\r\n</style>\r\n\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "caption-round-box");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "caption-round-box--caption");
        builder.AddContent(5, Caption);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n    ");
        builder.OpenComponent<RoundBox>(7);
        // ChildContent is handed to RoundBox through a new fragment, so this component's content
        // renders inside RoundBox's own markup.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(9, ChildContent);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
