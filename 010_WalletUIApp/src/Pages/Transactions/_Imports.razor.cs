namespace Wallet.UI.App.Pages.Transactions;

/// <summary>
/// Holds the folder-wide imports. It has no behaviour of its own.
/// </summary>
public class _Imports
{
    protected void Execute()
    {

    }
}
