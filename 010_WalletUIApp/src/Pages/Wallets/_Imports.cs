namespace Wallet.UI.App.Pages.Wallets;

/// <summary>
/// Holds only an empty Execute method; nothing here runs.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
        
    }
}
