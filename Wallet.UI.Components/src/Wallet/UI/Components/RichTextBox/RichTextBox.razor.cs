/*
 * Shows a read-only textarea preview of Value that opens a Popup for viewing and editing when
 * clicked. The popup's textarea is bound to Value through its change event, and the Value setter
 * raises ValueChanged for every real change. ShowPopup relies on two references captured during
 * rendering: the Popup component and the popup's textarea, which it focuses after opening. An
 * optional Copy button in the popup footer copies the current Value to the clipboard.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.Components.Popup;
using Wallet.UI.Core.Services;

namespace Wallet.UI.Components.RichTextBox;

public class RichTextBox : ComponentBase
{
    private string _value;

    /// <summary>
    /// Captured from the rendered Popup after the first render, which happens before any click can
    /// reach ShowPopup.
    /// </summary>
    private Popup.Popup popupRef;
    private ElementReference popupTextareaRef;
    [Inject]
    private IClipboardService _clipboard { get; set; }

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public bool Visible { get; set; } = true;

    [Parameter]
    public string? Value
    {
        get => _value;
        set
        {
            // Equal values return early, so the binder echoing the current text raises nothing.
            if (value == _value)
                return;

            _value = value;
            if (ValueChanged.HasDelegate)
            {
                // The call is not awaited, and a change that comes from the parent is also
                // reported back to it.
                ValueChanged.InvokeAsync(_value);
            }
        }
    }

    [Parameter]
    public string? Placeholder { get; set; }

    [Parameter]
    public string? Label { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public bool IsValid { get; set; } = true;
    
    [Parameter]
    public bool ShowCopyButton { get; set; }


    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    private async Task ShowPopup()
    {
        popupRef.Show();
        // The one-millisecond delay yields, so the popup can render and capture popupTextareaRef
        // before focus is requested.
        await Task.Delay(1);
        await popupTextareaRef.FocusAsync();
    }

    private async Task CopyAsync()
    {
        await _clipboard.CopyToAsync(Value);
    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Visible)
        {
            // The copy button takes room in the footer, so the textarea is shorter. At a
            // 900px-tall viewport, 90vh is 810px, which gives 625px with the button and 724px
            // without it.
            var height = ShowCopyButton ? "calc(-185px + 90vh)" : "calc(-86px + 90vh)";
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", this.Class);
            __builder.AddAttribute(2, "style", this.Style);
            if (!string.IsNullOrWhiteSpace(this.Label))
            {
                __builder.OpenElement(3, "label");
                __builder.AddAttribute(4, "class", "form-label text-secondary font-12");
                __builder.AddAttribute(5, "for");
                __builder.AddContent(6, this.Label);
                __builder.CloseElement();
            }

            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "input-group");
            {
                __builder.OpenElement(9, "textarea");
                __builder.AddAttribute(10, "class", "form-control font-14");
                // The inline textarea is always read-only, and edits happen only in the popup.
                __builder.AddAttribute(11, "readonly", "readonly");
                __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPopup));
                __builder.AddContent(13, this.Value);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n    ");
            __builder.OpenComponent<Wallet.UI.Components.Popup.Popup>(15);
            __builder.AddAttribute(16, "Header", (RenderFragment)(__builder2 =>
            {
                __builder2.AddContent(17, this.Label);
            }));
            __builder.AddAttribute(18, "Body", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(19, "textarea");
                __builder2.AddAttribute(20, "class", "form-control font-14");
                __builder2.AddAttribute(21, "style", $"max-height: {height}; min-height: {height};");
                // Disabled and ReadOnly apply only to the popup textarea.
                __builder2.AddAttribute(22, "disabled", Disabled);
                __builder2.AddAttribute(23, "readonly", ReadOnly);
                __builder2.AddAttribute(24, "value", BindConverter.FormatValue(this.Value));
                // Writes go through the Value setter when the textarea loses focus after a change,
                // and that setter is what raises ValueChanged.
                __builder2.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, __value => this.Value = __value, this.Value));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.AddElementReferenceCapture(26, __value => this.popupTextareaRef = __value);
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(27, "Footer", (RenderFragment)(__builder2 =>
            {
                if (ShowCopyButton)
                {
                    __builder2.OpenComponent<Wallet.UI.Components.Button.Button>(28);
                    __builder2.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create(this, CopyAsync));
                    __builder2.AddAttribute(30, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.AddContent(31, "Copy");
                    }));

                    __builder2.CloseComponent();
                }
            }));
            // Stores the Popup instance so that ShowPopup can call Show on it.
            __builder.AddComponentReferenceCapture(32, __value => this.popupRef = (Wallet.UI.Components.Popup.Popup)__value);
            __builder.CloseComponent();
        }
    }
}
