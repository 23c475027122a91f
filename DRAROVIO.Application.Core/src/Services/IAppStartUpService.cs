/*
 * Startup contract with a plain update and an update taking a version string.
 */
namespace DRAROVIO.Application.Core.Services;

public interface IAppStartUpService
{
    ValueTask UpdateAsync();
    ValueTask UpdateToAsync(string version);
}
