namespace ZenriTro.Application.Services.DeviceInfo
{
    /// <summary>
    /// Сервис для информации об устройстве
    /// </summary>
    public interface IDeviceInfoService
    {
        bool IsAndroid();

        bool IsIOS();

        /// <summary>
        /// Device information queries.
        /// </summary>
        bool IsPhone();

        /// <summary>
        /// Возвращает имя устройства
        /// </summary>
        string GetName();
    }
}
