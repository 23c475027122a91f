/*
 * Reads and writes the last applied migration's name through JS interop with window.localStorage,
 * under one fixed key.
 */
using DRAROVIO.Application.Core.Services;
using Microsoft.JSInterop;

namespace Wallet.Web.Services;

/// <summary>
/// Keeps the name of the last applied migration in the browser's localStorage.
/// </summary>
internal sealed class AppSysStorage : IAppSysStorage
{
    private const string MIGRATION_STORAGE_KEY = "__migration_ver";
    private readonly IJSRuntime _js;

    public AppSysStorage(IJSRuntime js)
    {
        _js = js;
    }

    public async Task<string?> GetLastMigrationNameAsync()
    {
        // localStorage.getItem gives null when the key was never set, so a first run sees null.
        return await _js.InvokeAsync<string?>("localStorage.getItem", MIGRATION_STORAGE_KEY);
    }

    public async Task SetLastMigrationNameAsync(string lastMigrationName)
    {
        await _js.InvokeVoidAsync("localStorage.setItem", MIGRATION_STORAGE_KEY, lastMigrationName);
    }
}
