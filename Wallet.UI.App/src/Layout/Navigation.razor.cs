/*
 * Renders the bottom navigation bar as a list of five links whose targets depend on the cascaded
 * ObservableValues. The portfolio, scan and events links get a placeholder href until
 * IsWalletActivated is true, while the wallet and settings links always keep their routes. On
 * initialization the component subscribes to value changes so it can redraw itself, and it
 * unsubscribes on disposal.
 */
using ZenriTro.Application.Classes;
using ZenriTro.Application.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Wallet.UI.App.Layout;
public class Navigation : ComponentBase, IDisposable
{
    /// <summary>
    /// Marker attribute put on the list, on each list item and inside each icon div, so they all
    /// carry the same attribute.
    /// </summary>
    private const string ScopeAttribute = "b-bg37gt16jy";
    /// <summary>
    /// Href given to links that need wallet activation while the wallet is not yet active.
    /// </summary>
    private const string DisabledHref = "javascript: void()";
    private const string ItemSeparator = "\r\n    ";

    [CascadingParameter]
    private ObservableValues values { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "ul");
        __builder.AddAttribute(1, "class", "nav nav-pills nav-fill main-nav");
        __builder.AddAttribute(2, "style", "border-top: solid 1px #303030;");
        __builder.AddAttribute(3, ScopeAttribute);
        // The root link uses NavLinkMatch.All, so it is marked active only on the exact root path.
        // The others use Prefix, so their subpages keep them active.
        AddNavItem(__builder, 4, "/", NavLinkMatch.All,
            "<div class=\"icon-wallet\" b-bg37gt16jy>\r\n                &nbsp;\r\n            </div>\r\n            Wallet\r\n        ");
        __builder.AddMarkupContent(5, ItemSeparator);
        AddNavItem(__builder, 6, values.IsWalletActivated ? "./portfolio" : DisabledHref, NavLinkMatch.Prefix,
            "<div class=\"icon-portfolio\" b-bg37gt16jy>\r\n                &nbsp;\r\n            </div>\r\n            Portfolio\r\n        ");
        __builder.AddMarkupContent(7, ItemSeparator);
        AddNavItem(__builder, 8, values.IsWalletActivated ? "./scan" : DisabledHref, NavLinkMatch.Prefix,
            "<div class=\"icon-scan\" style=\"height: 48px; min-width: 30px;\" b-bg37gt16jy>\r\n                &nbsp;\r\n            </div>");
        __builder.AddMarkupContent(9, ItemSeparator);
        AddNavItem(__builder, 10, values.IsWalletActivated ? "./events" : DisabledHref, NavLinkMatch.Prefix,
            "<div class=\"icon-events\" b-bg37gt16jy>\r\n                &nbsp;\r\n            </div>\r\n            Events\r\n        ");
        __builder.AddMarkupContent(11, ItemSeparator);
        AddNavItem(__builder, 12, "./settings", NavLinkMatch.Prefix,
            "<div class=\"icon-settings\" b-bg37gt16jy>\r\n                &nbsp;\r\n            </div>\r\n            Settings\r\n        ");
        __builder.CloseElement();
    }

    private static void AddNavItem(RenderTreeBuilder builder, int sequence, string href, NavLinkMatch match, string content)
    {
        // The region gives each item its own sequence-number space, so the fixed numbers 0 to 8
        // below can repeat across calls. The caller's sequence values (4, 6, 8, 10, 12) order the
        // regions.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "nav-item");
        builder.AddAttribute(2, ScopeAttribute);
        builder.OpenComponent<NavLink>(3);
        builder.AddComponentParameter(4, "class", "nav-link");
        builder.AddComponentParameter(5, "href", href);
        builder.AddComponentParameter(6, "Match", match);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddMarkupContent(8, content)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Kept so that Dispose detaches the same delegate instance that was attached.
    /// </summary>
    private Func<ObservableModel<ObservableValues>, Task>? valuesChanged;

    /// <summary>
    /// Redraws whenever the cascaded values change, so the links re-enable as soon as activation is
    /// reported. The callback is detached when the component is disposed.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        values.Attach(valuesChanged = f =>
        {
            StateHasChanged();
            return Task.CompletedTask;
        });
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Relies on OnInitializedAsync having stored the callback first.
    /// </summary>
    public void Dispose() => values.Detach(valuesChanged!);
}
