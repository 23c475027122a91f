/*
 * Mirrors the localStorage wrapper for the browser's sessionStorage, whose data is kept per tab
 * and dropped when that tab's session ends. Single-item calls go straight to sessionStorage
 * through the runtime. Listing keys and counting use a module that is imported once, on first use,
 * and then shared.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Wallet.Storage.Web.Interop;

public class SessionStorageInterop
{
    private readonly IJSRuntime _js;
    private readonly Lazy<Task<IJSObjectReference>> _moduleTask;

    public SessionStorageInterop(IJSRuntime jsRuntime)
    {
        _js = jsRuntime;

        // The import runs lazily, on the first GetAllKeysAsync or CountAsync call, and its task is
        // reused by every later call.
        _moduleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
            "import", $"{InternalConstants.JsInteropLocation}/sessionStorageInterop.js").AsTask());
    }

    public async Task<string?> GetAsync(string key)
    {
        return await _js.InvokeAsync<string>("sessionStorage.getItem", key);
    }

    public bool Contains(string key)
    {
        // Synchronous, for the service's Contains: WebAssembly's runtime answers in process.
        return ((IJSInProcessRuntime)_js).Invoke<string?>("sessionStorage.getItem", key) != null;
    }

    public async Task SetAsync(string key, string value)
    {
        await _js.InvokeVoidAsync("sessionStorage.setItem", key, value);
    }

    public async Task RemoveAsync(string key)
    {
        await _js.InvokeVoidAsync("sessionStorage.removeItem", key);
    }

    public async Task<string?> GetKeyAsync(int index)
    {
        // sessionStorage.key returns null when the index is at or beyond the number of stored
        // items, e.g. index 3 when three items exist.
        return await _js.InvokeAsync<string>("sessionStorage.key", index);
    }

    public async Task<string[]?> GetAllKeysAsync()
    {
        var module = await _moduleTask.Value;

        return await module.InvokeAsync<string[]>("SessionStorageInterop.getAllKeys");
    }

    public async Task<int> CountAsync()
    {
        var module = await _moduleTask.Value;

        return await module.InvokeAsync<int>("SessionStorageInterop.count");
    }

    public async Task ClearAsync()
    {
        await _js.InvokeVoidAsync("sessionStorage.clear");
    }
}
