/*
 * Two-way bound toggle whose Value setter notifies ValueChanged only on real changes, both for
 * parent assignments and for input change events.
 */
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Switcher;

public partial class Switcher
{
    private bool _value;

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public bool Value
    {
        get => _value;
        set
        {
            // Skipping equal values keeps a parent that passes the same bound value again from
            // raising ValueChanged again.
            if (_value == value)
                return;
            _value = value;
            if (ValueChanged.HasDelegate)
            {
                ValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public string Label { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    protected async Task OnChange(ChangeEventArgs args)
    {
        Value = (bool)args.Value;
    }
}
