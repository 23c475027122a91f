/*
 * Opens a URL outside the app, asynchronously.
 */
namespace ZenriTro.Application.Services.AppNavigation
{
    public interface IBrowserService
    {
        Task OpenExternalAsync(string url);
    }
}
