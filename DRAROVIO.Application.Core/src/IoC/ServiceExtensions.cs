/*
 * Registers the two initializer services and gives callers chainable methods to add startup
 * actions. Each action is registered as transient against its interface. The initializers then
 * receive every implementation as an IEnumerable, which the default container yields in
 * registration order.
 */
using Microsoft.Extensions.DependencyInjection;
using DRAROVIO.Application.Core.Services;
using DRAROVIO.Application.Core.StartUpActions;

namespace DRAROVIO.Application.Core.IoC;

public static class ServiceExtensions
{
    public static IServiceCollection AddAppInitializer(this IServiceCollection services)
    {
        services.AddTransient<IAppCoreInitializerService, AppCoreInitializerService>();
        services.AddTransient<IAppInitializerService, AppInitializerService>();

        return services;
    }

    /// <summary>
    /// This uses AddTransient rather than TryAdd, so registering the same type twice makes it run
    /// twice and adds two progress steps.
    /// </summary>
    public static IServiceCollection RegisterInitCoreAction<T>(
        this IServiceCollection services
    )
        where T : class, IAppInitCoreAction
    {
        services.AddTransient<IAppInitCoreAction, T>();
        return services;
    }

    public static IServiceCollection RegisterInitAction<T>(this IServiceCollection services)
        where T : class, IAppInitAction
    {
        services.AddTransient<IAppInitAction, T>();
        return services;
    }

    public static IServiceCollection RegisterMigrationAction<T>(this IServiceCollection services)
        where T : class, IAppMigrationAction
    {
        services.AddTransient<IAppMigrationAction, T>();
        return services;
    }

    public static IServiceCollection RegisterCompleteInitAction<T>(this IServiceCollection services)
        where T : class, IAppCompleteInitAction
    {
        services.AddTransient<IAppCompleteInitAction, T>();
        return services;
    }
}
