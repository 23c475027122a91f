/*
 * Renders one empty div whose class comes from the injected device-info service: header-spacer-ios
 * when it reports iOS, header-spacer-default otherwise.
 */
using System.Threading.Tasks;

using ZenriTro.Application.Services.DeviceInfo;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.HeaderSpacer;

public class HeaderSpacer : ComponentBase
{
    private string spacerClass;

    [Inject]
    private IDeviceInfoService deviceInfoService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Nothing here awaits, so this finishes before the first render and the div is never
        // rendered without a class.
        spacerClass = deviceInfoService.IsIOS() ? "header-spacer-ios" : "header-spacer-default";
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", spacerClass);
        builder.CloseElement();
    }
}
