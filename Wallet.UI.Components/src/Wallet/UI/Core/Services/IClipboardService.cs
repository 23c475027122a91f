namespace Wallet.UI.Core.Services;

/// <summary>
/// Copies text to and reads text from the system clipboard.
/// </summary>
public interface IClipboardService
{
    Task CopyToAsync(string text);

    /// <summary>
    /// notify: whether the user is told that the text was copied.
    /// </summary>
    Task CopyToAsync(string text, bool notify);

    Task<string> PasteFromAsync();
}
