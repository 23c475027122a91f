/*
 * Asynchronously reports whether camera access is enabled on the device.
 */
namespace ZenriTro.Application.Services.DevicePermissions
{
    public interface IDevicePermissionsService
    {
        Task<bool> CameraIsEnabledAsync();
    }
}
