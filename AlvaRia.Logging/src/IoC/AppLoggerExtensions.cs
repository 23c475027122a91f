/*
 * Registers the in-memory logger provider; the overload with a configure action also sets its
 * options and registers the log service.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using AlvaRia.Logging.Services;

namespace AlvaRia.Logging.IoC;

public static class AppLoggerExtensions
{
    public static ILoggingBuilder AddAppLogger(this ILoggingBuilder builder)
    {
        // TryAddEnumerable adds the provider only once, even when both overloads run.
        builder.Services.TryAddEnumerable(
            ServiceDescriptor.Singleton<ILoggerProvider, AppLoggerProvider>());
        return builder;
    }

    public static ILoggingBuilder AddAppLogger(this ILoggingBuilder builder, Action<AppLoggerConfiguration> configure)
    {
        builder.AddAppLogger();
        builder.Services.Configure(configure);
        builder.Services.AddSingleton<ILogService, LogService>();
        return builder;
    }
}
