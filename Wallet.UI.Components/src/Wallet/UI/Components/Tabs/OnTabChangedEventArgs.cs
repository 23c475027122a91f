/*
 * Carries the id of the tab that became active when a tab change is reported.
 */
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Tabs;

public sealed class OnTabChangedEventArgs
{
    public string ActiveTabId { get; set; }
}
