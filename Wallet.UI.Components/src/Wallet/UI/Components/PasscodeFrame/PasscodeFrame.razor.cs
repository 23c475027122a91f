using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.PasscodeFrame;

/// <summary>
/// Digit pad for a passcode of Length digits. When the last digit is entered it raises
/// OnValueSetCallback once; the frame then takes no input until the receiver calls ClearAsync.
/// </summary>
public partial class PasscodeFrame
{
    private string _value = string.Empty;
    private bool _showError;

    [Parameter]
    public int Length { get; set; } = 6;

    [Parameter]
    public EventCallback<PasscodeFrameValueSetEventArgs> OnValueSetCallback { get; set; }

    /// <summary>
    /// Empties the frame; showError marks it as rejected until the next digit.
    /// </summary>
    public Task ClearAsync(bool showError = false)
    {
        _value = string.Empty;
        _showError = showError;
        return InvokeAsync(StateHasChanged);
    }

    private async Task OnDigitClick(char digit)
    {
        if (_value.Length >= Length)
            return;

        _showError = false;
        _value += digit;

        if (_value.Length == Length)
            await OnValueSetCallback.InvokeAsync(new PasscodeFrameValueSetEventArgs(this, _value));
    }

    private void OnDeleteClick()
    {
        if (_value.Length > 0 && _value.Length < Length)
            _value = _value[..^1];
    }
}
