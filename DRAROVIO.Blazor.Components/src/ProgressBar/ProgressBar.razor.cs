/*
 * Draws a progress bar as two nested divs. The inner div's CSS width is Value percent, with an
 * eased transition. Value is clamped to 0–100 when it is assigned, and a real change raises the
 * inherited render flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DRAROVIO.Blazor.Components.Core;

namespace DRAROVIO.Blazor.Components.ProgressBar;

public class ProgressBar : UIComponentBase {
    /// <summary>
    /// Added with no value to both divs, the way Blazor CSS isolation marks elements, so this
    /// component's scoped styles match them.
    /// </summary>
    private const string ScopeAttribute = "b-msxq86elnn";

    private int _value;

    [Parameter]
    public int Value {
        get => _value;

        set {
            var actualValue = 0;

            // Clamp the value: -5 becomes 0, 150 becomes 100, and 42 stays 42.
            if (value < 0)
                actualValue = 0;
            else if (value > 100)
                actualValue = 100;
            else
                actualValue = value;

            // The check runs after clamping, so setting 120 while the value is already 100 raises
            // no flag.
            if (_value != actualValue) {
                _shouldRender = true;
                _value = actualValue;
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        // When hidden, no markup is emitted at all.
        if (!Visible)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "v2-progress-bar");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "v2-progress-bar-inner");
        // A value of 42 yields "width: 42%", and the transition animates between widths.
        builder.AddAttribute(5, "style", "width: " + Value.ToString() + "%; transition: width .5s cubic-bezier(.22,1,.36,1);");
        builder.AddAttribute(6, ScopeAttribute);
        builder.CloseElement();

        builder.CloseElement();
    }
}
