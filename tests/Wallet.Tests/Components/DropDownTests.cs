/*
 * bUnit tests of DropDown<string> over three fruits and of RepeatableContent. RenderDropDown
 * supplies the shared parameters and each test adds its own on top. The checks cover selection
 * events, preselection by key, filtering that puts typed text first, the scan button sending the
 * current address as callback, and loading more when the list is scrolled to its end.
 */
using System.Web;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Wallet.UI.Components.DropDown;
using Wallet.UI.Components.RepeatableContent;

namespace Wallet.Tests.Components;

public class DropDownTests : BunitContext
{
    /// <summary>
    /// The base parameters are added first and more(p) runs after them, so a test only names what
    /// it adds.
    /// </summary>
    private IRenderedComponent<DropDown<string>> RenderDropDown(Action<ComponentParameterCollectionBuilder<DropDown<string>>> more) =>
        Render<DropDown<string>>(p =>
        {
            // Key and text are the item itself, so the key "cherry" selects the item "cherry".
            p.Add(x => x.KeyField, s => s)
             .Add(x => x.TextField, s => s)
             .Add(x => x.Items, new[] { "apple", "banana", "cherry" })
             .Add(x => x.ActiveTemplate, i => $"<b>{i.Text}</b>")
             .Add(x => x.ItemTemplate, i => $"<span>{i.Text}</span>");
            more(p);
        });

    [Fact]
    public void Selecting_an_item_raises_both_changes_and_closes_the_list()
    {
        var changes = new List<DropDownChangeEventArgs<string>>();
        var values = new List<string>();
        var cut = RenderDropDown(p => p
            .Add(x => x.OnSelectionChanged, a => changes.Add(a))
            .Add(x => x.OnValueChanged, a => values.Add(a.Value)));

        // The popup is not rendered until the button is clicked.
        Assert.Empty(cut.FindAll(".popup-frame"));
        cut.Find(".btn-dropdown").Click();
        var radios = cut.FindAll(".dropdown-list input[type=radio]");
        Assert.Equal(3, radios.Count);
        // Picks the second radio, so the change below reports index 1.
        radios[1].Change(true);

        var change = Assert.Single(changes);
        Assert.Equal((1, "banana", "banana"), (change.Index, change.Key, change.Item));
        Assert.Equal(new[] { "banana" }, values);
        // Choosing an item closes the popup again.
        Assert.Empty(cut.FindAll(".popup-frame"));
        // The button shows the ActiveTemplate (<b>banana</b>), whose text is "banana".
        Assert.Equal("banana", cut.Find(".btn-dropdown").TextContent.Trim());
        Assert.Equal("banana", cut.Instance.ActiveItem);
    }

    [Fact]
    public void Preselects_by_key_and_search_filters_offering_the_typed_text_first()
    {
        var cut = RenderDropDown(p => p
            .Add(x => x.ActiveItemKeyValue, "cherry")
            .Add(x => x.AllowSearching, true)
            .Add(x => x.AllowInputText, true));
        Assert.Equal("cherry", cut.Find(".btn-dropdown").TextContent.Trim());

        cut.Find(".btn-dropdown").Click();
        // "AN" matches banana but not apple or cherry, so the matching here ignores case, and the
        // typed text is offered first.
        cut.Find(".popup-body input[type=text]").Input("AN");

        Assert.Equal(new[] { "AN", "banana" }, cut.FindAll(".dropdown-list-item span").Select(e => e.TextContent));
        Assert.Null(cut.Instance.ActiveItem); // a new query drops the selection
    }

    [Fact]
    public void Selects_by_key_among_filtered_items_and_scans_back_to_the_whole_address()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("http://localhost/send?walletId=1&token=XRP");
        var cut = RenderDropDown(p => p
            .Add(x => x.AllowSearching, true)
            .Add(x => x.AllowScanText, true)
            .Add(x => x.SearchText, "e"));

        cut.Render(p => p.Add(x => x.ActiveItemKeyValue, "cherry"));
        Assert.Equal("cherry", cut.Instance.ActiveItem);

        cut.Find(".btn-dropdown").Click();
        // The scan icon sits inside the clickable element, so its parent is clicked.
        cut.Find(".icon-scan-24").ParentElement!.Click();
        // The callback query value decodes to the whole previous address, its own query included.
        Assert.Equal("http://localhost/send?walletId=1&token=XRP", HttpUtility.ParseQueryString(new Uri(navigation.Uri).Query)["callback"]);
    }

    [Fact]
    public void RepeatableContent_keeps_a_search_sent_before_or_with_the_source()
    {
        var fruits = new[] { "apple", "banana", "cherry" };
        // Contains is case-sensitive here, so "an" keeps only banana.
        var cut = Render<RepeatableContent<string>>(p => p
            .Add(x => x.IsLoaded, true)
            .Add(x => x.SearchRule, (s, q) => s.Contains(q))
            .Add(x => x.SearchText, "an")
            .Add(x => x.Source, fruits)
            .Add(x => x.ItemTemplate, s => $"<i>{s}</i>"));
        Assert.Equal(new[] { "banana" }, cut.FindAll("i").Select(e => e.TextContent));

        // The same source and search sent again on a parent re-render keep the filtered list.
        cut.Render(p => p.Add(x => x.Source, fruits).Add(x => x.SearchText, "an")); // the parent re-renders
        Assert.Equal(new[] { "banana" }, cut.FindAll("i").Select(e => e.TextContent));
    }

    [Fact]
    public void RepeatableContent_loads_more_when_scrolled_to_the_bottom()
    {
        var loads = 0;
        // Scroll data: 600 scrolled plus 390 visible is 990 of 1000, 10 short of the end, which
        // counts as the bottom in this test.
        JSInterop.SetupModule("./_content/Wallet.UI.Components/virtualScrolling.js")
            .SetupModule("VirtualScrollContainer.createInstance", new object[] { "list" })
            .Setup<InfinityContainerInfo>("getScrollData").SetResult(new() { ScrollHeight = 1000, ScrollTop = 600, ClientHeight = 390 });
        var cut = Render<RepeatableContent<string>>(p => p
            .Add(x => x.Id, "list")
            .Add(x => x.IsLoaded, true)
            .Add(x => x.AllowVirtualScroll, true)
            .Add(x => x.LoadContent, () => loads++)
            .Add(x => x.Source, new[] { "apple" })
            .Add(x => x.ItemTemplate, s => $"<i>{s}</i>"));

        // The scroll event makes the component read the scroll data and call LoadContent once.
        cut.Find("#list").TriggerEvent("onscroll", EventArgs.Empty);

        Assert.Equal(1, loads);
    }
}
