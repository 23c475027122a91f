/*
 * Gives the app typed access to sessionStorage through SessionStorageInterop, storing values as
 * raw strings or as JSON. A set of known keys is loaded from the browser lazily, before the first
 * write or key listing, and is then updated by this service's writes, deletes and clears. AddAsync
 * and UpdAsync check that set, while reads, counting and lookup by index go to the browser each
 * time.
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

internal class SessionStorageService : ISessionStorageService
{
    private readonly SessionStorageInterop _storage;
    /// <summary>
    /// Cached key names; after the load they follow only this service's own changes, not changes
    /// other code makes to sessionStorage.
    /// </summary>
    private HashSet<string> _keys = new();
    private Dictionary<string, object?> _cached = new();
    /// <summary>
    /// Lazy makes StoreKeys run once for the write methods; a failed load stays cached as a faulted
    /// task, which every later write rethrows.
    /// </summary>
    Lazy<Task> _keysLoadTask;
    bool _keysLoaded = false;

    public SessionStorageService(IJSRuntime js)
    {
        _storage = new SessionStorageInterop(js);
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
        // Only the key set is reset; with _keysLoaded still true, Contains reports false for every
        // key until new writes add keys.
        _keys = new();
    }

    public bool Contains(string key)
    {
        // Asks the browser until the keys are loaded, then answers only from the cached set.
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
            // Loads without going through _keysLoadTask, so the first write may load the keys once
            // more; repeated keys collapse in the HashSet.
            await StoreKeys();
        }

        return _keys.Select(x => x).ToArray();
    }

    public async Task<T?> GetAsync<T>(string key)
    {
        var value = await _storage.GetAsync(key);

        // Missing or whitespace-only text yields default(T), e.g. GetAsync<int> returns 0 for an
        // absent key; text that is not valid JSON makes JsonSerializer throw.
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

    public async Task AddAsync(string key, string value)
    {
        await _keysLoadTask.Value;

        // Rejects a key the cache already holds, so AddAsync never overwrites; UpdAsync below does
        // the reverse and rejects keys the cache lacks.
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

    public async Task SetAsync(string key, object value)
    {
        await _keysLoadTask.Value;

        if (!_keys.Contains(key))
        {
            _keys.Add(key);
        }

        // Stores JSON text, the form GetAsync<T> expects; the string overload writes plain text
        // without JSON quoting.
        await _storage.SetAsync(key, JsonSerializer.Serialize(value));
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
        // A missing item reads as null, which Convert.ToInt32 turns into 0; stored text such as
        // "abc" throws FormatException instead.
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
        
        return Convert.ToBoolean(value);
    }

    public async Task<bool> GetBooleanAsync(string key)
    {
        // A missing item reads as null, which Convert.ToBoolean turns into false; only "true" or
        // "false" in any case parse, so "yes" throws.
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
