/*
 * Renders one copyable row: the description text in a growing div, the value through
 * SeparatedText, and a copy icon link whose click sends Value to the injected clipboard service.
 * It only shows and copies its two parameters and keeps no other state.
 */
using Wallet.UI.Components.SeparatedText;
using Wallet.UI.Core.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Wallet.UI.App.Pages.Trustlines.Components;

public class TrustlineCopyContent : ComponentBase
{
    [Inject] private IClipboardService _clipboard { get; set; } = null!;

    [Parameter] public string? Description { get; set; }
    [Parameter] public string? Value { get; set; }

    protected async Task CopyClick()
    {
        await _clipboard.CopyToAsync(Value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex-fill");
        builder.AddContent(2, Description);
        builder.CloseElement();

        builder.OpenComponent<SeparatedText>(4);
        builder.AddComponentParameter(5, "Value", Value);
        builder.CloseComponent();

        builder.OpenElement(7, "a");
        builder.AddAttribute(8, "href", "javascript: void;");
        builder.AddAttribute(9, "class", "icon icon-24 icon-copy bg-center");
        // The callback is created with this component as its receiver, so Blazor re-renders this
        // component once the copy task completes.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyClick));
        builder.CloseElement();
    }
}
