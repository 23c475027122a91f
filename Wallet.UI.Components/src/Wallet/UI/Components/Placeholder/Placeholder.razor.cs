/*
 * Shows either the caller's content or an empty placeholder element in its place, depending on
 * IsLoaded. WrapInDiv picks the shape: a div carrying Class in both states, or, unwrapped, the
 * bare content or a span. The placeholder element gets the class "placeholder" plus Class, and an
 * optional min-width so it keeps some width while empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.Placeholder;

public class Placeholder : ComponentBase
{
    private string minWidthStyle;

    [Parameter]
    public bool WrapInDiv { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string MinWidth { get; set; }

    [Parameter]
    public bool IsLoaded { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void OnInitialized()
    {
        // MinWidth is read only here, at initialization. Blank leaves minWidthStyle null, and
        // Blazor then omits the style attribute. A value such as 120px yields "min-width: 120px;".
        if (!string.IsNullOrWhiteSpace(MinWidth))
        {
            minWidthStyle = $"min-width: {MinWidth};";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (WrapInDiv)
        {
            if (IsLoaded)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", Class);
                builder.AddContent(2, ChildContent);
                builder.CloseElement();
                return;
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "placeholder " + Class);
            builder.AddAttribute(5, "style", minWidthStyle);
            builder.CloseElement();
            return;
        }

        if (IsLoaded)
        {
            builder.AddContent(6, ChildContent);
            return;
        }

        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "placeholder " + Class);
        builder.AddAttribute(9, "style", minWidthStyle);
        builder.CloseElement();
    }
}
