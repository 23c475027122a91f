/*
 * Lists importable trustline tokens page by page, lets the user search them, and turns a chosen
 * token into a trustline transaction for confirmation. LoadData fetches one page for the current
 * query at the skip offset and appends it to Model. The infinite container calls it again through
 * LoadNextData while hasData holds. OnSearch resets the paging state and the list before loading
 * the first page for a new query. Each token renders as an accordion item whose body shows its
 * details and a button that fills the shared command from that token and sends it to the
 * transaction service.
 */
using System.Globalization;
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Trustlines;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.App.Layout;
using Wallet.Storage.Storage;
using Wallet.UI.App.Components.Common;
using Wallet.UI.App.Components.LoadingTemplates;
using Wallet.UI.Components.Accordion;
using Wallet.UI.Components.InfinityContainer;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.RepeatableContent;
using Wallet.UI.Components.SeparatedText;
using Wallet.UI.App.Pages.Trustlines.Components;

namespace Wallet.UI.App.Pages.Trustlines;
[Authorize]
[Layout(typeof(LayoutSimple))]
[Route("/trustlines/import")]
public class Import : PageBase<List<TrustlineImportItemDto>>
{
    [Inject] private ITrustlineService _trustlineService { get; set; }
    [Inject] private ITransactionService _transactionService { get; set; }
    [Inject] private ISessionStorageService _sessionStorageService { get; set; }
    
    
    /// <summary>
    /// searchQuery, skip and take form the paging state. skip counts the items already appended for
    /// searchQuery, and take is the page size requested.
    /// </summary>
    private string searchQuery = string.Empty;
    private int skip = 0;
    private int take = 20;
    /// <summary>
    /// False until the first page arrives. It is passed to the list as IsLoaded.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Starts true so the first scroll request is allowed. After each load it records whether the
    /// last page was full.
    /// </summary>
    private bool hasData = true;

    private TransactionSetTrustlineCommand command = new();
    
    protected override async ValueTask OnPageInitializedAsync()
    {
        await LoadData();
    }

    private async Task LoadData()
    {
        // This copy of the query the request is made for is compared with the field after the
        // await.
        var query = searchQuery;
        List<TrustlineImportItemDto> basicInfos = await _trustlineService.GetAllAsync(searchQuery, skip, take);
        // A page for a query that a search has replaced meanwhile is dropped.
        if (query != searchQuery)
            return;
        // The offset moves by the number of items that actually came back, so the next request
        // starts right after the last item shown.
        skip += basicInfos.Count;
        // A full page means more may follow. With take 20, a page of 20 items keeps scroll loading
        // on, while a page of 13 stops further loads until a new search.
        hasData = basicInfos.Count == take;
        Model.AddRange(basicInfos);
        isLoaded = true;
        // Requests a render so the appended items and the loaded flag appear.
        StateHasChanged();
    }

    private async Task LoadNextData()
    {
        if (hasData)
            await LoadData();
    }

    protected async Task OnSearch(string query)
    {
        skip = 0;
        // No scroll load while the search's first page loads (the shrinking list scrolls).
        hasData = false;
        searchQuery = query;
        // The old results are removed before the load, so items from the previous query are not
        // mixed with the new page.
        Model.Clear();
        await LoadData();
    }

