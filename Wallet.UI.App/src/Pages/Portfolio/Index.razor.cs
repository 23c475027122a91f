/*
 * Shows the wallet's portfolio tokens as a searchable list that stays current while the page is
 * open. Initialization loads an observable collection from the portfolio service, subscribes to
 * its changes and attaches a rerender callback to every item, then hands that same collection to
 * the model. Items added later get the same callback from the change handler, and any change
 * rerenders. Search swaps the model's list between the full collection and a filtered copy, and
 * the header's add button opens the trustline modal captured in the render tree.
 */
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Specialized;
using ZenriTro.Application.Dtos;
using ZenriTro.Application.Dtos.Portfolio;
using ZenriTro.Application.Helpers;
using ZenriTro.Application.Services.Portfolio;
using Microsoft.JSInterop;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Portfolio;
using Wallet.UI.App.Pages.Trustlines;
using Wallet.UI.Components.FilterBar;
using System.Globalization;
using Wallet.UI.App.Components.Common;
using Wallet.UI.App.Components.LoadingTemplates;


namespace Wallet.UI.App.Pages.Portfolio;

[Authorize]
[Route("/portfolio")]
[Layout(typeof(LayoutWithNavigation))]
public class Index : PageBase<PortfolioAllModel>
{
    [Inject]
    private IPortfolioService _portfolioService { get; set; } = default!;

    /// <summary>
    /// Set by the reference capture at the end of BuildRenderTree; the header's add button calls
    /// Show on it.
    /// </summary>
    private AddTrustlineModal? addTrustlineModal;

    /// <summary>
    /// Kept apart from Model.PortfolioItems, which may point at a filtered copy, while this keeps
    /// every loaded row and the change subscription.
    /// </summary>
    private ObservableCollection<PortfolioItemDto>? _data;

    /// <summary>
    /// Model is assigned only after LoadData finishes, so until then PortfolioItems is null and the
    /// list shows its loading template. It holds the service's collection itself, so rows the
    /// service adds or removes later show on the next render.
    /// </summary>
    protected override async ValueTask OnPageInitializedAsync()
    {
        appNavigation.ClearWithoutLast();
        await LoadData();
        Model = new() { PortfolioItems = _data };
    }

    private async Task LoadData()
    {
        // The change handler is subscribed before the loop, and each item already present gets a
        // callback that ignores its argument and only triggers a rerender.
        _data = await _portfolioService.GetAll(); 
        _data.CollectionChanged += DataOnCollectionChanged;
        foreach (var item in _data)
            item.Attach(f =>
            {
                StateHasChanged();
                return Task.CompletedTask;
            });
    }

    private void DataOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // NewItems is null for changes that add nothing, such as a removal or a reset, so only
        // added rows get a callback, and entries that are not PortfolioItemDto are skipped by the
        // as cast. The rerender below runs for every change, so removals show too.
        if (e.NewItems != null)
            foreach (object? row in e.NewItems)
                (row as PortfolioItemDto)?.Attach(f =>
                {
                    StateHasChanged();
                    return Task.CompletedTask;
                });

