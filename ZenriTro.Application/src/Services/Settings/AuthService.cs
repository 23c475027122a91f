using Wallet.Storage.Storage;
using ZenriTro.Application.Constants;
using static ZenriTro.Application.Helpers.Cryptography;

namespace ZenriTro.Application.Services.Settings;

internal class AuthService : IAuthService
{
    private readonly ILocalStorageService _storage;
    private readonly ISystemService _systemService;
    private const int MaxErrorLoginCount = 10;

    private static bool _isAuthenticated = false;

    /// <summary>
    /// The key that wallets' key text is stored under: kept in storage only under the passcode's key,
    /// opened by a right passcode and dropped on logout.
    /// </summary>
    internal static byte[]? WalletKey { get; set; }
    private static DateTime _autoLockDate = DateTime.Now;

    public AuthService(ILocalStorageService storage, ISystemService systemService)
    {
        _storage = storage;
        _systemService = systemService;
    }

    public async Task<bool> AuthenticateAsync(string password)
    {
        _isAuthenticated = await CheckPasswordAsync(password);
        return _isAuthenticated;
    }

    public async Task<bool> CheckPasswordAsync(string password)
    {
        string existPasswordHash = await _storage.GetAsync(LocalStorageKeys.Password);
        int errorLoginCount = await _storage.GetIntAsync(LocalStorageKeys.PasswordErrorCount, 0);

        // The passcode's key is derived once: its hash checks the passcode, and it opens the wallets'
        // key. A passcode stored as plain MD5 by an earlier version has no salt.
        string? salt = existPasswordHash?.Split('$') is [var s, _] ? s : null;
        byte[]? passcodeKey = salt is null ? null : PasscodeKey(password, salt);
        bool result = passcodeKey is null ? MD5(password) == existPasswordHash : PasscodeHash(passcodeKey, salt!) == existPasswordHash;
        string? walletKey = result ? await _storage.GetAsync(LocalStorageKeys.WalletKey) : null;
        if (result && (passcodeKey is null || walletKey is null))
        {
            // Stored by an earlier version as MD5, or with no wallets' key: stored again salted, with one.
            await _systemService.SetPasswordAsync(password);
        }
        else if (result)
        {
            WalletKey = Convert.FromBase64String(Decrypt(walletKey!, passcodeKey!));
        }

        await _storage.SetAsync(LocalStorageKeys.PasswordErrorCount, result ? 0 : ++errorLoginCount);
        if (!result && errorLoginCount >= MaxErrorLoginCount)
        {
            bool isErasable = await _storage.GetBooleanAsync(LocalStorageKeys.EraseData, false);
            if (isErasable)
            {
                await _systemService.EraseDataAsync();
            }
        }

        return result;
    }

    public bool IsAuthenticated()
    {
        return _isAuthenticated;
    }
    
    public async Task<bool> IsRegisteredAsync()
    {
        string passwordHash = await _storage.GetAsync(LocalStorageKeys.Password);
        return !string.IsNullOrWhiteSpace(passwordHash);
    }

    public async ValueTask SetAutoLockDateAsync()
    {
        int seconds = await _storage.GetIntAsync(LocalStorageKeys.AutoLock, 0);
        _autoLockDate = DateTime.Now.AddSeconds(seconds); 
    }

    public DateTime GetAutoLockDate()
    {
        return _autoLockDate;
    }

    public Task<bool> Logout()
    {
        _isAuthenticated = false;
        WalletKey = null;
        return Task.FromResult(false);
    }
}
