/*
 * Gives the app typed access to localStorage on top of LocalStorageInterop, storing values as raw
 * strings or as JSON. A set of known keys is loaded from the browser lazily, before the first
 * write or key listing, and this service's writes, deletes and clears keep it current. AddAsync
 * and UpdAsync decide from that set, while reads, counting and lookup by index ask the browser
 * each time.
 */
using System.Text.Json;
using Microsoft.JSInterop;
using Wallet.Storage.Storage;
using Wallet.Storage.Web.Interop;

namespace Wallet.Storage.Web.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal class LocalStorageService : ILocalStorageService
{
    private readonly LocalStorageInterop _storage;
    /// <summary>
    /// Keys known to exist in localStorage; once loaded, the set changes only through this
    /// service's own writes, deletes and clears.
    /// </summary>
    private HashSet<string> _keys = new();
    /// <summary>
    /// Runs StoreKeys at most once; the write methods await it so their key checks see the keys the
    /// browser already held. If the load fails, Lazy keeps the faulted task and every later write
    /// rethrows that failure.
    /// </summary>
    Lazy<Task> _keysLoadTask;
    bool _keysLoaded = false;

    public LocalStorageService(IJSRuntime js)
    {
        _storage = new LocalStorageInterop(js);
        _keysLoadTask = new Lazy<Task>(() => Initialize().AsTask());
    }

    private async ValueTask Initialize()
    {
        // await for loading all keys.
        await StoreKeys();
    }

    public async Task ClearAsync()
    {
        await _storage.ClearAsync();
        // Only the cache is emptied; _keysLoaded stays true, so Contains answers false for every
        // key until new keys are written.
        _keys = new();
    }

    public bool Contains(string key)
    {
        // Asks the browser until the keys are loaded; then answers from the cached set only, so a key
        // written by other code after the load reads as absent.
        return _keysLoaded ? _keys.Contains(key) : _storage.Contains(key);
    }

    public async Task<int> CountAsync()
    {
        return await _storage.CountAsync();
    }

    public async Task DelAsync(string key)
    {
        await _storage.RemoveAsync(key);
        _keys.Remove(key);
    }

    public async Task<string[]> GetAllKeysAsync()
    {
        if (!_keysLoaded)
        {
            // This load does not go through _keysLoadTask, so a later write may load the keys
            // again; the HashSet absorbs the repeated keys.
            await StoreKeys();
        }

        return _keys.Select(x => x).ToArray();
    }

    public async Task<T?> GetAsync<T>(string key)
    {
        var value = await _storage.GetAsync(key);

        // Empty or whitespace text counts as missing and gives default(T), e.g. null for a class
        // or 0 for int. Any other text must be valid JSON for T, or JsonSerializer throws.
        if (string.IsNullOrWhiteSpace(value))
            return default;

        return JsonSerializer.Deserialize<T>(value);
    }

    public async Task<string?> GetAsync(string key)
    {
        return await _storage.GetAsync(key);
    }

    public async Task<string?> GetKeyByIndexAsync(int index)
    {
        return await _storage.GetKeyAsync(index);
    }

    public async Task SetAsync(string key, string value)
    {
        await _keysLoadTask.Value;

        if (!_keys.Contains(key))
        {
            _keys.Add(key);
        }

        await _storage.SetAsync(key, value);
    }

    public async Task SetAsync(string key, object value)
    {
        await _keysLoadTask.Value;

        if (!_keys.Contains(key))
        {
            _keys.Add(key);
        }

        // JSON-encodes the value so that GetAsync<T> can read it back; the string overload stores
        // text raw, which GetAsync<T> reads only if that text is valid JSON.
        await _storage.SetAsync(key, JsonSerializer.Serialize(value));
    }

    public async Task AddAsync(string key, string value)
    {
        await _keysLoadTask.Value;

        if (_keys.Contains(key))
        {
            throw new Exception("Key already exist");
        }

        _keys.Add(key);

        await _storage.SetAsync(key, value);
    }

    public async Task UpdAsync(string key, string value)
    {
        await _keysLoadTask.Value;
        if (!_keys.Contains(key))
        {
            throw new Exception($"Key \"{key}\" not exist in storage");
        }

        await _storage.SetAsync(key, value);
    }

    private async Task StoreKeys()
    {
        var interopKeys = await _storage.GetAllKeysAsync();

        foreach (var key in interopKeys)
        {
            _keys.Add(key);
        }

        _keysLoaded = true;
    }

    public async Task<string> GetAsync(string key, string defaultValue)
    {
        string? value = await _storage.GetAsync(key);
        
        if (string.IsNullOrWhiteSpace(value))
            return defaultValue;

        return value;
    }

    public async Task<int?> GetNullableIntAsync(string key)
    {
        string? value = await _storage.GetAsync(key);
        
        if (string.IsNullOrWhiteSpace(value))
            return null;

        return Convert.ToInt32(value);
    }

    public async Task<int> GetIntAsync(string key)
    {
        // A missing item reads as null, which Convert.ToInt32 turns into 0; whitespace or
        // non-numeric text such as "abc" throws FormatException instead.
        return Convert.ToInt32(await _storage.GetAsync(key));
    }

    public async Task<int> GetIntAsync(string key, int defaultValue)
    {
        string? value = await _storage.GetAsync(key);
        
        if (string.IsNullOrWhiteSpace(value))
            return defaultValue;

        return Convert.ToInt32(value);
    }

    public async Task<bool?> GetNullableBooleanAsync(string key)
    {
        string? value = await _storage.GetAsync(key);

        if (string.IsNullOrWhiteSpace(value))
            return null;
        
        // Convert.ToBoolean accepts only "true" or "false", in any letter case, so a stored "1"
        // throws FormatException.
        return Convert.ToBoolean(value);
    }

    public async Task<bool> GetBooleanAsync(string key)
    {
        return Convert.ToBoolean(await _storage.GetAsync(key));
    }

    public async Task<bool> GetBooleanAsync(string key, bool defaultValue)
    {
        string? value = await _storage.GetAsync(key);

        if (string.IsNullOrWhiteSpace(value))
            return defaultValue;

        return Convert.ToBoolean(value);
    }
}
