/*
 * Password sign-in contract with a synchronous IsAuthenticated check, a registration check, a
 * password check, logout, and an auto-lock date that SetAutoLockDateAsync sets.
 */
namespace ZenriTro.Application.Services.Settings
{
    public interface IAuthService
    {
        bool IsAuthenticated();

        Task<bool> AuthenticateAsync(string password);

        Task<bool> CheckPasswordAsync(string password);

        Task<bool> Logout();

        Task<bool> IsRegisteredAsync();

        DateTime GetAutoLockDate();

        ValueTask SetAutoLockDateAsync();
    }
}
