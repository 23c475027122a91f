/*
 * Shows one of two caller-supplied fragments: Content once IsLoaded is true, otherwise
 * LoadingContentTemplate, which defaults to a plain LOADING text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.LoadingContainer;

public class LoadingContainer : ComponentBase
{
    [Parameter]
    public bool IsLoaded { get; set; }

    [Parameter]
    [EditorRequired]
    public RenderFragment Content { get; set; }

    [Parameter]
    public RenderFragment LoadingContentTemplate { get; set; } = loadingBuilder =>
    {
        loadingBuilder.AddMarkupContent(2, "<div>LOADING</div>");
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The branches use different sequence numbers (0 and 1), so the renderer treats loaded and
        // loading output as separate content rather than diffing one into the other.
        if (IsLoaded)
        {
            builder.AddContent(0, Content);
            return;
        }

        builder.AddContent(1, LoadingContentTemplate);
    }
}
