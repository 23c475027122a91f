/*
 * Declares the same members as ILocalStorageService, so the session store is used like the lasting
 * one; AppSessionStorage keeps these values in memory.
 */
namespace Wallet.Storage.Storage;

/// <summary>
/// Key-value store for the current session.
/// </summary>
public interface ISessionStorageService
{
    Task ClearAsync();
    bool Contains(string key);
    Task<int> CountAsync();
    Task DelAsync(string key);
    Task<string[]> GetAllKeysAsync();
    Task<T?> GetAsync<T>(string key);
    Task<string?> GetAsync(string key);
    Task<string> GetAsync(string key, string defaultValue);
    Task<string?> GetKeyByIndexAsync(int index);
    Task SetAsync(string key, string value);
    Task SetAsync(string key, object value);
    /// <summary>
    /// Stores a value only under a new key; AppSessionStorage throws when the key exists, and its
    /// UpdAsync throws when the key doesn't.
    /// </summary>
    Task AddAsync(string key, string value);
    Task UpdAsync(string key, string value);
    Task<int?> GetNullableIntAsync(string key);
    Task<int> GetIntAsync(string key);
    Task<int> GetIntAsync(string key, int defaultValue);
    Task<bool?> GetNullableBooleanAsync(string key);
    Task<bool> GetBooleanAsync(string key);
    Task<bool> GetBooleanAsync(string key, bool defaultValue);
}
