/*
 * Renders a popup panel anchored to the bottom of its frame, with header, body and footer slots,
 * but only while IsVisible is set. A parent holds a reference to the component and calls Show to
 * open it. The close button in the header runs OnCloseClick, which hides the panel and then raises
 * OnClosed if the parent supplied one. The height defaults to 95vh, and MinHeight adds a
 * min-height rule only when it is given.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Diagnostics.CodeAnalysis;

namespace Wallet.UI.Components.Popup;

public class Popup : ComponentBase
{
    [Parameter]
    public RenderFragment Header { get; set; }

    [Parameter]
    public RenderFragment Body { get; set; }

    [Parameter]
    public RenderFragment Footer { get; set; }

    [Parameter]
    public string? Height { get; set; }

    [Parameter]
    public string? MinHeight { get; set; }

    /// <summary>
    /// Changes only through Show and Hide, and BuildRenderTree emits nothing while it is false.
    /// </summary>
    public bool IsVisible { get; private set; }
    [Parameter]
    public EventCallback? OnClosed { get; set; }



    public void Show()
    {
        IsVisible = true;
        // Requests a render, so the panel appears as soon as the flag flips.
        StateHasChanged();
    }

    public void Hide()
    {
        // Only clears the flag and requests no render; when reached through OnCloseClick, the
        // render that follows the click event shows the change.
        IsVisible = false;
    }

    private async Task OnCloseClick()
    {
        Hide();

        // OnClosed is a nullable EventCallback, so an unset parameter stays null and the callback
        // is skipped.
        if (!OnClosed.HasValue)
            return;

        await OnClosed.Value.InvokeAsync();
    }


    protected override async Task OnInitializedAsync()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (IsVisible)
        {
            // Example: a null Height gives 95vh; MinHeight "300px" yields "min-height: 300px;",
            // while an empty MinHeight adds no rule.
            var height = string.IsNullOrEmpty(Height) ? "95vh" : Height;
            var minHeight = string.IsNullOrEmpty(MinHeight) ? string.Empty : $"min-height: {MinHeight};";
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "popup-frame");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "style", $"position: absolute; width: 100%; bottom: 0; \r\n            height: {height};\r\n            {minHeight}");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "popup flex-column-12");
            __builder.AddAttribute(6, "style", "white-space: normal;");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "d-flex align-items-center position-sticky");
            __builder.AddAttribute(9, "style", "padding: 16px 16px 12px; top: 0; z-index: 9999; background: #0d0d0d;");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "flex-grow-1 font-18");
            __builder.AddContent(12, this.Header);
            __builder.CloseElement();
            __builder.AddMarkupContent(13, "\r\n                    ");
            __builder.OpenElement(14, "a");
            // The close link in the sticky header sends clicks to OnCloseClick.
            __builder.AddAttribute(15, "onclick", new Func<Task>(OnCloseClick));
            __builder.AddAttribute(16, "style", "background-color: #272727; border-radius: 50%;");
            __builder.AddMarkupContent(17, "<i class=\"d-block icon icon-32 icon-close\"></i>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(18, "\r\n                ");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "popup-body");
            __builder.AddContent(21, this.Body);
            __builder.CloseElement();
            __builder.AddMarkupContent(22, "\r\n                ");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "popup-footer");
            __builder.AddContent(25, this.Footer);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
