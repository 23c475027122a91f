/*
 * Renders a list of items through ItemTemplate. It shows loading placeholders until IsLoaded is
 * set, and a no-content template when the filtered list is empty. Source and SearchText both
 * rebuild the private data list: Source copies the list and reapplies any search, and SearchText
 * filters Source with SearchRule. With AllowVirtualScroll, the first render imports a JavaScript
 * helper bound to the container id. Each scroll event then reads scroll metrics from that helper
 * and raises LoadContent when the view nears the bottom.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Wallet.UI.Components.RepeatableContent;

/// <summary>
/// Scroll metrics returned by the JavaScript helper's getScrollData.
/// </summary>
public sealed class InfinityContainerInfo
{
    public double ScrollTop { get; set; }
    public double ScrollHeight { get; set; }
    public double ClientHeight { get; set; }
}

public class RepeatableContent<TItem> : ComponentBase
{
    /// <summary>
    /// Set while LoadContent runs, so scroll events that arrive during a load do not start another
    /// one.
    /// </summary>
    private bool disabled;
    private IJSObjectReference containerJsRef;
    private IReadOnlyList<TItem> source;
    /// <summary>
    /// The list that is actually rendered: a copy of Source, narrowed by the current search, and
    /// null until a non-null Source arrives.
    /// </summary>
    private List<TItem> data;

    private string searchQuery;

    [Inject]
    private IJSRuntime js { get; set; }

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }


    [Parameter]
    public int LoadingContentRepeatCount { get; set; } = 3;

    [Parameter]
    public string? SearchText
    {
        get => searchQuery;
        set
        {
            // Only a changed value refilters; setting null also runs the filter, with null passed
            // as the query.
            if (value != searchQuery)
            {
                searchQuery = value;
                Search(value);
            }
        }
    }

    [Parameter]
    public Func<TItem, string, bool> SearchRule { get; set; }

    [Parameter]
    public bool IsLoaded { get; set; }

    [Parameter]
    public bool AllowVirtualScroll { get; set; }

    [Parameter]
    public string ContainerHeight { get; set; }

    /// <summary>
    /// The remaining scroll distance below which OnScroll raises LoadContent.
    /// </summary>
    [Parameter]
    public int MaxSpan { get; set; } = 20;

    [Parameter]
    public IReadOnlyList<TItem> Source
    {
        get => source;
        set
        {
            // A non-null Source replaces data with a copy of the whole list, filtered by the active
            // search if there is one. A null Source leaves data unchanged.
            ChangeDataSource(value);
        }
    }

    [Parameter, EditorRequired]
    public RenderFragment<TItem> ItemTemplate { get; set; }

    [Parameter]
    public RenderFragment NoContentTemplate { get; set; } = __builder =>
    {
        __builder.AddMarkupContent(13, "<div b-eauyydxkiz>NO CONTENT</div>");
    };

    [Parameter]
    public RenderFragment LoadingContentTemplate { get; set; } = __builder =>
    {
        __builder.AddMarkupContent(14, "<div b-eauyydxkiz>LOADING</div>");
    };

    [Parameter]
    public EventCallback LoadContent { get; set; }

    private void ChangeDataSource(IReadOnlyList<TItem> value)
    {
        source = value;
        if (source is not null)
        {
            data = source.ToList();
            if (searchQuery is not null)
                Search(searchQuery);
        }
    }

    private void Search(string query)
    {
        if (SearchRule is null)
        {
            // Setting a search without a rule fails here instead of ignoring the query.
            throw new NotImplementedException("Search rule not implemented");
        }
        // Before Source is set there is nothing to filter; Source runs the search when it comes.
        data = source?.Where(x => SearchRule.Invoke(x, query)).ToList();
    }

    protected override Task OnInitializedAsync()
    {
        // An id must exist before the first render, because the virtual scroll helper finds the
        // container by it.
        Id = string.IsNullOrWhiteSpace(Id) ? $"id-{Guid.NewGuid()}" : Id;
        return base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // Runs once; the handle is kept for OnScroll, which is attached only under the same flag.
        if (firstRender && AllowVirtualScroll)
        {
            containerJsRef = await (await js.InvokeAsync<IJSObjectReference>("import", $"./_content/Wallet.UI.Components/virtualScrolling.js")).InvokeAsync<IJSObjectReference>("VirtualScrollContainer.createInstance", Id);
        }
    }

    private async Task OnScroll()
    {
        if (disabled)
            return;

        var res = await containerJsRef.InvokeAsync<InfinityContainerInfo>("getScrollData");
        // Example: ScrollHeight 1000, ScrollTop 790 and ClientHeight 200 leave 10 below the view,
        // which is under the default MaxSpan of 20, so more content is requested.
        if (res.ScrollHeight - (res.ScrollTop + res.ClientHeight) < MaxSpan)
        {
            disabled = true;
            await LoadContent.InvokeAsync();
            disabled = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<style b-eauyydxkiz>\r\n    .scroll-container {\r\n        overflow-y: scroll;\r\n        position: relative;\r\n        padding: 0 16px;\r\n        margin-left: -16px;\r\n        margin-right: -16px;\r\n    }\r\n</style>\r\n\r\n");
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "id", this.Id);
        __builder.AddAttribute(3, "class", this.Class);
        __builder.AddAttribute(4, "style", this.Style);
        __builder.AddAttribute(5, "b-eauyydxkiz");
        if (AllowVirtualScroll)
            __builder.AddAttribute(15, "onscroll", EventCallback.Factory.Create<EventArgs>(this, OnScroll));
        // There are three states: placeholders repeated LoadingContentRepeatCount times (none for
        // zero or less), the no-content template for a null or empty list, or one keyed wrapper
        // per item.
        if (!IsLoaded)
        {
            for (var i = 0; i < LoadingContentRepeatCount; i++)
            {
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "b-eauyydxkiz");
                __builder.AddContent(8, LoadingContentTemplate);
                __builder.CloseElement();
            }
        }
        else if (data is null || data.Count == 0)
        {
            __builder.AddContent(9, NoContentTemplate);
        }
        else
        {
            foreach (var item in data)
            {
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "b-eauyydxkiz");
                // Keying by item lets the renderer match wrappers to items as the list changes;
                // equal items would share a key, which the renderer rejects.
                __builder.SetKey(item);
                __builder.AddContent(12, ItemTemplate(item));
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
    }
}
