/*
 * Registers the MAUI implementation that stores the last migration name in secure storage with
 * dependency injection.
 */
using Microsoft.Extensions.DependencyInjection;

using DRAROVIO.Application.Core.Maui.Services;
using DRAROVIO.Application.Core.Services;

namespace DRAROVIO.Application.Core.Maui.IoC
{
    public static class ServiceExtensions
    {
        public static IServiceCollection AddAppInitializerStorage(this IServiceCollection services)
        {
            // Each resolve gets a new instance, which holds no state of its own because its
            // storage key is static.
            services.AddTransient<IAppSysStorage, AppSysStorage>();
            return services;
        }
    }
}
