namespace Wallet.UI.Core.Services;

/// <summary>
/// Asks the user to confirm an action; true means the ok button was chosen.
/// </summary>
public interface INotificationService
{
    Task<bool> Confirm(string title, string message, string okText, string cancelText);
}
