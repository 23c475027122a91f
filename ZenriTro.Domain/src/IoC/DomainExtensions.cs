/*
 * Registers the three domain repositories as singletons, so each interface resolves to one shared
 * instance per provider, and returns the same collection for chaining; resolving them needs an
 * ILocalStorageService registration.
 */
using ZenriTro.Application.Repository;
using ZenriTro.Domain.Repositories;
using Microsoft.Extensions.DependencyInjection;

namespace ZenriTro.Domain.IoC{
    public static class DomainExtensions{
        public static IServiceCollection AddDomainRepositories(this IServiceCollection  services){

            services.AddSingleton<IWalletFolderRepository, WalletFolderRepository>();
            services.AddSingleton<IWalletRepository, WalletRepository>();

            services.AddSingleton<IServerRepository, ServerRepository>();
            return services;
        }
    }
}
