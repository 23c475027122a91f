/*
 * Shows only a full-page loader and, after rendering, asks the deep-link service to carry out the
 * current link; any exception from that call ends in an error snackbar and a return to the root
 * page.
 */
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.DeepLinks;
using ZenriTro.Application.Services.Snackbar;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using Wallet.UI.Components.PageLoader;

namespace Wallet.UI.App.Pages;

/// <summary>
/// Page for deeplink
/// </summary>
[Route("/deeplink")]
public class DeepLink : ComponentBase
{
    #region Members

    [Inject]
    private DeepLinkService deepLinkService { get; set; }

    [Inject]
    private SnackbarService snackbarService { get; set; }
    
    [Inject]
    private IAppNavigationService appNavigationService { get; set; }

    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageLoader>(0);
        // Visible is fixed at true, so the loader stays up for as long as this page is shown.
        builder.AddComponentParameter(1, "Visible", true);
        builder.CloseComponent();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        try
        {
            await deepLinkService.Invoke();
        }
        catch (Exception)
        {
            // The snackbar carries a fixed text instead of the exception message.
            snackbarService.AddMessage(SnackMessageType.Error, "Error", "Something went wrong");
            appNavigationService.GoTo("/");
        }
    }
}
