using Microsoft.AspNetCore.Components;
using ZenriTro.Application.Services.AppNavigation;

namespace Wallet.UI.Components.PageHeader;

/// <summary>
/// Page title bar: Title goes to the document title, Header is the visible heading. The back
/// button goes back in the app's history unless OnBackButtonClick is given.
/// </summary>
public partial class PageHeader
{
    private bool _searchVisible;
    private string _searchQuery;

    [Inject]
    private IAppNavigationService appNavigation { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string Header { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public bool ShowBackButton { get; set; }

    [Parameter]
    public bool ShowSearchButton { get; set; }

    [Parameter]
    public bool ShowAddButton { get; set; }

    [Parameter]
    public EventCallback OnBackButtonClick { get; set; }

    [Parameter]
    public EventCallback<string> OnSearchQueryChanged { get; set; }

    [Parameter]
    public EventCallback OnAddButtonClick { get; set; }

    private async Task OnBackClick()
    {
        if (OnBackButtonClick.HasDelegate)
            await OnBackButtonClick.InvokeAsync();
        else
            appNavigation.Back();
    }

    private async Task OnSearchClick()
    {
        _searchVisible = !_searchVisible;
        // Closing the search box drops the query, so the page shows its full list again.
        if (!_searchVisible && !string.IsNullOrEmpty(_searchQuery))
        {
            _searchQuery = string.Empty;
            await OnSearchQueryChanged.InvokeAsync(_searchQuery);
        }
    }

    private async Task OnSearchInput(ChangeEventArgs args)
    {
        _searchQuery = args.Value?.ToString();
        await OnSearchQueryChanged.InvokeAsync(_searchQuery);
    }

    private async Task OnAddClick()
    {
        await OnAddButtonClick.InvokeAsync();
    }
}
