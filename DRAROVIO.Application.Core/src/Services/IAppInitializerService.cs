/*
 * Callers get the progress tracker first, then run the staged initialization.
 */
using DRAROVIO.Application.Core.Classes;

namespace DRAROVIO.Application.Core.Services;

public interface IAppInitializerService
{
    StartUpProgress PrepareProgress();
    ValueTask InitializeAsync();
}
