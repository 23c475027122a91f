/*
 * Hosts a camera QR scanner. It renders an empty div with a per-instance id and hands that id to
 * QRCodeScannerInterop, which drives the JavaScript scanner and reports decoded text through
 * OnCodeScanned.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Wallet.UI.Components.QRCodeScanner;

public class Device
{
    public string Id { get; set; }
    public string Label { get; set; }

}

public class QRCodeScanner : ComponentBase, IAsyncDisposable
{
    [Inject]
    private IJSRuntime _js { get; set; }


    [Parameter]
    public EventCallback<string> OnCodeScanned { get; set; }
    /// <summary>
    /// A new Guid for each instance keeps container ids distinct when several scanners share a
    /// page.
    /// </summary>
    private string _containerId = "reader-" + Guid.NewGuid().ToString();
    private QRCodeScannerInterop _qr;

    protected override async Task OnInitializedAsync()
    {
        _qr = new QRCodeScannerInterop(_js);

        // Copied once at initialization, so a later change to OnCodeScanned does not reach the
        // interop.
        _qr.OnScanCallback = OnCodeScanned;

        await _qr.Initialize(_containerId);
        await _qr.Start();
    }

    public async ValueTask DisposeAsync()
    {
        await _qr.DisposeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", _containerId);
        __builder.CloseElement();
    }
}
