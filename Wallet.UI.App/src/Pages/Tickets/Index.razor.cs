/*
 * Shows the signed-in wallet's tickets on a Blazor page whose markup is built by hand in
 * BuildRenderTree. Initialization looks up the current wallet's classic address and asks the
 * ticket service for data. DisposeAsync releases that service. A footer button opens a popup for
 * entering a ticket count, and each row has a Remove button. Both actions build a command and get
 * a prepared transaction from the transaction service. They save it in session storage under the
 * transaction-details key, then navigate to the confirm page with the same transaction.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Services.Tickets;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Wallet;
using Wallet.Storage.Storage;
using Wallet.UI.App.Components.Common;
using Wallet.UI.App.Components.LoadingTemplates;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Tickets;
using Wallet.UI.Components.NumberBox;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.Popup;
using Wallet.UI.Components.RepeatableContent;

namespace Wallet.UI.App.Pages.Tickets;

/// <summary>
/// The current wallet's tickets. The ticket service fills Model.Tickets and keeps it current from
/// the ledger events; creating and removing tickets go to the confirm page as prepared
/// transactions.
/// </summary>
[Route("/tickets")]
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
public class Index : PageBase<TicketAllModel>
{
    [Inject] private IWalletsService walletsService { get; set; } = null!;

    [Inject] private ITransactionService transactionService { get; set; } = null!;

    [Inject] private ISessionStorageService sessionStorageService { get; set; } = null!;

    /// <summary>
    /// Assigned only in OnPageInitializedAsync. The null! initializer hides the fact that it is
    /// still null if initialization never ran or failed, which is why DisposeAsync uses a
    /// null-conditional call.
    /// </summary>
    private IObservableTicketService ticketService = null!;

    /// <summary>
    /// Filled by the component reference capture while rendering, so it can be used only after the
    /// first render. The click handlers that call Show and Hide can only fire after that.
    /// </summary>
    private Popup createPopup = null!;

    protected override async ValueTask OnPageInitializedAsync()
    {
        string currentWalletAddress = await walletsService.GetCurrentWalletClassicAddress();

        // The service writes into Model.Tickets, whose changes re-render the page through the
        // model.
        ticketService = serviceActivator.GetTicketService(currentWalletAddress, Model.Tickets);
        await ticketService.RequestDataAsync();
    }

    private void CreateTicketsClick()
    {
        // Clearing before Show makes the popup open with no count, even if one was entered
        // earlier. That also puts the Create button back into its disabled state.
        Model.CreateForm.ClearForm();
        createPopup.Show();
    }

    private async Task CreateSaveClick()
    {
        // Both actions run their work inside the base page's ExecuteAsync instead of awaiting the
        // service calls directly.
        await ExecuteAsync(async () =>
        {
            // Count!.Value relies on the Create button being disabled while Count is null or 0.
            // When this runs, Count holds a number from 1 to 65535. For example, typing 5 sends a
            // command with TicketsCount = 5.
            var command = new TransactionTicketCreateCommand
            {
                TicketsCount = Model.CreateForm.Count!.Value
            };
            var tran = await transactionService.TicketCreateAsync(command);
            // The transaction is written to session storage before navigating. The confirm page
            // can then find it there, and it is also passed along as the navigation argument.
            await sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
            appNavigation.GoTo("./transaction/confirm", tran);
            // Hide is reached only after the transaction is prepared and navigation is requested.
            // If TicketCreateAsync throws, this line is skipped and the popup stays open.
            createPopup.Hide();
        });
    }

    /// <summary>
    /// The ticket value is the sequence number shown in the row that was clicked.
    /// </summary>
    private async Task RemoveClick(uint ticket)
    {
        await ExecuteAsync(async () =>
        {
            var command = new TransactionTicketRemoveCommand
            {
                TicketNumber = ticket
            };
            var tran = await transactionService.TicketRemoveAsync(command);
            await sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
            appNavigation.GoTo("./transaction/confirm", tran);
        });
    }

    public override async ValueTask DisposeAsync()
    {
        ticketService?.Dispose();
        // The ticket service is disposed first, then the base page cleans up.
        await base.DisposeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers mark fixed positions in this code so Blazor can diff renders. Each
        // RenderFragment lambda gets its own builder, which is why the nested fragments start
        // again at 0.
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Tickets");
        builder.AddComponentParameter(2, "Header", "Tickets");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.CloseComponent();

        builder.OpenComponent<RepeatableContent<uint>>(4);
        builder.AddComponentParameter(5, "Source", Model.Tickets.Items);
        builder.AddComponentParameter(6, "IsLoaded", Model.Tickets.IsLoaded);
        builder.AddComponentParameter(7, "Class", "flex-column-12");
        // The outer lambda parameter is the ticket value. The inner parameter, named item, is
        // actually the RenderTreeBuilder that RenderTicket writes into.
        builder.AddAttribute(8, "ItemTemplate", (RenderFragment<uint>)(ticket => item => RenderTicket(item, ticket)));
        builder.AddAttribute(9, "NoContentTemplate", (RenderFragment)(empty =>
        {
            empty.OpenComponent<NoDataTemplate>(0);
            empty.AddComponentParameter(1, "IconClass", "icon-no-information");
            empty.AddComponentParameter(2, "Text", "No tickets");
            empty.AddComponentParameter(3, "Description", "Use all the features of the application!");
            empty.CloseComponent();
        }));
        builder.AddAttribute(10, "LoadingContentTemplate", (RenderFragment)(loading =>
        {
            loading.OpenComponent<LoadingTemplateListItem>(0);
            loading.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Popup>(11);
        builder.AddAttribute(12, "Header", (RenderFragment)(header =>
            header.AddMarkupContent(0, "<h3 class=\"font-18\" style=\"padding-top: 4px;\">Create tickets</h3>")));
        // The method group fits the RenderFragment signature, so the popup body is rendered by
        // RenderCreateForm on each render.
        builder.AddAttribute(13, "Body", (RenderFragment)RenderCreateForm);
        builder.AddAttribute(14, "Footer", (RenderFragment)(footer =>
        {
            footer.OpenElement(0, "button");
            footer.AddAttribute(1, "class", "btn btn-success w-100 btn-ex");
            // Stays disabled until a count is entered.
            footer.AddAttribute(2, "disabled", Model.CreateForm.Count is null or 0);
            footer.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateSaveClick));
            footer.AddContent(4, "Create");
            footer.CloseElement();
        }));
        // This capture is what fills createPopup with the rendered Popup instance.
        builder.AddComponentReferenceCapture(15, value => createPopup = (Popup)value);
        builder.CloseComponent();

        // Renders into the layout's "footer" section.
        builder.OpenComponent<SectionContent>(16);
        builder.AddComponentParameter(17, "SectionName", "footer");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(footerBuilder =>
        {
            footerBuilder.OpenElement(19, "div");
            footerBuilder.AddAttribute(20, "class", "container-fluid");
            footerBuilder.OpenElement(21, "button");
            footerBuilder.AddAttribute(22, "class", "btn btn-success w-100 btn-ex mt-2");
            // This button only opens the popup; nothing is created until Create is pressed inside
            // it.
            footerBuilder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateTicketsClick));
            footerBuilder.AddContent(24, "Create tickets");
            footerBuilder.CloseElement();
            footerBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderTicket(RenderTreeBuilder builder, uint ticket)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex-12 align-items-center box p-round-12");
        builder.AddAttribute(2, "style", "border-radius: 15px;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex-grow-1 flex-column-2");
        builder.AddMarkupContent(5, "<span class=\"font-12 text-secondary\">Ticket sequence</span>");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "font-16");
        // The uint is added as text, so a ticket with sequence 42 is shown as "42".
        builder.AddContent(8, ticket);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(9, "button");
        builder.AddAttribute(10, "class", "btn btn-danger btn-ex");
        // The lambda captures this row's ticket.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveClick(ticket)));
        builder.AddContent(12, "Remove");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCreateForm(RenderTreeBuilder body)
    {
        // Because the type is nullable, an empty box maps to null, and ushort keeps any entered
        // count between 0 and 65535.
        body.OpenComponent<NumberBox<ushort?>>(0);
        body.AddComponentParameter(1, "Label", "Count");
        body.AddComponentParameter(2, "Value", Model.CreateForm.Count);
        // This is two-way binding done by hand: Value passes the current count into the box, and
        // changes come back through SetCount. The callback is created with this page as its
        // receiver, so the page handles the event and re-renders. That re-render updates the
        // Create button's disabled state.
        body.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<ushort?>(this, value => Model.CreateForm.SetCount(value)));
        body.CloseComponent();
    }
}
