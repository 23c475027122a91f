/*
 * Creates one in-memory logger per category name and keeps it on the latest options. Each logger
 * holds a delegate that returns the provider's current configuration, which the options change
 * callback replaces.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Collections.Concurrent;

namespace AlvaRia.Logging;

internal class AppLoggerProvider : ILoggerProvider
{
    private readonly IDisposable _onChangeToken;
    private AppLoggerConfiguration _currentConfig;
    /// <summary>
    /// Category names match case-insensitively, so differently cased names share one logger.
    /// </summary>
    private readonly ConcurrentDictionary<string, AppLogger> _loggers = new(StringComparer.OrdinalIgnoreCase);

    public AppLoggerProvider(
        IOptionsMonitor<AppLoggerConfiguration> config)
    {
        _currentConfig = config.CurrentValue;
        _onChangeToken = config.OnChange(updatedConfig => _currentConfig = updatedConfig);
    }

    public ILogger CreateLogger(string categoryName) =>
        _loggers.GetOrAdd(categoryName, name => new AppLogger(name, GetCurrentConfig));

    private AppLoggerConfiguration GetCurrentConfig() => _currentConfig;

    public void Dispose()
    {
        _loggers.Clear();
        _onChangeToken?.Dispose();
    }
}
