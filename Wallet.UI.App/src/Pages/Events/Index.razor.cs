/*
 * Builds the events page in code with RenderTreeBuilder: a header with a search button, an
 * InfinityContainer, and inside it one heading and row list per event group. The page fills Model
 * from the events service at start, adds pages through LoadNext and single events through
 * OnNewTransaction, and each render reads Model.Groups and Model.IsLoaded. The handler is added to
 * the service's OnNewTransaction event in OnPageInitializedAsync and removed in DisposeAsync, so
 * both must stay paired.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZenriTro.Application.Dtos.Events;
using ZenriTro.Application.Services.Events;
using Wallet.UI.App.Components.Common;
using Wallet.UI.App.Components.LoadingTemplates;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Events;
using Wallet.UI.Components.InfinityContainer;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.RepeatableContent;
using Wallet.UI.Components.SeparatedText;

namespace Wallet.UI.App.Pages.Events;

/// <summary>
/// The current wallet's events grouped by day, newest first. Older rows load as the list scrolls
/// to its end; a transaction that arrives on the ledger stream is added to its day at once.
/// </summary>
[Authorize]
[Route("/events")]
[Layout(typeof(LayoutWithNavigation))]
public class Index : PageBase<EventsAllModel>
{
    /// <summary>
    /// Set by the framework's injection before initialization runs, so default! only quiets the
    /// nullable warning.
    /// </summary>
    [Inject] private IEventsService _eventsService { get; set; } = default!;

    protected override async ValueTask OnPageInitializedAsync()
    {
        // A navigation tab, so the page has no back target.
        appNavigation.ClearWithoutLast();
        Model.InitModel(await _eventsService.GetAll());
        // Subscribed after the first page is in the model, so InitModel cannot replace a
        // transaction that arrived meanwhile.
        _eventsService.OnNewTransaction += OnNewTransaction;
    }

    private async Task LoadNext()
    {
        // No offset or cursor is passed, so the service keeps track of which rows come next.
        Model.AddEvents(await _eventsService.GetNext());
        StateHasChanged();
    }

    /// <summary>
    /// Signature matches the service's OnNewTransaction event, which awaits a Task per handler.
    /// </summary>
    private async Task OnNewTransaction(EventItemDto tx)
    {
        await Model.AddEvent(tx);
        // The event can be raised outside the component's dispatcher, so StateHasChanged is run
        // through InvokeAsync rather than called directly.
        await InvokeAsync(StateHasChanged);
    }

    private void OnSearch(string query)
    {
        // The query goes to the model unchanged; the page holds no search state of its own.
        Model.OnSearch(query);
    }

    public override async ValueTask DisposeAsync()
    {
        // Removing the handler before base disposal stops the service from updating this page's
        // model once it is gone.
        _eventsService.OnNewTransaction -= OnNewTransaction;
        await base.DisposeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Events");
        builder.AddComponentParameter(2, "Header", "Events");
        builder.AddComponentParameter(3, "ShowBackButton", false);
        builder.AddComponentParameter(4, "ShowSearchButton", true);
        // Each query change from the header reaches OnSearch through this callback.
        builder.AddComponentParameter(5, "OnSearchQueryChanged", EventCallback.Factory.Create<string>(this, OnSearch));
        builder.CloseComponent();

        // LoadContent asks the service for the next rows when the list is scrolled to its end.
        builder.OpenComponent<InfinityContainer>(6);
        builder.AddComponentParameter(7, "HeightOffset", "150px");
        builder.AddComponentParameter(8, "LoadContent", EventCallback.Factory.Create(this, LoadNext));
        // The RenderGroups method group fits the RenderFragment delegate, so the groups render as
        // the container's child content.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderGroups);
        builder.CloseComponent();
    }

    private void RenderGroups(RenderTreeBuilder list)
    {
        list.OpenComponent<RepeatableContent<EventGroupModel>>(0);
        list.AddComponentParameter(1, "Source", Model.Groups);
        list.AddComponentParameter(2, "IsLoaded", Model.IsLoaded);
        list.AddComponentParameter(3, "Class", "flex-column-12");
        // Adapts RenderGroup's builder-then-group parameters to the group => builder shape that
        // RenderFragment<T> expects.
        list.AddAttribute(4, "ItemTemplate", (RenderFragment<EventGroupModel>)(group => item => RenderGroup(item, group)));
        list.AddAttribute(5, "NoContentTemplate", (RenderFragment)(empty =>
        {
            // Shown instead of items when the source has no groups.
            empty.OpenComponent<NoDataTemplate>(0);
            empty.AddComponentParameter(1, "IconClass", "icon-no-history");
            empty.AddComponentParameter(2, "Text", "No events");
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

    private void RenderGroup(RenderTreeBuilder builder, EventGroupModel group)
    {
        builder.OpenElement(0, "h2");
        builder.AddAttribute(1, "class", "pt-2 pb-1 text-secondary");
        builder.AddContent(2, group.Name);
        builder.CloseElement();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex-column-12");
        // Rows are added to the same builder as the heading, so their frames belong to this
        // group's fragment.
        foreach (var itm in group.Items)
        {
            RenderEvent(builder, itm);
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Each row is keyed by its event, so its IconGroup stays with it when newer events are put
    /// in front.
    /// </summary>
    private void RenderEvent(RenderTreeBuilder builder, EventItemDto itm)
    {
        // Sequence numbers continue from RenderGroup's 0 to 4, so every frame in a group fragment
        // has its own number for the diff.
        builder.OpenElement(5, "a");
        builder.SetKey(itm);
        // Matches the /events/{Wallet}/{Id} route of the details page, which receives the account
        // as Wallet and the hash as Id.
        builder.AddAttribute(6, "href", "events/" + itm.Account + "/" + itm.Hash);
        builder.AddAttribute(7, "class", "flex-12 align-items-center overflow-hidden box p-round-12");
        builder.AddAttribute(8, "style", "border-radius: 15px; text-decoration: none;");

        builder.OpenComponent<IconGroup>(9);
        builder.AddComponentParameter(10, "FirstIcon", itm.FirstIcon);
        builder.AddComponentParameter(11, "SecondIcon", itm.SecondIcon);
        builder.CloseComponent();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "flex-grow-1 overflow-hidden d-flex flex-column");
        builder.OpenElement(14, "h3");
        builder.AddAttribute(15, "class", "p-0 m-0 font-16 text-capitalize");
        builder.AddContent(16, itm.TxType);
        builder.CloseElement();
        builder.OpenComponent<SeparatedText>(17);
        builder.AddComponentParameter(18, "Value", itm.Header);
        builder.AddComponentParameter(19, "Class", "text-secondary font-12");
        builder.CloseComponent();
        // A failed transaction also shows its result text in the negative style under the header.
        if (!itm.IsSuccess)
        {
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "font-12 text-negative");
            builder.AddContent(22, itm.TxResult);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "text-end flex-column-4");
        // Each amount line is rendered only when its value is present; a null style concatenates
        // as an empty string and just leaves a trailing space in the class.
        if (itm.ValueFirst != null)
        {
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "font-14 text-nowrap " + itm.ValueFirstStyle);
            builder.AddContent(27, itm.ValueFirst);
            builder.CloseElement();
        }
        if (itm.ValueSecond != null)
        {
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "font-14 text-nowrap " + itm.ValueSecondStyle);
            builder.AddContent(30, itm.ValueSecond);
            builder.CloseElement();
        }
        // The time is always rendered, so the right column is never empty even when both values
        // are null.
        builder.OpenElement(31, "span");
        builder.AddAttribute(32, "class", "font-12 text-secondary text-nowrap");
        builder.AddContent(33, itm.Time);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
