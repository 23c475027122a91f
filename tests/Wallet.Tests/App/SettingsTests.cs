/*
 * Exercises the passcode handling of IAuthService and ISystemService over the in-memory browser
 * storage, then the first-run migration action. The tests read and write the storage keys
 * Password, PasswordErrorCount and EraseData directly. The erase test puts the Eraser proxy in
 * place of ISystemService, so the tenth failure is counted instead of carried out.
 */
using System.Reflection;
using DRAROVIO.Application.Core.StartUpActions;
using Microsoft.Extensions.DependencyInjection;
using ZenriTro.Application.Helpers;
using ZenriTro.Application.Services.Servers;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Wallet;

namespace Wallet.Tests.App;

/// <summary>
/// xUnit runs test classes that share a collection name one after another rather than in parallel.
/// </summary>
[Collection("Passcode")]
public class SettingsTests
{
    [Fact]
    public async Task PasscodeIsStoredSaltedCheckedAndFailuresAreCountedUntilASuccess()
    {
        await using var app = new AppHost();
        await app.Get<ISystemService>().SetPasswordAsync("1234");
        var auth = app.Get<IAuthService>();

        Assert.True(await auth.IsRegisteredAsync());
        var stored = app.Js.Local["Password"];
        // The stored value is 32 hex digits, a dollar sign, then 64 hex digits.
        Assert.Matches("^[0-9a-f]{32}\\$[0-9a-f]{64}$", stored);
        await app.Get<ISystemService>().SetPasswordAsync("1234");
        // Storing the same passcode again must give a different value, so the salted value is not
        // fixed by the passcode alone.
        Assert.NotEqual(stored, app.Js.Local["Password"]);

        Assert.False(await auth.AuthenticateAsync("0000"));
        Assert.False(await auth.CheckPasswordAsync("1111"));
        // Both AuthenticateAsync and CheckPasswordAsync add to the one failure count, which goes
        // from 0 to 1 to 2.
        Assert.Equal("2", app.Js.Local["PasswordErrorCount"]);

        Assert.True(await auth.AuthenticateAsync("1234"));
        Assert.True(auth.IsAuthenticated());
        Assert.Equal("0", app.Js.Local["PasswordErrorCount"]);

        // A passcode stored as MD5 by an earlier version still signs in, and is stored salted.
        app.Js.Local["Password"] = Cryptography.MD5("1234");
        Assert.True(await auth.CheckPasswordAsync("1234"));
        // After an MD5 match the value is rewritten in the salted form, and the next check must
        // still accept the passcode from that form.
        Assert.Matches("^[0-9a-f]{32}\\$", app.Js.Local["Password"]);
        Assert.True(await auth.CheckPasswordAsync("1234"));
    }

    /// <summary>Records EraseDataAsync, since the real one ends the process; a passcode stored again is let be.</summary>
    public class Eraser : DispatchProxy
    {
        public int Erased;

        /// <summary>
        /// EraseDataAsync counts the call and returns a completed Task&lt;bool&gt; that is always
        /// true. SetPasswordAsync returns a completed Task. Any other member throws
        /// NotSupportedException, so an unexpected call fails the test.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name == nameof(ISystemService.EraseDataAsync)
            ? Task.FromResult(++Erased > 0)
            : method.Name == nameof(ISystemService.SetPasswordAsync) ? Task.CompletedTask : throw new NotSupportedException(method.Name);
    }

    [Theory]
    [InlineData("false", 0)]
    [InlineData("true", 1)]
    public async Task TenthFailedPasscodeErasesOnlyWhenTheSettingIsOn(string eraseData, int erased)
    {
        var eraser = (Eraser)(object)DispatchProxy.Create<ISystemService, Eraser>();
        await using var app = new AppHost(configure: s => s.AddSingleton((ISystemService)(object)eraser));
        app.Js.Local["Password"] = Cryptography.MD5("1234");
        app.Js.Local["EraseData"] = eraseData;
        // Starting from 8, the next wrong passcode is the ninth and erases nothing. The one after
        // it is the tenth and erases once, but only when EraseData is "true".
        app.Js.Local["PasswordErrorCount"] = "8";
        var auth = app.Get<IAuthService>();

        Assert.False(await auth.CheckPasswordAsync("0000"));
        Assert.Equal(0, eraser.Erased);

        Assert.False(await auth.CheckPasswordAsync("0000"));
        Assert.Equal(erased, eraser.Erased);

        // A right passcode after ten failures resets the count and erases nothing.
        Assert.True(await auth.CheckPasswordAsync("1234"));
        Assert.Equal(erased, eraser.Erased);
    }

    [Fact]
    public async Task FirstRunWritesTheDefaultsFoldersAndServers()
    {
        await using var app = new AppHost();
        app.Js.Local["left-over"] = "x";

        await app.Get<IAppMigrationAction>().UpAsync();

        Assert.False(app.Js.Local.ContainsKey("left-over"));
        var settings = await app.Get<ISystemService>().Get();
        Assert.Equal(("en", "usd"), (settings.Language, settings.Currency));
        Assert.Equal(["Default", "Primary", "Secondary"],
            (await app.Get<IWalletFolderService>().GetAllAsync()).Select(x => x.Name));
        var servers = app.Get<IServersService>();
        Assert.Equal(4, (await servers.GetAllAsync()).Count);
        Assert.Equal("wss://s1.ripple.com", (await servers.GetCurrentServerAsync()).Host);
        // Calls records each invoked ledger member as name(args), so this checks that the first
        // run made no reconnect call.
        Assert.DoesNotContain(app.Ledger.Calls, c => c.StartsWith("ReconnectAsync"));
    }

    [Fact]
    public async Task FirstRunLeavesAnInstallOfTheOldStartAsItIs()
    {
        await using var app = new AppHost();
        app.Js.Local["_sys"] = """{"Version":2}""";
        app.Js.Local["WalletId"] = "3";

        await app.Get<IAppMigrationAction>().UpAsync();

        // With _sys present, the storage is left with exactly these two keys, in this order.
        Assert.Equal(["_sys", "WalletId"], app.Js.Local.Keys);
    }
}
