/*
 * Shows the current account's trustlines as an expandable, searchable list with edit and remove
 * actions, plus a footer button for adding one. On initialization the page loads the service's
 * observable collection and hooks a re-render to collection changes and to each item. It then
 * wraps the collection in the page model, and only after that does isLoaded take the list off its
 * loading template. Search swaps Model.Items between that collection and a filtered copy. Edit and
 * add go through the modal captured during rendering. Removal checks the balance, asks for
 * confirmation, builds a delete command, stores the resulting transaction details in session
 * storage and navigates to the confirmation page with them.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Snackbar;
using ZenriTro.Application.Services.Trustlines;
using Wallet.UI.App.Models.Trustline;
using Wallet.UI.App.Pages.Trustlines.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.Components.Accordion;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.App.Components.LoadingTemplates;
using Wallet.UI.App.Layout;
using Wallet.UI.Core.Services;
using System.Globalization;
using Wallet.UI.Components.RepeatableContent;
using Wallet.Storage.Storage;
using Wallet.UI.App.Components.Common;
using ZenriTro.Application.Helpers;
using System.Collections.ObjectModel;
using System.Linq;

namespace Wallet.UI.App.Pages.Trustlines;

[Route("/trustlines")]
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
public class Index : PageBase<TrustlineModel>
{
    [Inject] private ITrustlineService _trustlineService { get; set; } = null!;
    [Inject] private ITransactionService _transactionService { get; set; } = null!;
    [Inject] private INotificationService _notificationService { get; set; } = null!;
    [Inject] private ISessionStorageService _sessionStorageService { get; set; } = null!;
    [Inject] private SnackbarService _snackbarService { get; set; } = null!;
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it is set only after the first
    /// render; ShowAddPopup and OnEditClick both depend on it.
    /// </summary>
    private AddTrustlineModal addTrustlineModal = null!;
    private bool isLoaded;
    /// <summary>
    /// The full list from the service; search filters from it and never changes it.
    /// </summary>
    private ObservableCollection<TrustlineItemDto> _data = null!;

    protected override async ValueTask OnPageInitializedAsync()
    {
        await LoadData();

        // The model holds the service's collection itself, so lines it adds or removes later show
        // on the next render; search replaces Model.Items without touching _data.
        Model = new TrustlineModel
        {
            Items = _data
        };
        // Set last, so RepeatableContent leaves its loading template only once Model.Items refers
        // to the loaded data.
        isLoaded = true;
    }

    private async Task LoadData()
    {
        _data = await _trustlineService.GetAllForCurrentAccountAsync();
        // Any add, remove or reset of the collection re-renders the page through
        // DataOnCollectionChanged, which also hooks newly added items.
        _data.CollectionChanged += DataOnCollectionChanged;
        foreach (var trustline in _data)
        {
            // Each item gets a callback that ignores its argument, calls StateHasChanged and
            // returns a completed task, so the item can trigger a page re-render.
            trustline.Attach(f => { StateHasChanged(); return Task.CompletedTask; });
        }
    }

    private void DataOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only NewItems get the per-item hook; the final StateHasChanged runs for every kind of
        // change, including removals where NewItems is null.
        if (e.NewItems != null)
        {
            foreach (var item in e.NewItems)
            {
                if (item is TrustlineItemDto itm)
                    itm.Attach(f => { StateHasChanged(); return Task.CompletedTask; });
            }
        }
        StateHasChanged();
    }

    /// <summary>
    /// Because ToList copies the matches, later changes to _data reach a filtered view only when
    /// the query changes again. For example, the query "usd" matches a Name of "USD", because
    /// matching on Issuer or Name ignores case.
    /// </summary>
    private async Task OnSearch(string query)
    {
        // The filter always reads the full loaded collection, never the previous result. An empty
        // query shows the collection itself again.
        Model.Items = string.IsNullOrEmpty(query) ? _data : _data.Where(x => 
            x.Issuer.Contains(query, StringComparison.InvariantCultureIgnoreCase) || 
            x.Name.Contains(query, StringComparison.InvariantCultureIgnoreCase))
            .ToList();
    }

    private async Task OnEditClick(TrustlineItemDto trustline)
    {
        addTrustlineModal.ShowEdit(trustline);
    }

    private async Task OnCancelClick(TrustlineItemDto trustline)
    {
        // A non-zero balance, positive or negative, stops deletion before any confirmation is
        // asked, and the user gets only a warning snackbar.
        if (trustline.Balance != 0)
        {
            _snackbarService.AddMessage(ZenriTro.Application.Services.Snackbar.SnackMessageType.Warning, "Trustline delete", "Balance must be 0!");
            return;
        }

        // Deletion goes ahead only if the user confirms; a declined dialog leaves everything
        // unchanged.
        if (await _notificationService.Confirm($"Delete trustline?", $"Are you sure you want to delete trustline {trustline.Issuer}_{trustline.Name}", "Delete", "Cancel"))
        {
            await ExecuteAsync(async () =>
            {
                // The command sends CurrencyCode as Token, while the dialog text shows Issuer and
                // Name.
                var command = new TransactionDelTrustlineCommand
                {
                    Issuer = trustline.Issuer,
                    Token = trustline.CurrencyCode
                };
                TransactionDetailsDto tran = await _transactionService.DeleteTrustlineAsync(command);

                // The same details go to session storage under
                // SessionStorageKeys.TransactionDetails and to GoTo with the relative route;
                // navigation starts only after the store completes.
                await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
                appNavigation.GoTo("./transaction/confirm", tran);
            });
        }
    }

    public void ShowAddPopup()
    {
        addTrustlineModal.Show();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Trustlines");
        builder.AddComponentParameter(2, "Header", "Trustlines");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.AddComponentParameter(4, "ShowSearchButton", true);
        // Each query change from the header runs OnSearch, which replaces Model.Items.
        builder.AddComponentParameter(5, "OnSearchQueryChanged", EventCallback.Factory.Create<string>(this, OnSearch));
        builder.CloseComponent();

        builder.OpenComponent<Accordion>(7);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(accordionBuilder =>
        {
            accordionBuilder.OpenComponent<RepeatableContent<TrustlineItemDto>>(9);
            // Model.Items is read on every render, so whichever list search last set, the live
            // collection or a filtered copy, appears on the next render.
            accordionBuilder.AddComponentParameter(10, "Source", Model.Items);
            accordionBuilder.AddComponentParameter(11, "IsLoaded", isLoaded);
            accordionBuilder.AddComponentParameter(12, "Class", "flex-column-12");
            // The item template delegates to BuildTrustlineItem, which uses sequence numbers 14 to
            // 85, so the sibling attributes continue at 86 to keep the numbers distinct.
            accordionBuilder.AddAttribute(13, "ItemTemplate",
                (RenderFragment<TrustlineItemDto>)(itm => itemBuilder => BuildTrustlineItem(itemBuilder, itm)));
            accordionBuilder.AddAttribute(86, "NoContentTemplate", (RenderFragment)(noContentBuilder =>
            {
                noContentBuilder.OpenComponent<NoDataTemplate>(87);
                noContentBuilder.AddComponentParameter(88, "IconClass", "icon-no-history");
                noContentBuilder.AddComponentParameter(89, "Text", "No tokens available");
                noContentBuilder.AddComponentParameter(90, "Description", "Use all the features of the application!");
                noContentBuilder.CloseComponent();
            }));
            accordionBuilder.AddAttribute(91, "LoadingContentTemplate", (RenderFragment)(loadingBuilder =>
            {
                loadingBuilder.OpenComponent<LoadingTemplateListItem>(92);
                loadingBuilder.CloseComponent();
            }));
            accordionBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<AddTrustlineModal>(94);
        builder.AddComponentReferenceCapture(95, value => addTrustlineModal = (AddTrustlineModal)value);
        builder.CloseComponent();

        // This content goes to the section named footer and is rendered by a matching
        // SectionOutlet in the layout, not in this page's own markup.
        builder.OpenComponent<SectionContent>(97);
        builder.AddComponentParameter(98, "SectionName", "footer");
        builder.AddAttribute(99, "ChildContent", (RenderFragment)(footerBuilder =>
        {
            footerBuilder.OpenElement(100, "div");
            footerBuilder.AddAttribute(101, "class", "container-fluid");
            footerBuilder.OpenElement(102, "button");
            footerBuilder.AddAttribute(103, "class", "btn btn-success w-100 btn-ex mt-2");
            footerBuilder.AddAttribute(104, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddPopup));
            footerBuilder.AddContent(105, "Set new trustline");
            footerBuilder.CloseElement();
            footerBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildTrustlineItem(RenderTreeBuilder builder, TrustlineItemDto itm)
    {
        builder.OpenComponent<AccordionItem>(14);
        builder.AddComponentParameter(15, "Class", "w-100");
        builder.AddComponentParameter(16, "Expanded", false);
        builder.AddAttribute(17, "Header", (RenderFragment)(header =>
        {
            header.OpenComponent<TrustlineHeader>(18);
            // Prefixing the base64 data URI header turns the icon into a data URI, so itm.Icon is
            // used as the raw base64 payload.
            header.AddComponentParameter(19, "Icon", "data:image/*;base64," + itm.Icon);
            header.AddComponentParameter(20, "Issuer", itm.Issuer);
            header.AddComponentParameter(21, "Name", itm.Name);
            // The header receives Balance as a double, while the Value row formats the same
            // balance with ValueHelpers.ToDecimalFormat in invariant culture.
            header.AddComponentParameter(22, "Balance", (double)itm.Balance);
            header.CloseComponent();
        }));
        builder.AddAttribute(23, "Body", (RenderFragment)(body =>
        {
            body.OpenElement(24, "div");
            body.AddAttribute(25, "class", "separated-detail-box");
            body.AddAttribute(26, "style", "padding: 0;");
            // Each row helper takes five sequence numbers from its start, so the starts are spaced
            // at least five apart; for example, the row at 70 uses 70 to 74 and the button
            // container begins at 75.
            AddDetailRow(body, 27, "Value",
                ValueHelpers.ToDecimalFormat(itm.Balance).ToString(CultureInfo.InvariantCulture), "text-end");
            AddCopyRow(body, 33, "Issuer", itm.Issuer);
            AddCopyRow(body, 39, "Currency code", itm.CurrencyCode);
            AddDetailRow(body, 45, "Limit", ValueHelpers.ToShortValueString(itm.Limit));
            AddDetailRow(body, 50, "LimitPeer", itm.LimitPeer);
            AddDetailRow(body, 55, "QualityIn", itm.QualityIn);
            AddDetailRow(body, 60, "QualityOut", itm.QualityOut);
            AddDetailRow(body, 65, "No Ripple", itm.NoRipple);
            AddDetailRow(body, 70, "No Ripple Peer", itm.NoRipplePeer);
            body.CloseElement();

            body.OpenElement(75, "div");
            body.AddAttribute(76, "class", "trustline-button-container");
            body.OpenComponent<TrustlineButton>(77);
            // The lambdas capture this item, so each rendered item's buttons act on their own
            // trustline.
            body.AddComponentParameter(78, "OnClick", EventCallback.Factory.Create(this, () => OnEditClick(itm)));
            body.AddAttribute(79, "ChildContent", (RenderFragment)(content => content.AddContent(80, "Edit")));
            body.CloseComponent();
            body.OpenComponent<TrustlineButton>(82);
            body.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create(this, () => OnCancelClick(itm)));
            body.AddAttribute(84, "ChildContent", (RenderFragment)(content => content.AddContent(85, "Remove")));
            body.CloseComponent();
            body.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The label is written as markup, while value goes through AddContent as text, and every label
    /// passed here is a fixed literal. With valueClass null, sequence + 3 is skipped and the inner
    /// div gets no class.
    /// </summary>
    private static void AddDetailRow(RenderTreeBuilder builder, int sequence, string label, object? value, string? valueClass = null)
    {
        builder.OpenElement(sequence, "div");
        builder.AddMarkupContent(sequence + 1, $"<div class=\"flex-grow-1\">{label}</div>");
        builder.OpenElement(sequence + 2, "div");
        if (valueClass != null)
            builder.AddAttribute(sequence + 3, "class", valueClass);
        builder.AddContent(sequence + 4, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Wraps a TrustlineCopyContent in an overflow-hidden div and uses sequence to sequence + 4,
    /// the same span as AddDetailRow.
    /// </summary>
    private static void AddCopyRow(RenderTreeBuilder builder, int sequence, string description, string value)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "overflow-hidden");
        builder.OpenComponent<TrustlineCopyContent>(sequence + 2);
        builder.AddComponentParameter(sequence + 3, "Description", description);
        builder.AddComponentParameter(sequence + 4, "Value", value);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
