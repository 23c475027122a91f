/*
 * bUnit tests of Tabs with two child Tab components. The first tab starts active unless the other
 * is marked active. Clicks and SetActiveTab switch the content, and OnTabChanged is raised only
 * for a real change.
 */
using Bunit;
using Wallet.UI.Components.Tabs;

namespace Wallet.Tests.Components;

public class TabsTests : BunitContext
{
    /// <summary>
    /// Builds the two tabs; secondActive marks "offers" as active from the start.
    /// </summary>
    private IRenderedComponent<Tabs> RenderTabs(List<string> changed, bool secondActive = false) =>
        Render<Tabs>(p => p
            .Add(x => x.OnTabChanged, a => changed.Add(a.ActiveTabId))
            .AddChildContent<Tab>(t => t.Add(x => x.Id, "overview").Add(x => x.Name, "Overview").AddChildContent("<p>first</p>"))
            .AddChildContent<Tab>(t => t.Add(x => x.Id, "offers").Add(x => x.Name, "Offers").Add(x => x.IsActive, secondActive).AddChildContent("<p>second</p>")));

    [Fact]
    public void Shows_the_active_tab_and_switches_on_click()
    {
        var changed = new List<string>();
        var cut = RenderTabs(changed);

        Assert.Equal("first", cut.Find(".tab-content").TextContent);
        Assert.Contains("active", cut.FindAll(".nav-link")[0].ClassList);

        cut.FindAll(".nav-link")[1].Click();
        Assert.Equal("second", cut.Find(".tab-content").TextContent);
        Assert.DoesNotContain("active", cut.FindAll(".nav-link")[0].ClassList);

        // Clicking the active tab again raises nothing, so only two changes are recorded.
        cut.FindAll(".nav-link")[1].Click(); // the active tab again changes nothing
        Assert.Equal(new[] { "overview", "offers" }, changed);
    }

    [Fact]
    public async Task A_tab_marked_active_starts_active_and_ids_are_chosen_by_id()
    {
        var changed = new List<string>();
        var cut = RenderTabs(changed, secondActive: true);
        Assert.Equal("second", cut.Find(".tab-content").TextContent);

        await cut.InvokeAsync(() => cut.Instance.SetActiveTab("overview"));
        // An unknown id leaves the active tab and the change list untouched.
        await cut.InvokeAsync(() => cut.Instance.SetActiveTab("missing"));
        Assert.Equal("first", cut.Find(".tab-content").TextContent);
        Assert.Equal(new[] { "offers", "overview" }, changed);
    }
}
