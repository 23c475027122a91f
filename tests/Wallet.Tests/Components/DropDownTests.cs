using Bunit;
using Wallet.UI.Components.DropDown;

namespace Wallet.Tests.Components;

public class DropDownTests : BunitContext
{
    private IRenderedComponent<DropDown<string>> RenderDropDown(Action<ComponentParameterCollectionBuilder<DropDown<string>>> more) =>
        Render<DropDown<string>>(p =>
        {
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

        Assert.Empty(cut.FindAll(".popup-frame"));
        cut.Find(".btn-dropdown").Click();
        var radios = cut.FindAll(".dropdown-list input[type=radio]");
        Assert.Equal(3, radios.Count);
        radios[1].Change(true);

        var change = Assert.Single(changes);
        Assert.Equal((1, "banana", "banana"), (change.Index, change.Key, change.Item));
        Assert.Equal(new[] { "banana" }, values);
        Assert.Empty(cut.FindAll(".popup-frame"));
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
        cut.Find(".popup-body input[type=text]").Input("AN");

        Assert.Equal(new[] { "AN", "banana" }, cut.FindAll(".dropdown-list-item span").Select(e => e.TextContent));
        Assert.Null(cut.Instance.ActiveItem); // a new query drops the selection
    }
}