        StateHasChanged();
    }

    protected async Task FilterBarCheckChanged(CheckChangeEventArgs args)
    {
    }


    /// <summary>
    /// Filters the full loaded set rather than the current view, so clearing or changing the query
    /// widens results again. An empty query shows the service's collection itself again.
    /// </summary>
    private async Task OnSearch(string query)
    {
        // The filtered result is a List snapshot, so rows the service adds while a query is active
        // stay hidden until the query is cleared. Matching is case-insensitive on issuer or name,
        // e.g. query usd matches a token named USD. If _data is still null the result is null and
        // the list shows its loading state.
        Model.PortfolioItems = string.IsNullOrEmpty(query) ? _data : _data?.Where(x => x.Issuer.Contains(query, StringComparison.InvariantCultureIgnoreCase) ||
                                          x.Name.Contains(query, StringComparison.InvariantCultureIgnoreCase)).ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        __builder.AddComponentParameter(1, "Title", "Portfolio");
        __builder.AddComponentParameter(2, "Header", "Portfolio");
        __builder.AddComponentParameter(3, "ShowBackButton", false);
        __builder.AddComponentParameter(4, "ShowSearchButton", true);
        __builder.AddComponentParameter(5, "OnSearchQueryChanged", EventCallback.Factory.Create<string>(this, OnSearch));
        __builder.AddComponentParameter(6, "ShowAddButton", true);
        __builder.AddComponentParameter(7, "OnAddButtonClick", EventCallback.Factory.Create(this, () => { addTrustlineModal.Show(); }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(8, "\r\n\r\n\r\n");
        __builder.OpenComponent<Wallet.UI.Components.RepeatableContent.RepeatableContent<PortfolioItemDto>>(9);
        // IsLoaded is derived from PortfolioItems being non-null, so an empty list counts as
        // loaded and shows the no-content template instead of the loading one.
        __builder.AddComponentParameter(10, "Source", Model?.PortfolioItems);
        __builder.AddComponentParameter(11, "IsLoaded", Model?.PortfolioItems != null);
        __builder.AddComponentParameter(12, "Class", "flex-column-12");
        __builder.AddAttribute(13, "ItemTemplate", (RenderFragment<PortfolioItemDto>)((PortfolioItemDto itm) => (__builder2) =>
        {
            __builder2.OpenElement(14, "a");
            // The link target joins issuer and token with a dash, e.g. issuer rAbc and token USD
            // give portfolio/rAbc-USD.
            __builder2.AddAttribute(15, "href", "portfolio/" + itm.Issuer + "-" + itm.Token);
            __builder2.AddAttribute(16, "class", "flex-12 align-items-center overflow-hidden box p-round-12");
            __builder2.AddAttribute(17, "style", "border-radius: 15px; text-decoration: none; height: 62px");
            __builder2.AddAttribute(18, "for", itm.Name);
            __builder2.OpenElement(19, "div");
            __builder2.AddAttribute(20, "class", "absolute-vertical-center");
            __builder2.OpenElement(21, "img");
            // Icon must hold base64 image data, since it is placed straight after a data URI
            // prefix.
            __builder2.AddAttribute(22, "src", "data:image/*;base64," + itm.Icon);
            __builder2.AddAttribute(23, "class", "icon-28  icon-round");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(24, "\r\n            ");
            __builder2.OpenElement(25, "div");
            __builder2.AddAttribute(26, "class", "flex-grow-1 overflow-hidden d-flex flex-column");
            __builder2.OpenElement(27, "h3");
            __builder2.AddAttribute(28, "class", "p-0 m-0 text-uppercase font-16");
            __builder2.AddContent(29, itm.Name);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(30, "\r\n                ");
            __builder2.OpenComponent<Wallet.UI.Components.SeparatedText.SeparatedText>(31);
            __builder2.AddComponentParameter(32, "Value", itm.Issuer);
            __builder2.AddComponentParameter(33, "Class", "text-secondary font-12");
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(34, "\r\n            ");
            __builder2.OpenElement(35, "div");
            __builder2.AddAttribute(36, "class", "flex-grow-1 text-end flex-column-4");
            __builder2.OpenElement(37, "h3");
            __builder2.AddAttribute(38, "class", "p-0 m-0 font-16 text-nowrap");
            // Printed with the invariant culture, so the decimal separator is a dot whatever the
            // browser's culture.
            __builder2.AddContent(39, ValueHelpers.ToDecimalFormat(itm.Balance).ToString(CultureInfo.InvariantCulture));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(40, "LoadingContentTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<LoadingTemplateListItem>(41);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(42, "NoContentTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<NoDataTemplate>(43);
            __builder2.AddComponentParameter(44, "IconClass", "icon-no-history");
            __builder2.AddComponentParameter(45, "Text", "No tokens available");
            __builder2.AddComponentParameter(46, "Description", "Use all the features of the application!");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(47, "\r\n\r\n");
        __builder.OpenComponent<AddTrustlineModal>(48);
        // Captured during the first render, so addTrustlineModal is null before then; the add
        // button's lambda can only run once the page has rendered.
        __builder.AddComponentReferenceCapture(49, __value => addTrustlineModal = (AddTrustlineModal)__value);
        __builder.CloseComponent();
    }
}
