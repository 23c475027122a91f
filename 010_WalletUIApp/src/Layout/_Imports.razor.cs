namespace Wallet.UI.App.Layout;

/// <summary>
/// Holds the shared imports of the layout folder.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }
}
