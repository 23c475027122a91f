using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DRAROVIO.Blazor.Components;
using Wallet.UI.App;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.BottomSheets;
using Wallet.UI.Components.BreadCrumbs;
using Wallet.UI.Components.Buttons;
using Wallet.UI.Components.ImageButtons;
using Wallet.UI.Components.PageLoader;
using Wallet.UI.Components.Popups.Custom;
using Wallet.UI.Components.TabView;
using Wallet.UI.Components.Wallets;
using Wallet.UI.Components.Wallets.WithQr;

namespace Wallet.UI.App.Pages;

/// <summary>
/// Holds the namespace imports shared by the pages. The class has no behaviour of its own, and
/// Execute does nothing.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }
}
