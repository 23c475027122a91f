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

        bool result = PasscodeMatches(password, existPasswordHash);
        // A passcode stored as plain MD5 by an earlier version is stored salted once it matches.
        if (result && !existPasswordHash.Contains('$'))
        {
            await _storage.SetAsync(LocalStorageKeys.Password, PasscodeHash(password));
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
    
    public async Task<bool> IsRegistredAsync()
    {
        string existPasswordMD5 = await _storage.GetAsync(LocalStorageKeys.Password);
        return !string.IsNullOrWhiteSpace(existPasswordMD5);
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
        return Task.FromResult(false);
    }
}
