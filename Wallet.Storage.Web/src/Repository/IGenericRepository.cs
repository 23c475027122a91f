namespace Wallet.Storage.Repository;

public interface IGenericRepository<T, TConfig>
    where TConfig : IGenericRepositoryConfiguration<T>, new()
{
    Task<IEnumerable<T>> GetAllAsync();
    Task<T?> FindByIdAsync(object id);
    Task<T?> FirstOrDefaultAsync();
    Task<T?> FirstOrDefaultAsync(Func<T, bool> predicate);
    Task<int> CountAsync();
    /// <summary>
    /// Sets the new id on the given item. With saveChanges false the change stays in memory until
    /// the next saved change.
    /// </summary>
    Task AddAsync(T item, bool saveChanges = true);
    Task UpdateAsync(T item, bool saveChanges = true);
    Task RemoveAsync(T item, bool saveChanges = true);
    /// <summary>
    /// Drops the loaded entities, so the next call reads them again from storage.
    /// </summary>
    Task RefreshAsync();
    Task<Dictionary<TKey, T>> ToDictionaryAsync<TKey>(Func<T, TKey> keySelector) where TKey : notnull;
    Task<IEnumerable<IGrouping<TKey, T>>> GroupByAsync<TKey>(Func<T, TKey> keySelector);
}
