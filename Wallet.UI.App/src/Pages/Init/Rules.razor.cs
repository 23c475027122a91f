/*
 * Backs the rules wizard page, which moves to the next step only while IsChecked is set and then
 * sends the user to password setup.
 */
using ZenriTro.Application.Enums;
using Microsoft.AspNetCore.Components;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.Wizard;

namespace Wallet.UI.App.Pages.Init;

[Route("/rules")]
[Layout(typeof(LayoutWithFixedFooter))]
public partial class Rules : PageBase<object>
{
    [Inject] private NavigationManager navManager { get; set; }
    private Wizard _wizardRef;
    private bool IsChecked { get; set; } = false;
    private bool IsTermsChecked { get; set; } = false;
    /// <summary>
    /// Reads _wizardRef, so it can be used only after the wizard has rendered and the reference is
    /// assigned.
    /// </summary>
    private Boolean IsFirstStep => _wizardRef.GetCurrentStepInfo().IsFirst;
    private Boolean IsLastStep => _wizardRef.GetCurrentStepInfo().IsLast;

    public Rules()
    {
        this.pageFlags = PageFlags.NotAffectedByCheckInit;
    }

    protected override async ValueTask OnPageInitializedAsync()
    {
    }

    protected async Task OnNextClickAsync()
    {
        if (IsChecked)
        {
            _wizardRef.MoveNext();
        }
        // Resetting on every click makes the user tick again before each later step.
        IsChecked = false;
    }

    protected async Task OnStartClickAsync()
    {
        navManager.NavigateTo("/init/set-password");
    }
}
