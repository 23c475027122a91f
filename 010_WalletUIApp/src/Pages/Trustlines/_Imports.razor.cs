namespace Wallet.UI.App.Pages.Trustlines;

/// <summary>
/// This class has no members and adds no behaviour to the pages in this folder.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }
}
