/*
 * Base for components whose CssClass, Id and Visible setters raise a shared render flag only when
 * the value really changes. ShouldRender hands that flag to Blazor.
 */
using Microsoft.AspNetCore.Components;

namespace DRAROVIO.Blazor.Components.Core;

public abstract class UIComponentBase : ComponentBase {
    /// <summary>
    /// Protected so that derived setters, such as ProgressBar.Value, can raise the same flag.
    /// </summary>
    protected bool _shouldRender = true;

    private string? _cssClass;
    private string? _id;
    private bool _visible = true;

    [Parameter]
    public string? CssClass {
        get => _cssClass;
        set {
            // Assigning an equal string leaves the flag as it was.
            if (_cssClass != value) {
                _shouldRender = true;
                _cssClass = value;
            }
        }
    }

    [Parameter]
    public string? Id {
        get => _id;
        set {
            if (_id != value) {
                _shouldRender = true;
                _id = value;
            }
        }
    }

    [Parameter]
    public bool Visible {
        get => _visible;

        set {
            if (_visible != value) {
                _shouldRender = true;
                _visible = value;
            }
        }
    }

    protected override bool ShouldRender() {
        return _shouldRender;
    }
}
