/*
 * Renders a text input group with an optional label, start addon, end addon and copy button,
 * inside one outer div. Binding is two-way: the input's onchange binder assigns the Value
 * property, whose setter stores the text and raises ValueChanged, and the value attribute is
 * rendered back from Value.
 */
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Wallet.UI.Core.Services;

namespace Wallet.UI.Components.TextBox;

public class TextBox : ComponentBase
{
    private string _value;

    [Inject]
    public IClipboardService _clipboard { get; set; }

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public string Value
    {
        get => _value;
        set
        {
            // Equal values return early, so assigning the same text again, including null to null,
            // never raises ValueChanged.
            if (value == _value)
            {
                return;
            }

            _value = value;

            if (ValueChanged.HasDelegate)
            {
                // Raised for any real change, whether it came from the input's onchange binder or
                // from the parent setting the parameter.
                ValueChanged.InvokeAsync(_value);
            }
        }
    }

    [Parameter]
    public string Placeholder { get; set; }

    [Parameter]
    public string Label { get; set; }

    [Parameter]
    public RenderFragment StartAddon { get; set; }

    [Parameter]
    public RenderFragment EndAddon { get; set; }

    [Parameter]
    public bool ShowCopyToClipboardButton { get; set; }

    [Parameter]
    public bool ShowStartAddon { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public bool Visible { get; set; } = true;

    [Parameter]
    public bool IsValid { get; set; } = true;

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    private async Task OnCopyToClipboardClick()
    {
        // Wired to the copy icon's click and copies whatever Value currently holds.
        await _clipboard.CopyToAsync(Value, true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Hidden means no markup at all rather than a CSS-hidden element, so the input leaves the
        // DOM.
        if (!Visible)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Class);
        builder.AddAttribute(2, "style", Style);
        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, "class", "form-label text-secondary font-12");
            builder.AddAttribute(5, "for");
            builder.AddContent(6, Label);
            builder.CloseElement();
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "input-group input-group-lg");
        if (ShowStartAddon)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "input-group-text");
            builder.AddContent(11, StartAddon);
            builder.CloseElement();
        }

        builder.OpenElement(12, "input");
        builder.AddAttribute(13, "type", "text");
        // The class "invalid" is appended only when IsValid is false.
        builder.AddAttribute(14, "class", "form-control font-14 " + (IsValid ? string.Empty : "invalid"));
        builder.AddAttribute(15, "placeholder", Placeholder);
        // Blazor renders boolean attributes only when true and omits them when false.
        builder.AddAttribute(16, "disabled", Disabled);
        builder.AddAttribute(17, "readonly", ReadOnly);
        builder.AddAttribute(18, "value", BindConverter.FormatValue(Value));
        // The binder assigns through the Value setter, which in turn notifies the parent.
        builder.AddAttribute(19, "onchange", EventCallback.Factory.CreateBinder(this, newValue => Value = newValue, Value));
        // Tells the renderer that onchange updates the value attribute, so its copy stays in sync
        // with typed text for correct diffing.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n            ");
        // EndAddon is added unwrapped, unlike StartAddon, so the caller supplies its own wrapper
        // element.
        builder.AddContent(21, EndAddon);
        if (ShowCopyToClipboardButton)
        {
            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "class", "input-group-text");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCopyToClipboardClick));
            builder.AddMarkupContent(25, "<i class=\" icon-24 icon-copy\"></i>");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
