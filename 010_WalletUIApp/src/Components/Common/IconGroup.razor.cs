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
        // Once set, IsSingleIcon never returns to true, even if SecondIcon is cleared later.
        if (!string.IsNullOrWhiteSpace(SecondIcon))
        {
            IsSingleIcon = false;
        }

        return base.OnParametersSetAsync();
    }
}
