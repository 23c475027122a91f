/*
 * Partial IAppStartUpService implementation that stores injected migration services and a logger.
 * This part declares no methods.
 */
using Microsoft.Extensions.Logging;

namespace DRAROVIO.Application.Core.Services;

internal partial class AppStartUpService(
    IEnumerable<IAppMigrationService> migrations,
    ILogger<AppStartUpService> logger
) : IAppStartUpService
{
    private readonly IEnumerable<IAppMigrationService> _migrations = migrations;
    private readonly ILogger<AppStartUpService> _logger = logger;
}
