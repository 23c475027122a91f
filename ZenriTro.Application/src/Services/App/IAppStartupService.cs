/*
 * Startup contract split into a core initialization step and a full initialization step.
 */
namespace ZenriTro.Application.Services.App
{
    public interface IAppStartupService
    {
        Task InitializeCoreAsync();

        Task InitializeAsync();
    }
}
