/*
 * Keeps recent log entries in memory: every logger instance appends to one static list, which the
 * log service reads and clears. Filtering and the size limit use the configuration fetched through
 * a delegate on each call.
 */
using Microsoft.Extensions.Logging;

namespace AlvaRia.Logging;

public class AppLogger : ILogger
{
    /// <summary>
    /// One list is shared by all logger instances and categories.
    /// </summary>
    internal static List<AppLogMessage> Messages = new();

    private string _name { get; }
    private readonly Func<AppLoggerConfiguration> _getCurrentConfig;

    public static AppLoggerConfiguration Configuration { get; } = new();

    public AppLogger(string name, Func<AppLoggerConfiguration> getCurrentConfig)
    {
        _name = name;
        _getCurrentConfig = getCurrentConfig;
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        return null;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // With the default Debug minimum, only Trace entries are dropped.
        return logLevel >= _getCurrentConfig().MinimalLogLevel;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }

        // Loggers on other threads and the log service share the list, so each change holds its lock.
        lock (Messages)
        {
            Messages.Add(new AppLogMessage
            {
                Date = DateTime.UtcNow,
                LogLevel = logLevel,
                Location = _name,
                Message = formatter(state, exception),
                Exception = exception
            });

            // Evicts only the oldest entry per call; with the default limit of 50, the 51st entry
            // pushes out the first.
            if (Messages.Count > _getCurrentConfig().MaxMessageCount)
            {
                Messages.RemoveAt(0);
            }
        }
    }
}
