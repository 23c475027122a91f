/*
 * WizardItem holds one step's name, styling and content and registers itself with the cascading
 * Wizard on initialization. It renders nothing itself; the Wizard shows its content when it is the
 * current step. WizardStepInfo describes a step's position relative to the active index.
 */
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Wizard;

public class WizardItem : ComponentBase
{
    [CascadingParameter]
    private Wizard _wizardContainer { get; set; }

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string Name { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override async Task OnInitializedAsync()
    {
        _wizardContainer.RegisterStep(this);
    }
}

public sealed class WizardStepInfo
{
    public WizardStepInfo(int index, int activeIndex, int total)
    {
        Index = index;
        // Example: index 2, activeIndex 1, total 3 gives IsCurrent false, IsCompleted false,
        // IsFirst false, IsLast true.
        IsCurrent = index == activeIndex;
        IsCompleted = activeIndex > index;
        IsFirst = index == 0;
        IsLast = index == total - 1;
    }

    public int Index { get; set; }
    public bool IsCurrent { get; set; }
    public bool IsCompleted { get; set; }
    public bool IsFirst { get; set; }
    public bool IsLast { get; set; }
}
