/*
 * Blazor page routed at /settings/terms, rendered in the padded simple layout, whose
 * initialization does no work.
 */
using Microsoft.AspNetCore.Components;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings;

[Layout(typeof(LayoutSimpleWithPadding))]
[Route("/settings/terms")]
public partial class Terms : PageBase<object>
{
    /// <summary>
    /// Returns an already-completed task, so initialization loads nothing and finishes
    /// synchronously.
    /// </summary>
    protected override ValueTask OnPageInitializedAsync()
    {
        return ValueTask.CompletedTask;
    }
}