    private async Task OnSetTrustlineClick(TrustlineImportItemDto trustline)
    {
        await ExecuteAsync(async () =>
         {
             // The shared command is refilled from the chosen token, with the token's balance used
             // as the limit. Any command fields not set here keep the values the command already
             // holds.
             command.Issuer = trustline.Issuer;
             command.Token = trustline.Token;
             command.Limit = trustline.Balance;
             var tran = await _transactionService.SetTrustlineAsync(command);
             // The transaction is saved in session storage and also passed along to the confirm
             // page.
             await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
             appNavigation.GoTo("/transaction/confirm", tran);
         });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-round-16");

        builder.OpenComponent<PageHeader>(2);
        builder.AddComponentParameter(3, "Title", "Trustlines");
        builder.AddComponentParameter(4, "Header", "Trustlines");
        builder.AddComponentParameter(5, "ShowBackButton", true);
        builder.AddComponentParameter(6, "ShowSearchButton", true);
        builder.AddComponentParameter(7, "OnSearchQueryChanged", EventCallback.Factory.Create<string>(this, OnSearch));
        builder.CloseComponent();

        // LoadContent calls LoadData again as the container scrolls, until a page comes back short.
        builder.OpenComponent<InfinityContainer>(8);
        builder.AddComponentParameter(9, "Class", "placeholder-grow");
        builder.AddComponentParameter(10, "HeightOffset", "115px");
        // LoadNextData checks hasData first, so once a short page has arrived, scrolling sends no
        // further requests.
        builder.AddComponentParameter(11, "LoadContent", EventCallback.Factory.Create(this, LoadNextData));
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<Accordion>(0);
            container.AddAttribute(1, "ChildContent", (RenderFragment)RenderList);
            container.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderList(RenderTreeBuilder list)
    {
        list.OpenComponent<RepeatableContent<TrustlineImportItemDto>>(0);
        list.AddComponentParameter(1, "Source", Model);
        list.AddComponentParameter(2, "IsLoaded", isLoaded);
        list.AddComponentParameter(3, "Class", "flex-column-12");
        // The template takes a token and returns a fragment that renders it, so RenderItem
        // receives the token of its own row.
        list.AddAttribute(4, "ItemTemplate", (RenderFragment<TrustlineImportItemDto>)(itm => item => RenderItem(item, itm)));
        list.AddAttribute(5, "NoContentTemplate", (RenderFragment)(empty =>
        {
            empty.OpenComponent<NoDataTemplate>(0);
            empty.AddComponentParameter(1, "IconClass", "icon-no-history");
            empty.AddComponentParameter(2, "Text", "No tokens available");
            empty.AddComponentParameter(3, "Description", "Use all the features of the application!");
            empty.CloseComponent();
        }));
        list.AddAttribute(6, "LoadingContentTemplate", (RenderFragment)(loading =>
        {
            loading.OpenComponent<LoadingTemplateListItem>(0);
            loading.CloseComponent();
        }));
        list.CloseComponent();
    }

    private void RenderItem(RenderTreeBuilder item, TrustlineImportItemDto itm)
    {
        item.OpenComponent<AccordionItem>(0);
        item.AddComponentParameter(1, "Class", "w-100");
        item.AddComponentParameter(2, "Expanded", false);
        item.AddAttribute(3, "Header", (RenderFragment)(header =>
        {
            header.OpenComponent<TrustlineHeader>(0);
            // Icon is expected to hold base64 image data. The prefix wraps it into a data URI that
            // the header can show directly.
            header.AddComponentParameter(1, "Icon", "data:image/*;base64," + itm.Icon);
            header.AddComponentParameter(2, "Issuer", itm.Issuer);
            header.AddComponentParameter(3, "Name", itm.Name);
            header.AddComponentParameter(4, "Balance", itm.Balance);
            header.CloseComponent();
        }));
        item.AddAttribute(4, "Body", (RenderFragment)(body => RenderItemBody(body, itm)));
        item.CloseComponent();
    }

    private void RenderItemBody(RenderTreeBuilder body, TrustlineImportItemDto itm)
    {
        body.OpenElement(0, "div");
        body.AddAttribute(1, "class", "separated-detail-box");
        body.AddAttribute(2, "style", "padding: 0;");

        // Each helper call gets its own region, so the helpers can reuse sequence numbers 0 to 4
        // without clashing between rows.
        body.OpenRegion(3);
        AddCopyRow(body, "Issuer", itm.Issuer);
        body.CloseRegion();
        body.OpenRegion(4);
        // Invariant culture fixes the decimal separator, so 1234.5 shows as "1234.5" under any
        // locale rather than "1234,5".
        AddCopyRow(body, "Amount", itm.Balance.ToString(CultureInfo.InvariantCulture));
        body.CloseRegion();
        body.OpenRegion(5);
        AddValueRow(body, "Trustline count", itm.Trustlines);
        body.CloseRegion();
        body.OpenRegion(6);
        AddValueRow(body, "Holders", itm.Holders);
        body.CloseRegion();
        body.OpenRegion(7);
        AddSeparatedRow(body, "Domain", itm.Domain);
        body.CloseRegion();
        body.OpenRegion(8);
        AddSeparatedRow(body, "Twitter", itm.Twitter);
        body.CloseRegion();
        body.OpenRegion(9);
        AddSeparatedRow(body, "XRPL currency code", itm.Token);
        body.CloseRegion();
        body.OpenRegion(10);
        AddValueRow(body, "Verified", itm.Verified);
        body.CloseRegion();
        body.OpenRegion(11);
        AddValueRow(body, "Kyc", itm.Kyc);
        body.CloseRegion();
        body.OpenRegion(12);
        AddValueRow(body, "Created", itm.CreateDate);
        body.CloseRegion();

        body.CloseElement();

        body.OpenElement(13, "div");
        body.AddAttribute(14, "class", "row justify-content-center");
        body.OpenElement(15, "div");
        body.AddAttribute(16, "class", "col-5");
        body.OpenElement(17, "button");
        body.AddAttribute(18, "class", "btn btn-sm w-100");
        body.AddAttribute(19, "style", "background: #2D2D2D;");
        // The lambda captures this row's token, so each button submits the trustline it sits
        // under.
        body.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSetTrustlineClick(itm)));
        body.AddContent(21, "Set trustline");
        body.CloseElement();
        body.CloseElement();
        body.CloseElement();
    }

    /// <summary>
    /// Renders a labelled row through TrustlineCopyContent, inside its own div. It is used for the
    /// issuer and the amount.
    /// </summary>
    private static void AddCopyRow(RenderTreeBuilder builder, string description, string value)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overflow-hidden");
        builder.OpenComponent<TrustlineCopyContent>(2);
        builder.AddComponentParameter(3, "Description", description);
        builder.AddComponentParameter(4, "Value", value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Accepts any value and writes it as text next to the label, so counts, flags and the creation
    /// date share one row layout.
    /// </summary>
    private static void AddValueRow(RenderTreeBuilder builder, string label, object? value)
    {
        builder.OpenElement(0, "div");
        builder.AddMarkupContent(1, $"<div class=\"flex-grow-1\">{label}</div>\n");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "text-end");
        builder.AddContent(4, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Works like AddValueRow, but passes the value as a string to SeparatedText instead of writing
    /// it as text. It is used for the domain, Twitter and currency code rows.
    /// </summary>
    private static void AddSeparatedRow(RenderTreeBuilder builder, string label, string value)
    {
        builder.OpenElement(0, "div");
        builder.AddMarkupContent(1, $"<div class=\"flex-fill\">{label}</div>\n");
        builder.OpenComponent<SeparatedText>(2);
        builder.AddComponentParameter(3, "Value", value);
        builder.CloseComponent();
        builder.CloseElement();
    }
    
}
