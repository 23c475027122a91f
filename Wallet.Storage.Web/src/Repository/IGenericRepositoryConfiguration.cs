namespace Wallet.Storage.Repository;

/// <summary>
/// Tells GenericRepository how to key and name the entities of type T.
/// </summary>
public interface IGenericRepositoryConfiguration<T>
{
    bool Encrypt();
    object GetId(T item);
    string GetRepoName();
    /// <summary>
    /// Gives the id for a new entity from the last one given, or from null when there is none.
    /// </summary>
    object NextKeyValue(object prevKeyValue);
    void SetId(T item, object id);
}
