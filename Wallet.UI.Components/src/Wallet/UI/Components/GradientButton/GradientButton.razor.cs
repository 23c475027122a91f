/*
 * Renders a single button holding whatever child content the caller passes. A style block defining
 * the .gradient-button rules is emitted just before the button on every render, so each instance
 * on a page adds its own copy of those rules.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.GradientButton;

public class GradientButton : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style>\r\n    .gradient-button {\r\n        border-radius: 16px;\r\n        /* background: var(--Mobile-_, linear-gradient(180deg, #303030 0%, rgba(31, 31, 31, 0.93) 100%)); */\r\n        background: linear-gradient(180deg, #303030 0%, rgba(31, 31, 31, 0.93) 100%);\r\n        padding: 6px 18px;\r\n        color: #ffffff;\r\n        border: 0;\r\n        width: 146px\r\n    }\r\n</style>\r\n\r\n");
        builder.OpenElement(1, "button");
        builder.AddAttribute(2, "class", "gradient-button utils--h-v-center");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
