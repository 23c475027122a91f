/*
 * Emits a fixed block of spinner markup while Visible is true and nothing when it is false, so
 * toggling the parameter adds or removes the loader.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.PageLoader;

public class PageLoader : ComponentBase
{
    [Parameter]
    public bool Visible { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Visible)
        {
            builder.AddMarkupContent(0, "<div class=\"loader\" b-u9nopgd2up><div b-u9nopgd2up><div class=\"spinner-border text-primary\" role=\"status\" b-u9nopgd2up></div></div></div>");
        }
    }
}
