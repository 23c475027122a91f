using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Wallet.UI.Components;

namespace Wallet.UI.Components;

/// <summary>
/// Holds only an empty Execute method; the using directives above bring the namespaces into scope.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }
}
