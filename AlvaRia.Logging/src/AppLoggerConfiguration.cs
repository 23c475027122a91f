/*
 * Settings for the in-memory logger: a cap on kept entries and a minimum level.
 */
using Microsoft.Extensions.Logging;

namespace AlvaRia.Logging;

public sealed class AppLoggerConfiguration
{
    public int MaxMessageCount { get; set; } = 50;
    public LogLevel MinimalLogLevel { get; set; } = LogLevel.Debug;
}
