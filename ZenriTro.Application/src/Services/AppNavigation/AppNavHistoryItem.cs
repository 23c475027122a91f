/*
 * Holds one navigation history entry: the page path, an optional context object given with the
 * navigation, and page flags that Back checks for HistoryIgnore.
 */
using ZenriTro.Application.Enums;

namespace ZenriTro.Application.Services.AppNavigation;

internal sealed class AppNavHistoryItem
{
    public AppNavHistoryItem(string url, object item)
    {
        Url = url;
        Item = item;
    }

    public AppNavHistoryItem(string url, object item, PageFlags flags)
    {
        Url = url;
        Item = item;
        Flags = flags;
    }

    public string Url { get; set; }

    public object Item { get; set; }

    public PageFlags Flags { get; set; }
}
