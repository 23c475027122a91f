namespace Wallet.UI.Core.Services;

/// <summary>
/// Hands text to the platform's share sheet.
/// </summary>
public interface IShareService
{
    Task ShareTextAsync(string title, string text);
}
