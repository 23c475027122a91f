namespace Wallet.UI.App;

/// <summary>
/// Root component of the app.
/// </summary>
public sealed class Root
{
}
