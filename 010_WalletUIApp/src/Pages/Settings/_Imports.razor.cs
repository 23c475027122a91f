using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Wallet.UI.App;
using Wallet.UI.App.Pages.Wallets;
using Wallet.UI.App.Pages.Settings;
using Wallet.UI.Components.Base;
using Wallet.UI.Components.Base.Models;
using Wallet.UI.Components.Base.Models.Content;

namespace Wallet.UI.App.Pages.Settings;

/// <summary>
/// Placeholder type generated for the folder's import file; the using directives above are what the
/// Razor pages in this namespace pick up.
/// </summary>
public class _Imports
{
    /// <summary>
    /// Empty on purpose, because the import file produces no output of its own.
    /// </summary>
    protected void Execute()
    {
    }
}
