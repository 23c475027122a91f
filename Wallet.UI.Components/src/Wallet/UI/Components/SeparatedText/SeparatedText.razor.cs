using System.Net;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.SeparatedText;

/// <summary>
/// Shows a text value in two inline parts: everything except the last LastCharacterCount characters,
/// then those last characters.
/// </summary>
public class SeparatedText : ComponentBase
{
    private bool shouldRender = true;

    private MarkupString left;
    private MarkupString right;
    private bool showRightPart;

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Value { get; set; }

    [Parameter]
    public int LastCharacterCount { get; set; } = 5;

    protected override async Task OnParametersSetAsync()
    {
        // A null, empty or whitespace-only value renders nothing, and left and right keep their
        // earlier contents.
        if (string.IsNullOrWhiteSpace(Value))
        {
            showRightPart = false;
            return;
        }

        // A value no longer than the tail count is shown whole in the left part. The count is
        // expected to be positive.
        if (Value.Length <= LastCharacterCount)
        {
            left = new MarkupString(WebUtility.HtmlEncode(Value));
            showRightPart = false;
        }
        else
        {
            // A space next to the split point would sit at the edge of an inline element, where
            // HTML can collapse it. Emitting a non-breaking space keeps the gap visible. Example:
            // "abc defgh" with 5 gives left "abc " plus &nbsp; and right "defgh".
            var startSpaceHtml = Value[^(LastCharacterCount + 1)] == ' ' ? "&nbsp;" : string.Empty;
            var endSpaceHtml = Value[^LastCharacterCount] == ' ' ? "&nbsp;" : string.Empty;

            // Both parts are HTML-encoded before being wrapped as markup, so the only raw markup
            // is the added &nbsp;.
            left = new MarkupString(WebUtility.HtmlEncode(Value[..^LastCharacterCount]) + startSpaceHtml);
            right = new MarkupString(endSpaceHtml + WebUtility.HtmlEncode(Value[^LastCharacterCount..]));
            showRightPart = true;
        }

        await base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrWhiteSpace(Value))
        {
            builder.OpenElement(0, "i");
            builder.AddAttribute(1, "class", "separated-text " + Class);
            builder.OpenElement(2, "i");
            builder.AddContent(3, left);
            builder.CloseElement();
            if (showRightPart)
            {
                builder.OpenElement(4, "i");
                builder.AddContent(5, right);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
