/*
 * Registers the storage services: ILocalStorageService resolves to LocalStorageService once per
 * scope, and ISessionStorageService resolves to AppSessionStorage as one shared instance.
 */
using Microsoft.Extensions.DependencyInjection;
using Wallet.Storage.Storage;
using Wallet.Storage.Web.Services;

namespace Wallet.Storage.Web.IoC;

public static class StorageServicesExtensions
{
    public static IServiceCollection AddStorageServices(this IServiceCollection services)
    {
        services.AddScoped<ILocalStorageService, LocalStorageService>();
        services.AddSingleton<ISessionStorageService, AppSessionStorage>();

        return services;
    }
}
