/*
 * Authorized page for the route /events/{Wallet}/{Id} that loads an event's transaction details
 * into its model, marks itself loaded and re-renders, and lets the user share the event Id as
 * text.
 */
using System.Threading.Tasks;
using ZenriTro.Application.Dtos.Events;
using ZenriTro.Application.Dtos;
using Wallet.UI.App.Models.Events;
using Wallet.UI.Core.Services;
using ZenriTro.Application.Services.Events;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Wallet.UI.App.Layout;
using System;

namespace Wallet.UI.App.Pages.Events;

[Authorize]
[Route("/events/{Wallet}/{Id}")]
[Layout(typeof(LayoutWithFixedFooter))]
public partial class Details : PageBase<EventDetailsModel>
{
    /// <summary>
    /// Stays false until the fetched transaction has been applied to Model.
    /// </summary>
    private bool isLoaded;
    
    [Parameter]
    public string Id { get; set; }
    
    [Parameter]
    public string Wallet { get; set; }
    
    [Inject]
    private IEventsService _eventsService {get;set;}
    [Inject]
    private IShareService _shareService {get;set;}
    
    protected override async ValueTask OnPageInitializedAsync()
    {
        var transaction = await _eventsService.GetTransactionInfo(Id, Wallet);
        Model.Update(transaction, Wallet);
        isLoaded = true;
        // Requests a re-render so the view picks up isLoaded and the updated Model after the
        // awaited fetch.
        StateHasChanged();
    }

    private async Task ShareClickAsync()
    {
        // Shares only the raw Id string, titled "Share event".
        await _shareService
            .ShareTextAsync("Share event", Id);
    }
}
