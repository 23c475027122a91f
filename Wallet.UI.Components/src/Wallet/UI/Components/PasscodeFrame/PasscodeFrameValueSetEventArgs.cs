namespace Wallet.UI.Components.PasscodeFrame;

/// <summary>
/// Raised when all digits of a PasscodeFrame are entered; Sender clears the frame.
/// </summary>
public sealed class PasscodeFrameValueSetEventArgs
{
    public PasscodeFrameValueSetEventArgs(PasscodeFrame sender, string value)
    {
        Sender = sender;
        Value = value;
    }

    public PasscodeFrame Sender { get; }

    public string Value { get; }
}
