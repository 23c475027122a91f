/*
 * Layout nested inside LayoutRoot that places the routed page in a scrolling area above a footer
 * holding the Navigation bar, all wrapped in an ErrorBoundary. The boundary reference is captured
 * while rendering and used on each parameter update to clear a caught error.
 */
using ZenriTro.Application.Services.DeviceInfo;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Wallet.UI.App.Layout;

[Layout(typeof(LayoutRoot))]
public class LayoutWithNavigation : LayoutComponentBase
{
    private ErrorBoundary errorBoundary = default!;
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The page area's height is reduced by a fixed amount and made scrollable, so the footer
        // stays visible below it.
        __builder.AddMarkupContent(0, "<style>\r\n    footer {\r\n        margin-top: auto !important;\r\n        position: initial !important;\r\n    }\r\n    .page {\r\n        /* 120px - высота футера */\r\n        height: calc(100vh - 86px) !important;\r\n        overflow-y: auto;\r\n    }\r\n\r\n    footer {\r\n        height: 66px;\r\n    }\r\n</style>\r\n\r\n");
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.ErrorBoundary>(1);
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(3, "div");
            __builder2.AddAttribute(4, "class", "page-with-fixed-footer");
            __builder2.OpenElement(5, "div");
            __builder2.AddAttribute(6, "class", "page");
            __builder2.AddContent(7, Body);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(8, "\r\n            ");
            __builder2.OpenElement(9, "footer");
            __builder2.OpenComponent<Navigation>(10);
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        // Caught exceptions render as nothing, so the page and the footer both disappear until the
        // boundary recovers.
        __builder.AddAttribute(11, "ErrorContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Exception>)((context) => (__builder2) => {
        }
        ));
        __builder.AddComponentReferenceCapture(12, (__value) => {
            errorBoundary = (Microsoft.AspNetCore.Components.Web.ErrorBoundary)__value;
        }
        );
        __builder.CloseComponent();
    }
    protected override void OnParametersSet()
    {
        // A new Body arrives when the route changes, so recovering here lets the next page render
        // after an error. The null check covers the first call, which comes before the reference
        // is captured.
        errorBoundary?.Recover();
    }

    [Inject] private IDeviceInfoService _deviceInfoService { get; set; } = default!;
}
