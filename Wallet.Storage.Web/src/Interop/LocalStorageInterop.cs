/*
 * Wraps the browser's localStorage for .NET callers through JS interop. Item reads, writes,
 * removals, key lookup by index and clearing call localStorage methods directly through the
 * runtime. Listing all keys and counting go through a JavaScript module instead, which is imported
 * once on first use and then reused.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Wallet.Storage.Web.Interop;

public class LocalStorageInterop
{
    private readonly IJSRuntime _js;
    /// <summary>
    /// Created on the first GetAllKeysAsync or CountAsync call; later calls await the same import
    /// task rather than importing again.
    /// </summary>
    private readonly Lazy<Task<IJSObjectReference>> _moduleTask;

    public LocalStorageInterop(IJSRuntime jsRuntime)
    {
        _js = jsRuntime;

        _moduleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
            "import", $"{InternalConstants.JsInteropLocation}/localStorageInterop.js").AsTask());
    }

    public async Task<string?> GetAsync(string key)
    {
        // localStorage.getItem yields null for a missing key, so the result is null then, while a
        // stored empty string comes back as an empty string.
        return await _js.InvokeAsync<string>("localStorage.getItem", key);
    }

    public bool Contains(string key)
    {
        // Synchronous, for the service's Contains: WebAssembly's runtime answers in process.
        return ((IJSInProcessRuntime)_js).Invoke<string?>("localStorage.getItem", key) != null;
    }

    public async Task SetAsync(string key, string value)
    {
        await _js.InvokeVoidAsync("localStorage.setItem", key, value);
    }

    public async Task RemoveAsync(string key)
    {
        await _js.InvokeVoidAsync("localStorage.removeItem", key);
    }

    public async Task<string?> GetKeyAsync(int index)
    {
        return await _js.InvokeAsync<string>("localStorage.key", index);
    }

    public async Task<string[]?> GetAllKeysAsync()
    {
        var module = await _moduleTask.Value;

        return await module.InvokeAsync<string[]>("LocalStorageInterop.getAllKeys");
    }

    public async Task<int> CountAsync()
    {
        var module = await _moduleTask.Value;

        return await module.InvokeAsync<int>("LocalStorageInterop.count");
    }

    public async Task ClearAsync()
    {
        await _js.InvokeVoidAsync("localStorage.clear");
    }
}
