/*
 * Stands in for browser storage. Calls arrive either directly as store.method identifiers or
 * through module references returned by import, and both paths end in the shared Call switch over
 * the named in-memory store. Ordered dictionaries keep insertion order, so key(index), getAllKeys
 * and test assertions on Keys see entries in the order they were written. Every identifier is
 * appended to Calls before it is handled.
 */
using Microsoft.JSInterop;

namespace Wallet.Tests.Support;

/// <summary>
/// Test IJSRuntime, in process as WebAssembly's, that keeps localStorage and sessionStorage in memory
/// and answers the calls Wallet.Storage.Web makes: "localStorage.getItem/setItem/removeItem/key/clear" (same for
/// sessionStorage), "import" of its interop modules, and the modules' "...Interop.getAllKeys" and
/// "...Interop.count". Share one instance between containers to share the storage.
/// </summary>
public sealed class MemoryJSRuntime : IJSInProcessRuntime
{
    public Dictionary<string, OrderedDictionary<string, string>> Stores { get; } = new()
    {
        ["localStorage"] = new(),
        ["sessionStorage"] = new(),
    };

    public OrderedDictionary<string, string> Local => Stores["localStorage"];
    public OrderedDictionary<string, string> Session => Stores["sessionStorage"];

    /// <summary>Every identifier called, in order (module calls included).</summary>
    public List<string> Calls { get; } = new();

    /// <summary>
    /// Blocking on Result never waits here, because every path returns an already completed
    /// ValueTask or throws.
    /// </summary>
    public TValue Invoke<TValue>(string identifier, params object?[]? args) =>
        InvokeAsync<TValue>(identifier, CancellationToken.None, args).Result;

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
        InvokeAsync<TValue>(identifier, CancellationToken.None, args);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
    {
        Calls.Add(identifier);
        // A null args array becomes empty, so the methods without arguments (clear, getAllKeys,
        // count) can be called with null.
        args ??= [];

        if (identifier == "import")
        {
            // "./_content/Wallet.Storage.Web/localStorageInterop.js" serves localStorage.
            var file = Path.GetFileName((string)args[0]!);
            // Stripping Interop.js from the file name leaves the Stores key; any other file name
            // throws KeyNotFoundException.
            var store = file.Replace("Interop.js", "");
            return ValueTask.FromResult((TValue)(object)new Module(this, Stores[store]));
        }

        // Direct calls split at the first dot: localStorage.getItem picks the localStorage store
        // and the getItem method.
        var dot = identifier.IndexOf('.');
        return ValueTask.FromResult((TValue)Call(Stores[identifier[..dot]], identifier[(dot + 1)..], args)!);
    }

    private static object? Call(OrderedDictionary<string, string> store, string method, object?[] args)
    {
        switch (method)
        {
            case "getItem":
                return store.TryGetValue((string)args[0]!, out var value) ? value : null;
            case "setItem":
                // Convert.ToString turns whatever was passed into text, since this store holds
                // only strings.
                store[(string)args[0]!] = Convert.ToString(args[1])!;
                return null;
            case "removeItem":
                store.Remove((string)args[0]!);
                return null;
            case "key":
                var index = Convert.ToInt32(args[0]);
                // An index outside 0..Count-1 answers null instead of throwing.
                return index >= 0 && index < store.Count ? store.GetAt(index).Key : null;
            case "clear":
                store.Clear();
                return null;
            case "getAllKeys":
                return store.Keys.ToArray();
            case "count":
                return store.Count;
            default:
                throw new NotSupportedException(method);
        }
    }

    private sealed class Module(MemoryJSRuntime runtime, OrderedDictionary<string, string> store) : IJSObjectReference
    {
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
        {
            runtime.Calls.Add(identifier);
            // Everything after the first dot is the method name, as in a prefix.getAllKeys
            // identifier. An identifier without a dot is used whole, since IndexOf gives -1 and
            // the slice then starts at 0.
            return ValueTask.FromResult((TValue)Call(store, identifier[(identifier.IndexOf('.') + 1)..], args ?? [])!);
        }

        /// <summary>
        /// A module holds no resources of its own, so disposing it does nothing.
        /// </summary>
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
