/*
 * Parameter-only code-behind for an empty-state view, taking a text, description and icon class.
 */
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.App.Components.Common;

public partial class NoDataTemplate : ComponentBase
{
    [Parameter]
    public string Text { get; set; }

    [Parameter]
    public string Description { get; set; }

    [Parameter]
    public string IconClass { get; set; }
}
