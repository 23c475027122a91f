/*
 * Reads and writes the app's settings in local storage, one key per setting, and builds a
 * SettingDto snapshot of them. It also stores the passcode as a fresh salt, a key derived from the
 * passcode and salt, and that key's hash. The wallets' key is stored encrypted under the
 * passcode's key, so AuthService.CheckPasswordAsync can later check the hash and decrypt it.
 * EraseDataAsync clears all storage and then ends the process.
 */
using System.Security.Cryptography;
using Wallet.Storage.Storage;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Settings;
using static ZenriTro.Application.Helpers.Cryptography;

namespace ZenriTro.Application.Services.Settings;

internal sealed class SystemService : ISystemService
{

    private readonly ILocalStorageService _storage;

    public SystemService(ILocalStorageService storage)
    {
        _storage = storage;
    }

    public async Task<bool> EraseDataAsync()
    {
        await _storage.ClearAsync();

        // Thread.Sleep blocks the calling thread for one second between clearing storage and
        // Environment.Exit, which ends the process and does not return to the caller.
        Thread.Sleep(1000);

        Environment.Exit(0);

        return true;
    }

    public async Task<SettingDto> Get()
    {
        // AutoLock is stored in seconds and divided with integer division, so 90 seconds reads as
        // 1 minute, and ShowBalance is the inverse of the stored hide flag. Each value is awaited
        // in turn.
        return new SettingDto
        {
            AutolockMinutes = await _storage.GetIntAsync(LocalStorageKeys.AutoLock, 0) / 60,
            EraseDataAfter10FailedAttempts = await GetEraseDataAsync(),
            Server = await GetServerAsync(),
            Language = await GetLanguageAsync(),
            Currency = await GetCurrencyAsync(),
            ShowBalance = !await GetHideBalanceFlagAsync()
        };
    }

    public async Task<AppInfo> GetAppInfoAsync()
    {
        return await _storage.GetAsync<AppInfo>(LocalStorageKeys.Sys);
    }

    public async Task<string> GetCurrencyAsync()
    {
        return (await _storage.GetAsync(LocalStorageKeys.Currency)) ?? string.Empty;
    }

    public async Task<string> GetLanguageAsync()
    {
        return (await _storage.GetAsync(LocalStorageKeys.Language)) ?? string.Empty;
    }

    public async Task<string> GetServerAsync()
    {
        return (await _storage.GetAsync(LocalStorageKeys.ServerId)) ?? string.Empty;
    }

    public async Task SetAppInfoAsync(AppInfo appInfo)
    {
        await _storage.SetAsync(LocalStorageKeys.Sys, appInfo);
    }

    public async Task SetCurrencyAsync(string value)
    {
        await _storage.SetAsync(LocalStorageKeys.Currency, value);
    }

    public async Task SetLanguageAsync(string value)
    {
        await _storage.SetAsync(LocalStorageKeys.Language, value);
    }

    public async Task SetServerAsync(string value)
    {
        await _storage.SetAsync(LocalStorageKeys.ServerId, value);
    }

    public async Task<bool> GetHideBalanceFlagAsync()
    {
        return await _storage.GetBooleanAsync(LocalStorageKeys.HideBalance, false);
    }

    public async Task SetShowBalanceFlagAsync(bool value)
    {
        await _storage.SetAsync(LocalStorageKeys.HideBalance, value);
    }

    public async Task SetPasswordAsync(string password)
    {
        string? existPasswordMD5 = await _storage.GetAsync(LocalStorageKeys.Password);
        // A new salt on every call means the stored hash changes even when the same passcode is
        // set again.
        string salt = NewSalt();
        byte[] passcodeKey = PasscodeKey(password, salt);
        await _storage.SetAsync(LocalStorageKeys.Password, PasscodeHash(passcodeKey, salt));
        // The wallets' key, open since sign-in or new with a first passcode, is stored under the new
        // passcode's key.
        AuthService.WalletKey ??= RandomNumberGenerator.GetBytes(32);
        // The wallets' key is kept as Base64 text before encryption, and reusing the open key
        // instead of making a new one keeps text already stored under it readable after a passcode
        // change.
        await _storage.SetAsync(LocalStorageKeys.WalletKey, Encrypt(Convert.ToBase64String(AuthService.WalletKey), passcodeKey));
    }

    public async Task<bool> GetBiometricAuthenticationAsync()
    {
        return await _storage.GetBooleanAsync(LocalStorageKeys.BiometricAuthentication, false);
    }

    public async Task SetBiometricAuthenticationAsync(bool value)
    {
        await _storage.SetAsync(LocalStorageKeys.BiometricAuthentication, value);
    }

    public async Task<bool> GetEraseDataAsync()
    {
        return await _storage.GetBooleanAsync(LocalStorageKeys.EraseData, false);
    }

    public async Task SetEraseDataAsync(bool value)
    {
        await _storage.SetAsync(LocalStorageKeys.EraseData, value);
    }

    public async Task<List<AutoLockDto>> GetAutoLockAsync()
    {
        var autoLocks = Data.AutoLocks;
        int val = await _storage.GetIntAsync(LocalStorageKeys.AutoLock, 0);
        // Marks as selected the option whose Value equals the stored seconds; with nothing stored,
        // 0 selects any option whose Value is 0.
        return autoLocks.Select(x => new AutoLockDto(x.Text, x.Value, x.Value == val)).ToList();
    }

    public async Task SetAutoLockAsync(int value)
    {
        await _storage.SetAsync(LocalStorageKeys.AutoLock, value);
    }

}
