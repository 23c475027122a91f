/*
 * Shows a completed transaction's result by reading it from session storage into Model when the
 * page initializes, and sends the user back to the app's root path on BackClick.
 */
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Transactions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Sections;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.Button;

namespace Wallet.UI.App.Pages.Transactions;

[Layout(typeof(LayoutWithFixedFooter))]
[Route("/transaction/complete")]
public partial class Complete : PageBase<TransactionResultDto>
{
    [Inject] private ISessionStorageService _sessionStorageService { get; set; }

    protected override async ValueTask OnPageInitializedAsync()
    {
        // The page only reads this entry and never writes it, so an earlier step must have stored
        // it under this key.
        Model = await _sessionStorageService.GetAsync<TransactionResultDto>(SessionStorageKeys.TransactionResult);
    }

    private void BackClick()
    {
        // Relative path "./" leads to the root page.
        appNavigation.GoTo("./");
    }
}
