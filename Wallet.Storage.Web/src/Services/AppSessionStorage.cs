/*
 * Keeps session values in one in-memory dictionary. Setters store values as given; AddAsync stores
 * only under a new key and UpdAsync only under an existing one, and both throw otherwise.
 * GetAsync<T> returns a stored value of the asked type directly. The other getters go through
 * Text, which serializes non-string values to JSON, and the int and bool getters parse that text
 * with Convert.
 */
using System.Text.Json;
using Wallet.Storage.Storage;

namespace Wallet.Storage.Web.Services;

/// <summary>
/// Session store kept in memory for the life of the app. Set objects are kept as they are and
/// handed back as the same instances, so interface-typed and SDK members survive; text getters
/// read strings as they are and other objects as JSON.
/// </summary>
internal class AppSessionStorage : ISessionStorageService
{
    private Dictionary<string, object?> _cached = new();

    private string? Text(string key)
    {
        _cached.TryGetValue(key, out var value);
        // A missing key and a stored null both give null; a stored int 5 gives "5", which
        // GetIntAsync parses back to 5.
        return value is null or string ? (string?)value : JsonSerializer.Serialize(value);
    }

    public Task ClearAsync()
    {
        _cached = new();
        return Task.CompletedTask;
    }

    public bool Contains(string key)
    {
        return _cached.ContainsKey(key);
    }

    public Task<int> CountAsync()
    {
        return Task.FromResult(_cached.Count);
    }

    public Task DelAsync(string key)
    {
        _cached.Remove(key);
        return Task.CompletedTask;
    }

    public Task<string[]> GetAllKeysAsync()
    {
        return Task.FromResult(_cached.Keys.ToArray());
    }

    public Task<T?> GetAsync<T>(string key)
    {
        _cached.TryGetValue(key, out var value);

        // The is test fails on null, so a stored null falls through to the text path and gives
        // default.
        if (value is T item)
            return Task.FromResult<T?>(item);

        // A string set for a non-string type is read as JSON, as the browser-backed store does.
        var text = Text(key);
        if (string.IsNullOrWhiteSpace(text))
            return Task.FromResult<T?>(default);

        // A stored string "[1,2]" asked as int[] comes back as a new array; text that isn't valid
        // JSON for T throws.
        return Task.FromResult(JsonSerializer.Deserialize<T>(text));
    }

    public Task<string?> GetAsync(string key)
    {
        return Task.FromResult(Text(key));
    }

    public Task<string> GetAsync(string key, string defaultValue)
    {
        var value = Text(key);
        return Task.FromResult(string.IsNullOrWhiteSpace(value) ? defaultValue : value);
    }

    public Task<string?> GetKeyByIndexAsync(int index)
    {
        // A negative index or one past the end gives null.
        return Task.FromResult(_cached.Keys.ElementAtOrDefault(index));
    }

    public Task SetAsync(string key, string value)
    {
        _cached[key] = value;
        return Task.CompletedTask;
    }

    public Task SetAsync(string key, object value)
    {
        _cached[key] = value;
        return Task.CompletedTask;
    }

    public Task AddAsync(string key, string value)
    {
        if (_cached.ContainsKey(key))
            throw new Exception("Key already exist");

        _cached[key] = value;
        return Task.CompletedTask;
    }

    public Task UpdAsync(string key, string value)
    {
        if (!_cached.ContainsKey(key))
            throw new Exception($"Key \"{key}\" not exist in storage");

        _cached[key] = value;
        return Task.CompletedTask;
    }

    public async Task<int?> GetNullableIntAsync(string key)
    {
        var value = Text(key);
        return string.IsNullOrWhiteSpace(value) ? null : Convert.ToInt32(value);
    }

    public async Task<int> GetIntAsync(string key)
    {
        // Convert gives 0 for a missing key and throws FormatException on non-numeric text, even
        // an empty string.
        return Convert.ToInt32(Text(key));
    }

    public async Task<int> GetIntAsync(string key, int defaultValue)
    {
        var value = Text(key);
        return string.IsNullOrWhiteSpace(value) ? defaultValue : Convert.ToInt32(value);
    }

    public async Task<bool?> GetNullableBooleanAsync(string key)
    {
        var value = Text(key);
        return string.IsNullOrWhiteSpace(value) ? null : Convert.ToBoolean(value);
    }

    public async Task<bool> GetBooleanAsync(string key)
    {
        // A missing key gives false; any other text must read "true" or "false", in any case, or
        // it throws.
        return Convert.ToBoolean(Text(key));
    }

    public async Task<bool> GetBooleanAsync(string key, bool defaultValue)
    {
        var value = Text(key);
        return string.IsNullOrWhiteSpace(value) ? defaultValue : Convert.ToBoolean(value);
    }
}
