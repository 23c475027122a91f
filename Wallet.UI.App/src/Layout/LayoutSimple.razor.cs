/*
 * Layout nested inside LayoutRoot that renders the routed page body directly, with no wrapper
 * markup of its own.
 */
using ZenriTro.Application.Services.DeviceInfo;
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.App.Layout;

[Layout(typeof(LayoutRoot))]
public class LayoutSimple : LayoutComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddContent(0, Body);
    }

    [Inject] private IDeviceInfoService _deviceInfoService { get; set; } = default!;
}
