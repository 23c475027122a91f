namespace Wallet.UI.App;
/// <summary>
/// Empty type with a no-op Execute method.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }
}
