// Local stand-in for the WalletConnect SDK and relay: the key-value storage the wallet client persists to.
namespace Reown.Core.Storage;

public interface IKeyValueStorage
{
    Task Init();
    Task<bool> HasItem(string key);
    Task<T> GetItem<T>(string key);
    Task SetItem<T>(string key, T value);
    /// <summary>The stored values themselves, as typed objects.</summary>
    Task<object[]> GetEntries();
    Task Clear();
}
