using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Utils;
using Wallet.Storage.Web.IoC;
using Wallet.Tests.Support;
using XRPL_Helper.Subscribe;
using ZenriTro.Application.IoC;
using ZenriTro.Application.Services.Xrpl;

namespace Wallet.Tests.App;

/// <summary>
/// The app's own registrations over in-memory browser storage. The ledger client is a Ledger
/// unless the test registers its own.
/// </summary>
internal sealed class AppHost : IAsyncDisposable
{
    public MemoryJSRuntime Js { get; }
    public Ledger Ledger { get; } = Ledger.Create();
    public ServiceProvider Provider { get; }

    public AppHost(MemoryJSRuntime? js = null, Action<IServiceCollection>? configure = null)
    {
        Js = js ?? new MemoryJSRuntime();
        var services = new ServiceCollection()
            .AddSingleton<IJSRuntime>(Js)
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddStorageServices()
            .AddAppServices()
            .AddSingleton((IXrplClientService)(object)Ledger);
        configure?.Invoke(services);
        Provider = services.BuildServiceProvider();
    }

    public T Get<T>() where T : notnull => Provider.GetRequiredService<T>();

    public ValueTask DisposeAsync() => Provider.DisposeAsync();
}

/// <summary>
/// Test ledger client: answers account_info from Account, account_objects from Objects and account_tx
/// with empty pages, records every call with its arguments, and fails any call it does not know.
/// Its own Notifier follows Address, so a test can raise ledger events.
/// </summary>
public class Ledger : DispatchProxy
{
    public const string Address = "rHb9CJAWyB4rj91VRWn96DkukG4bwdtyTh";

    public LOAccountRoot Account { get; } = new()
    {
        Account = Address, Sequence = 7, Balance = new Currency { Value = "100000000" }, OwnerCount = 2,
    };

    public List<TrustLine> Lines { get; } = new();

    public List<BaseLedgerEntry> Objects { get; } = new();

    public XrplAccountNotifier Notifier { get; } = new(Address);

    /// <summary>The marker of each account_tx request; each answer's marker counts the requests.</summary>
    public List<object?> TxMarkers { get; } = new();

    public List<string> Calls { get; } = new();

    private readonly List<Delegate> _connected = new();

    /// <summary>Raises OnConnected, as the client does after a reconnect.</summary>
    public Task ConnectedAsync() => Task.WhenAll(_connected.Select(d => (Task)d.DynamicInvoke()!));

    public static Ledger Create() => (Ledger)(object)Create<IXrplClientService, Ledger>();

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var name = method!.Name;
        Calls.Add($"{name}({string.Join(",", args ?? [])})");
        return name switch
        {
            "AccountInfo" => Task.FromResult(new AccountInfo { AccountData = Account }),
            "get_AccountNotifier" => Notifier,
            "get_LineReserveFee" => new Currency { Value = "2000000" },
            "get_AccReserveFee" => new Currency { Value = "10000000" },
            "AllAccountLines" => Task.FromResult(Lines.ToList()),
            "add_OnConnected" => Add(args![0]!),
            "AllAccountObjects" => Task.FromResult(Objects.ToList()),
            "AccountTransactions" => TxPage((AccountTransactionsRequest)args![0]!),
            "GetBalanceChanges" => Task.FromResult<List<AccountBalanceChanges>?>([]),
            "SubscribeAccount" => Task.FromResult<object>(null!),
            "ReconnectAsync" or "InitFeeInfo" => Task.CompletedTask,
            "WalletFromSeed" or "WalletFromXumm" or "WalletFromMnemonic" => Task.FromResult(new XrplWallet { ClassicAddress = Address }),
            _ when name.StartsWith("add_") || name.StartsWith("remove_") => null,
            _ => throw new NotSupportedException(name),
        };
    }

    private Task<AccountTransactions?> TxPage(AccountTransactionsRequest request)
    {
        TxMarkers.Add(request.Marker);
        return Task.FromResult<AccountTransactions?>(new AccountTransactions { Marker = TxMarkers.Count, Transactions = [] });
    }

    private object? Add(object handler)
    {
        _connected.Add((Delegate)handler);
        return null;
    }
}
