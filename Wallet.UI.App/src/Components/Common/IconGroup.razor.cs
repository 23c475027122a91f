using Microsoft.AspNetCore.Components;

namespace Wallet.UI.App.Components.Common;

public partial class IconGroup : ComponentBase
{
    [Parameter]
    public string FirstIcon { get; set; }

    [Parameter]
    public string SecondIcon { get; set; }

    private bool IsSingleIcon = true;

    protected override Task OnParametersSetAsync()
    {
        // Follows SecondIcon on every parameter set, so clearing it returns to one icon.
        if (!string.IsNullOrWhiteSpace(SecondIcon))
        {
            IsSingleIcon = false;
        }
        else
        {
            IsSingleIcon = true;
        }

        return base.OnParametersSetAsync();
    }
}
