#pragma warning disable 1591

namespace Wallet.UI.App.Pages.Settings.Account
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
#pragma warning restore 1591
