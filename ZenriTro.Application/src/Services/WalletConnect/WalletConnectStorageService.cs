using Newtonsoft.Json;
using Reown.Core.Storage;
using ZenriTro.Application.Services.Snackbar;
using ILocalStorageService = Wallet.Storage.Storage.ILocalStorageService;

namespace ZenriTro.Application.Services.WalletConnect;

/// <summary>
/// WalletConnect's key-value storage, kept in local storage under its own key prefix. Values stay in
/// memory with their types and are written as JSON with type names, so Init reads them back typed.
/// Read and write failures are shown as messages rather than thrown.
/// </summary>
public sealed class WalletConnectStorageService : IKeyValueStorage
{
    private const string KeyPrefix = "wc@2:";

    private static readonly JsonSerializerSettings jsonSettings = new() { TypeNameHandling = TypeNameHandling.Auto };

    private readonly ILocalStorageService _localStorageService;
    private readonly SnackbarService _snackbarService;
    private readonly Dictionary<string, object> _entries = new();

    public WalletConnectStorageService(ILocalStorageService localStorageService, SnackbarService snackbarService)
    {
        _localStorageService = localStorageService;
        _snackbarService = snackbarService;
    }

    public async Task Init()
    {
        foreach (var key in await OwnKeysAsync())
        {
            try
            {
                _entries[key[KeyPrefix.Length..]] = JsonConvert.DeserializeObject<object>(await _localStorageService.GetAsync(key), jsonSettings);
            }
            catch (Exception e)
            {
                _snackbarService.AddMessage(SnackMessageType.Error, "WalletConnect storage", e.Message);
            }
        }
    }

    public Task<bool> HasItem(string key)
    {
        return Task.FromResult(_entries.ContainsKey(key));
    }

    public Task<T> GetItem<T>(string key)
    {
        return Task.FromResult(_entries.TryGetValue(key, out var value) && value is T item ? item : default);
    }

    public async Task SetItem<T>(string key, T value)
    {
        _entries[key] = value;

        try
        {
            await _localStorageService.SetAsync(KeyPrefix + key, JsonConvert.SerializeObject(value, typeof(object), jsonSettings));
        }
        catch (Exception e)
        {
            _snackbarService.AddMessage(SnackMessageType.Error, "WalletConnect storage", e.Message);
        }
    }

    public Task<object[]> GetEntries()
    {
        return Task.FromResult(_entries.Values.ToArray());
    }

    /// <summary>
    /// Removes only this storage's keys; the rest of local storage (wallets, settings) stays.
    /// </summary>
    public async Task Clear()
    {
        foreach (var key in await OwnKeysAsync()) await _localStorageService.DelAsync(key);

        _entries.Clear();
    }

    private async Task<string[]> OwnKeysAsync()
    {
        return (await _localStorageService.GetAllKeysAsync()).Where(k => k.StartsWith(KeyPrefix)).ToArray();
    }
}
