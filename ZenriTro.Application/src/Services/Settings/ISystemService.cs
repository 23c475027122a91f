/*
 * Reads and writes system settings through async get/set pairs: app info, language, currency,
 * server, balance visibility, biometrics, erase-data and auto-lock. Get returns them as one
 * SettingDto, and the password has only a setter.
 */
using ZenriTro.Application.Dtos.Settings;

namespace ZenriTro.Application.Services.Settings
{
    /// <summary>
    /// Предоставляет методы для работы с системными параметрами
    /// </summary>
    public interface ISystemService
    {
        Task<AppInfo> GetAppInfoAsync();
        Task SetAppInfoAsync(AppInfo appInfo);
        Task<string> GetLanguageAsync();
        Task SetLanguageAsync(string value);
        Task<string> GetCurrencyAsync();
        Task SetCurrencyAsync(string value);
        Task<string> GetServerAsync();
        Task SetServerAsync(string value);
        /// <summary>
        /// Reading and writing balance visibility use opposite names, hide for the getter and show
        /// for the setter.
        /// </summary>
        Task<bool> GetHideBalanceFlagAsync();
        Task SetShowBalanceFlagAsync(bool value);
        Task<SettingDto> Get();

        Task<bool> EraseDataAsync();

        Task SetPasswordAsync(string password);

        Task<bool> GetBiometricAuthenticationAsync();
        
        Task SetBiometricAuthenticationAsync(bool value);

        Task<bool> GetEraseDataAsync();

        Task SetEraseDataAsync(bool value);

        Task<List<AutoLockDto>> GetAutoLockAsync();

        /// <summary>
        /// Auto-lock is set by an int but read back as a list of AutoLockDto items.
        /// </summary>
        Task SetAutoLockAsync(int value);
    }
}
