/*
 * Wraps a JavaScript QR scanner module, which is imported lazily on first use. Initialize creates
 * a scanner object in the module and passes a .NET reference, so the script can call back into
 * OnCodeCallback. Start and Stop then control scanning, and both need Initialize to have completed
 * because they use the scanner object it creates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Wallet.UI.Components.QRCodeScanner;

public class QRCodeScannerInterop : IAsyncDisposable
{ 
    private IJSRuntime _js;

    private readonly Lazy<Task<IJSObjectReference>> _moduleTask;

    private DotNetObjectReference<QRCodeScannerInterop> _callbackObj;
    private IJSObjectReference _scanner;
    private string _id;

    public EventCallback<string> OnScanCallback { get; set; }

    public QRCodeScannerInterop(IJSRuntime jsRuntime)
    {
        _js = jsRuntime;

        // The Ticks query string gives the module URL a different value for each instance, so the
        // browser imports it again instead of reusing a cached module.
        _moduleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
  "import", $"./_content/Wallet.UI.Components/qrCodeScannerJsInterop.js?k={DateTime.Now.Ticks}").AsTask());
    }

    public async Task Initialize(string containerId)
    {
        _id = containerId;
        _callbackObj = DotNetObjectReference.Create(this);
        _scanner = await (await _moduleTask.Value).InvokeAsync<IJSObjectReference>("createNewScanner");
        await _scanner.InvokeVoidAsync("initialize", _callbackObj, containerId);
    }

    public async Task Start()
    {
        await _scanner.InvokeVoidAsync("start");
    }

    public async Task Stop()
    {
        await _scanner.InvokeVoidAsync("stop");
    }

    public async Task<Device[]> GetCameras() => await (await _moduleTask.Value).InvokeAsync<Device[]>("Scanner.getCameras");

    [JSInvokable]
    public async Task OnCodeCallback(string decodedText, string decodedResult)
    {
        // Only decodedText is forwarded, and nothing is raised when no handler was assigned.
        if (OnScanCallback.HasDelegate)
        {
            await OnScanCallback.InvokeAsync(decodedText);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Nothing is released when the module was never imported.
        if (_moduleTask.IsValueCreated)
        {
            await _scanner.InvokeVoidAsync("dispose");
            await _scanner.DisposeAsync();
            await (await _moduleTask.Value).DisposeAsync();
        }
    }
}
