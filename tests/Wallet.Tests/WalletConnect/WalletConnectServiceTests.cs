/*
 * Runs the app's WalletConnect service end to end against a local dApp. Wallet, navigation and
 * ledger services are DispatchProxy fakes, and every navigation is recorded in _goTo. Each test
 * pairs a dApp and follows the proposal or request into session storage, where the service leaves
 * the details the confirm page would read. The test then answers in that page's place through
 * ApproveSessionAsync or ReturnSessionResponse. Two Start calls share _js, so a second service
 * reloads the sessions the first one saved.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using Reown.Core;
using Reown.Sign;
using Reown.Sign.Models;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Storage.Storage;
using Wallet.Storage.Web.IoC;
using Wallet.Tests.Support;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.IoC;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.WalletConnect;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;

namespace Wallet.Tests.WalletConnect;

/// <summary>
/// WalletConnectService from the app's own registrations, over in-memory browser storage, with a
/// local dApp on the stand-in's in-process relay. Wallets, navigation and the ledger client are fakes.
/// </summary>
public class WalletConnectServiceTests
{
    private const string Account = "rHb9CJAWyB4rj91VRWn96DkukG4bwdtyTh";
    private const string Destination = "rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe";

    private readonly MemoryJSRuntime _js = new();
    /// <summary>
    /// Each GoTo call as url and context, in call order, so tests can check which page was opened
    /// and with which object.
    /// </summary>
    private readonly List<(string Url, object Context)> _goTo = new();

    /// <summary>Answers only the members a test names; anything else fails the test.</summary>
    public class Fake<T> : DispatchProxy
    {
        /// <summary>
        /// Set by Of; Invoke forwards every interface call here with its MethodInfo and arguments,
        /// and the default throws with the member name.
        /// </summary>
        public Func<MethodInfo, object?[]?, object?> Answer = (m, _) => throw new NotSupportedException(m.Name);
        protected override object? Invoke(MethodInfo? method, object?[]? args) => Answer(method!, args);

        public static T Of(Func<MethodInfo, object?[]?, object?> answer)
        {
            // DispatchProxy.Create returns a T whose calls land in Invoke. Casting through object
            // reaches the Fake<T> instance so its answer can be installed.
            var fake = DispatchProxy.Create<T, Fake<T>>();
            ((Fake<T>)(object)fake!).Answer = answer;
            return fake;
        }
    }

    private (IWalletConnectService Service, ServiceProvider Provider) Start()
    {
        var services = new ServiceCollection()
            .AddSingleton<IJSRuntime>(_js)
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddStorageServices()
            .AddAppServices()
            .AddSingleton(Fake<IWalletsService>.Of((m, _) => m.Name == nameof(IWalletsService.GetCurrentWalletClassicAddress)
                ? Task.FromResult(Account) : throw new NotSupportedException(m.Name)))
            .AddSingleton(Fake<IAppNavigationService>.Of((m, a) =>
            {
                // Only the two-argument GoTo is expected. Its url and context are recorded, and
                // null serves as the return value of the void call.
                if (m.Name != nameof(IAppNavigationService.GoTo) || a!.Length != 2) throw new NotSupportedException(m.Name);
                _goTo.Add(((string)a[0]!, a[1]!));
                return null;
            }))
            .AddSingleton(Fake<IXrplClientService>.Of((m, _) => throw new NotSupportedException(m.Name)));
        var provider = services.BuildServiceProvider();
        var service = provider.GetRequiredService<IWalletConnectService>();
        // Initialization is waited on here, so each test gets a service that has already loaded
        // any sessions in localStorage.
        service.InitializeAsync().GetAwaiter().GetResult();
        return (service, provider);
    }

    private static LocalDapp Dapp(string name, params string[] namespaces)
    {
        var required = new RequiredNamespaces();
        // With no namespaces given, the dApp asks only for xrpl. Each namespace asks for chain
        // name:1 and method name_signTransaction, the values the details keys are checked against.
        foreach (var @namespace in namespaces.DefaultIfEmpty("xrpl"))
            required[@namespace] = new() { Chains = [$"{@namespace}:1"], Methods = [$"{@namespace}_signTransaction"], Events = [] };
        return LocalDapp.Create(required, new(),
            new Metadata { Name = name, Url = "http://127.0.0.1:5173", Description = $"{name} dApp", Icons = ["http://127.0.0.1:5173/icon.png"] });
    }

    private static Task<TransactionDetailsDto?> StoredDetails(ServiceProvider provider) =>
        provider.GetRequiredService<ISessionStorageService>().GetAsync<TransactionDetailsDto>(SessionStorageKeys.TransactionDetails);

    private async Task<(LocalDapp, Session)> ConnectAsync(IWalletConnectService service, ServiceProvider provider, string name)
    {
        var dapp = Dapp(name);
        await service.PairAsync(dapp.Uri);
        // The confirm page is skipped: the stored proposal is approved at once for the fixed
        // account.
        await service.ApproveSessionAsync((await StoredDetails(provider))!.Proposal!.Value, Account);
        return (dapp, await dapp.WaitForSessionAsync());
    }

    [Fact]
    public async Task PairingUri_StoresTheProposalForTheConfirmPage_EveryNamespaceListed()
    {
        var (service, provider) = Start();
        var dapp = Dapp("Exchange", "xrpl", "eip155");

        await service.PairAsync(dapp.Uri);

        var details = await StoredDetails(provider);
        // Pairing opens the confirm page with the same object that was stored, since the session
        // store hands back instances.
        Assert.Equal(("./transaction/confirm", (object)details!), _goTo.Single());
        Assert.Equal(("Auth", Account, "Exchange", "Exchange dApp"), (details.Type, details.Account, details.ServiceName, details.Memo));
        Assert.Equal(dapp.Proposal.Id, details.Proposal!.Value.Id);
        // Namespaces appear as keys numbered from 1, in the order the dApp listed them.
        Assert.Equal("xrpl", details.Details["namespace_1"]);
        Assert.Equal("xrpl:1", details.Details["chain_1"]);
        Assert.Equal("xrpl_signTransaction", details.Details["method_1"]);
        Assert.Equal(("eip155", "eip155:1", "eip155_signTransaction"), (details.Details["namespace_2"], details.Details["chain_2"], details.Details["method_2"]));

        await service.ApproveSessionAsync(details.Proposal.Value, Account);
        // Approval grants every requested namespace, eip155 included, not just xrpl.
        Assert.Equal(["xrpl", "eip155"], (await dapp.WaitForSessionAsync()).Namespaces.Keys);
    }

    [Fact]
    public async Task ProposalWithoutXrplNamespace_IsRejectedWithoutAsking()
    {
        var (service, _) = Start();
        var dapp = Dapp("Other chain", "eip155");

        await service.PairAsync(dapp.Uri);

        // The dApp sees the rejection as an exception, while the wallet neither navigates nor
        // keeps a session.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(dapp.WaitForSessionAsync);
        Assert.Equal("Must contain xrpl network Namespace.", error.Message);
        Assert.Empty(_goTo);
        Assert.Empty(service.GetAllActiveSessions());
    }

    [Fact]
    public async Task Approval_GivesASessionListedWithItsAccount()
    {
        var (service, provider) = Start();

        var (_, session) = await ConnectAsync(service, provider, "Exchange");

        // The session lists the account as namespace, chain id and address joined by colons.
        Assert.Equal($"xrpl:1:{Account}", session.Namespaces["xrpl"].Accounts.Single());
        var listed = service.GetAllActiveSessions().Single();
        Assert.Equal((session.Topic, "Exchange", Account, "http://127.0.0.1:5173/icon.png"), (listed.Topic, listed.Name, listed.Account, listed.Icon));
        Assert.True(service.SessionExist(session.Topic));
    }

    [Fact]
    public async Task SignRequest_ReachesTheConfirmPage_AndItsResultOrErrorGoesBack()
    {
        var (service, provider) = Start();
        var (dapp, _) = await ConnectAsync(service, provider, "Exchange");
        var txJson = new JObject
        {
            ["TransactionType"] = "Payment", ["Account"] = Account, ["Destination"] = Destination, ["Amount"] = "1000000"
        };

        // The request is not awaited: the dApp's task stays pending until the wallet returns a
        // response.
        var signed = dapp.RequestAsync("xrpl_signTransaction", new JObject { ["tx_json"] = txJson, ["autofill"] = false }.ToString());
        var details = await StoredDetails(provider);
        Assert.Equal("./transaction/confirm", _goTo.Last().Url);
        // The tx_json is read into a transaction class that implements IPayment, and autofill
        // false is carried into the details.
        var payment = Assert.IsAssignableFrom<IPayment>(details!.Tx);
        Assert.Equal(Destination, payment.Destination);
        Assert.Equal(("Payment", "Exchange", false), (details.Type, details.ServiceName, details.Autofill));
        Assert.False(signed.IsCompleted);

        // Filling Response on the stored request stands for the confirm page signing.
        // ReturnSessionResponse sends it, and the dApp's task completes with that tx_json.
        details.DAppRequest.Response = new XrplSignTransactionResult { tx_json = "12000022" };
        await service.ReturnSessionResponse(details.DAppRequest);
        Assert.Equal("12000022", (string)JObject.Parse(await signed)["tx_json"]!);

        var cancelled = dapp.RequestAsync("xrpl_signTransaction", new JObject { ["tx_json"] = txJson }.ToString());
        details = await StoredDetails(provider);
        // Leaving autofill out of the request makes the stored details default to autofill true.
        Assert.True(details!.Autofill);
        // An Error in place of a Response reaches the dApp as an exception carrying that message.
        details.DAppRequest.Error = new() { Message = "Cancelled by user" };
        await service.ReturnSessionResponse(details.DAppRequest);
        Assert.Equal("Cancelled by user", (await Assert.ThrowsAsync<InvalidOperationException>(() => cancelled)).Message);
    }

    [Fact]
    public async Task DroppingOneSession_ThenClearingAll_KeepsOtherLocalStorage()
    {
        var (service, provider) = Start();
        // An unrelated key, there so the test can show that clearing leaves it alone.
        _js.Local["wallets"] = "[1]";
        var (first, one) = await ConnectAsync(service, provider, "A");
        var (second, two) = await ConnectAsync(service, provider, "B");
        // WalletConnect state is kept in localStorage under keys that start with wc@2:.
        Assert.Contains(_js.Local.Keys, k => k.StartsWith("wc@2:"));

        await service.DropSessionAsync(one.Topic);
        Assert.Equal(["B"], service.GetAllActiveSessions().Select(s => s.Name));
        // The dApp sees the drop too: a further request on that session fails.
        await Assert.ThrowsAsync<InvalidOperationException>(() => first.RequestAsync("xrpl_signTransaction", "{}"));

        await service.ClearAsync();
        Assert.Empty(service.GetAllActiveSessions());
        // After clearing only the wallets key remains, so ClearAsync removes its own wc@2: entries
        // and nothing else.
        Assert.Equal(["wallets"], _js.Local.Keys);
        await Assert.ThrowsAsync<InvalidOperationException>(() => second.RequestAsync("xrpl_signTransaction", "{}"));
    }

    [Fact]
    public async Task Sessions_AreReloadedFromLocalStorage_AndStillReachTheDapp()
    {
        var (service, provider) = Start();
        var (dapp, session) = await ConnectAsync(service, provider, "Exchange");

        // A second Start over the same _js acts as an app restart that reads the saved sessions.
        var (restarted, restartedProvider) = Start();

        Assert.Equal([(session.Topic, Account)], restarted.GetAllActiveSessions().Select(s => (s.Topic, s.Account)));
        var pending = dapp.RequestAsync("xrpl_signTransaction", "{\"tx_json\":{\"TransactionType\":\"Payment\",\"Account\":\"" + Account + "\",\"Destination\":\"" + Destination + "\",\"Amount\":\"1\"}}");
        // The reloaded service receives the request and stores it for the confirm page under the
        // old topic.
        Assert.Equal(session.Topic, (await StoredDetails(restartedProvider))!.DAppRequest.Topic);
        Assert.False(pending.IsCompleted);
    }
}
