namespace Wallet.UI.Components.Label;

/// <summary>
/// Kind of a Label; its lower-cased name picks the CSS class "label-" + name.
/// </summary>
public enum LabelTypes
{
    Basic,
    DangerModerate,
    Error,
    Information,
    Negative,
    Note,
    Positive,
    Primary,
    Success,
    Warning
}
