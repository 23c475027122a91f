/*
 * Serves the entities of one type from a list cached in memory after the first read from local
 * storage. Every query and change goes through ItemsAsync. A change with saveChanges true writes
 * the whole list back under the configuration's repository name, including any earlier unsaved
 * changes. RefreshAsync drops the cache, so unsaved changes are lost and the next call reloads.
 */
using Wallet.Storage.Storage;

namespace Wallet.Storage.Repository;

/// <summary>
/// Keeps all entities of T as one JSON array in local storage under the configuration's repository
/// name, loaded once and held in memory. Ids are given in order from the last entity's id.
/// </summary>
public class GenericRepository<T, TConfig> : IGenericRepository<T, TConfig>
    where TConfig : IGenericRepositoryConfiguration<T>, new()
{
    private readonly ILocalStorageService _storage;
    private readonly TConfig _config = new();
    private List<T>? _items;

    public GenericRepository(ILocalStorageService storage)
    {
        _storage = storage;
    }

    private async Task<List<T>> ItemsAsync()
    {
        // Loads only once: a missing key gives an empty list, which stays in memory, not in
        // storage, until a save.
        return _items ??= await _storage.GetAsync<List<T>>(_config.GetRepoName()) ?? new List<T>();
    }

    private async Task SaveAsync(bool saveChanges)
    {
        if (saveChanges)
        {
            await _storage.SetAsync(_config.GetRepoName(), await ItemsAsync());
        }
    }

    public async Task<IEnumerable<T>> GetAllAsync()
    {
        // A new list, so callers adding to or removing from it leave the cache alone; entities of
        // reference types are still the same instances.
        return (await ItemsAsync()).ToList();
    }

    public async Task<T?> FindByIdAsync(object id)
    {
        // Equals compares boxed ids by type and value, so an int 5 doesn't match a long 5.
        return (await ItemsAsync()).FirstOrDefault(x => Equals(_config.GetId(x), id));
    }

    public async Task<T?> FirstOrDefaultAsync()
    {
        return (await ItemsAsync()).FirstOrDefault();
    }

    public async Task<T?> FirstOrDefaultAsync(Func<T, bool> predicate)
    {
        return (await ItemsAsync()).FirstOrDefault(predicate);
    }

    public async Task<int> CountAsync()
    {
        return (await ItemsAsync()).Count;
    }

    public async Task AddAsync(T item, bool saveChanges = true)
    {
        var items = await ItemsAsync();
        // The next id comes from the list's last entity, not from its largest id; an empty list
        // passes null.
        var prev = items.Count == 0 ? null : _config.GetId(items[^1]);

        _config.SetId(item, _config.NextKeyValue(prev));
        items.Add(item);

        await SaveAsync(saveChanges);
    }

    public async Task UpdateAsync(T item, bool saveChanges = true)
    {
        var items = await ItemsAsync();
        var id = _config.GetId(item);

        // The item must already be stored: with no matching id, FindIndex gives -1 and the indexer
        // throws.
        items[items.FindIndex(x => Equals(_config.GetId(x), id))] = item;

        await SaveAsync(saveChanges);
    }

    public async Task RemoveAsync(T item, bool saveChanges = true)
    {
        var id = _config.GetId(item);
        (await ItemsAsync()).RemoveAll(x => Equals(_config.GetId(x), id));

        await SaveAsync(saveChanges);
    }

    public Task RefreshAsync()
    {
        _items = null;
        return Task.CompletedTask;
    }

    public async Task<Dictionary<TKey, T>> ToDictionaryAsync<TKey>(Func<T, TKey> keySelector) where TKey : notnull
    {
        return (await ItemsAsync()).ToDictionary(keySelector);
    }

    public async Task<IEnumerable<IGrouping<TKey, T>>> GroupByAsync<TKey>(Func<T, TKey> keySelector)
    {
        return (await ItemsAsync()).GroupBy(keySelector).ToList();
    }
}
