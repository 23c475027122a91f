/*
 * Exposes the running app's version as display text.
 */
namespace ZenriTro.Application.Services.App
{
    public interface IAppInfoService
    {
        string GetAppVersionString();
    }
}
