/*
 * Keeps child tabs by Id and activates one: after the first render it picks a tab, and
 * SetActiveTab clears every flag, marks the chosen tab, re-renders and raises OnTabChanged with
 * its Id.
 */
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Tabs;

public partial class Tabs
{
    private Dictionary<string, Tab> _tabs = new();

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    public Tab ActiveTab { get; set; }

    [Parameter]
    public EventCallback<OnTabChangedEventArgs> OnTabChanged { get; set; }

    public void SetActiveTab(Tab tab)
    {
        if (ActiveTab == tab)
            return;

        foreach (var child in _tabs)
        {
            child.Value.IsActive = false;
        }

        tab.IsActive = true;
        ActiveTab = tab;

        StateHasChanged();

        if (OnTabChanged.HasDelegate)
        {
            var eventArgs = new OnTabChangedEventArgs()
            {
                ActiveTabId = tab.Id,
            };
            OnTabChanged.InvokeAsync(eventArgs);
        }
    }

    public void SetActiveTab(string tabId)
    {
        if (_tabs.TryGetValue(tabId, out var tab))
        {
            SetActiveTab(tab);
        }
    }

    internal void RegisterTab(Tab tab)
    {
        // Dictionary.Add throws on a duplicate Id, so each tab Id must be unique within one Tabs.
        _tabs.Add(tab.Id, tab);
    }

    protected override async Task OnInitializedAsync()
    {

    }

    protected override void OnAfterRender(bool firstRender)
    {

        if (firstRender)
        {
            var tab = FindActiveTab();
            if (tab != null)
                SetActiveTab(tab);
        }

        base.OnAfterRender(firstRender);
    }

    private Tab FindActiveTab()
    {
        // Prefers a tab flagged active, else the first the dictionary yields: tabs A and B with B
        // flagged give B; null when none are registered.
        return _tabs.Values.FirstOrDefault(x => x.IsActive) ?? _tabs.Values.FirstOrDefault();
    }
}
