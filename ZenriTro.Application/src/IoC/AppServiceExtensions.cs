/*
 * Registers the application's services in the dependency-injection container through one public
 * entry point that chains private helpers, each returning the same collection. The helpers cover
 * startup actions and migrations, repositories, navigation, infrastructure, business and external
 * services, then deep-link strategies and the snackbar. Lifetimes differ on purpose: the business
 * services are transient, SystemService and XrplClientService are scoped, and AuthService,
 * WalletConnectService, AppNavigationService and SnackbarService are singletons. DeepLinkService
 * later receives both IDeepLinkStrategy registrations as one enumerable, in the order they were
 * added.
 */
using ZenriTro.Application.Services;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.DeepLinks;
using ZenriTro.Application.Services.DeepLinks.Strategies;
using ZenriTro.Application.Services.Events;
using ZenriTro.Application.Services.Help;
using ZenriTro.Application.Services.Offers;
using ZenriTro.Application.Services.Portfolio;
using ZenriTro.Application.Services.Servers;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Snackbar;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Trustlines;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.WalletConnect;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Application.StartUpActions;
using ZenriTro.Domain.IoC;
using Microsoft.Extensions.DependencyInjection;
using DRAROVIO.Application.Core.IoC;
using DRAROVIO.Application.Core.StartUpActions;
using Wallet.Images.Ex.Services;
using WalletContentService.Api.Client.IoC;

namespace ZenriTro.Application.IoC;

public static class AppServiceExtensions
{
    /// <summary>
    /// Returns the collection it was given, so a caller can keep chaining registrations.
    /// </summary>
    public static IServiceCollection AddAppServices(this IServiceCollection services)
    {
        services.AddStartUpActions()
            .AddMigrations();

        services
            .AddDomainRepositories()
            .AddAppNavigation()
            .AddInfrastructureServices()
            .AddBusinessServices()
            .AddExternalServices();

        services
            .AddScoped<ISystemService, SystemService>() // Don't change to Transient !!!
            .AddSingleton<IAuthService, AuthService>(); // It is stupid, but need for global lock. Don't change to Transient !!!

        // Registration order sets the order of the strategies DeepLinkService iterates. Sign-in
        // must stay before Transaction.
        services.AddDeepLinkStrategies();
        services.AddSnackbarServices();

        return services;
    }

    private static IServiceCollection AddDeepLinkStrategies(this IServiceCollection services)
    {
        // Registered as the concrete class, not an interface, so consumers inject DeepLinkService
        // itself. A new transient instance is cheap because the pending link lives in a static
        // field shared by all instances.
        services.AddTransient<DeepLinkService>();
        // Both strategies share one service type, so resolving IEnumerable<IDeepLinkStrategy>
        // yields them in this order; resolving a single IDeepLinkStrategy would give only the last
        // one.
        services.AddTransient<IDeepLinkStrategy, DeepLinkStrategyWalletConnectSignIn>();
        services.AddTransient<IDeepLinkStrategy, DeepLinkStrategyWalletConnectTransaction>();
        return services;
    }
    

    private static IServiceCollection AddAppNavigation(this IServiceCollection services)
    {
        // Singleton, while its AuthService dependency is also a singleton. A scoped dependency
        // here would be captured by the singleton.
        services.AddSingleton<IAppNavigationService, AppNavigationService>();
        // Scoped because NavigationManager is per circuit or scope.
        services.AddScoped<AppNavListenerInternal>();
        return services;
    }

    private static IServiceCollection AddSnackbarServices(this IServiceCollection services)
    {
        // SnackbarService is a singleton, so every consumer shares one instance, including the
        // transient DeepLinkService that posts its error message there.
        services.AddSingleton<SnackbarService>();
        return services;
    }

    private static IServiceCollection AddBusinessServices(this IServiceCollection services)
    {
        // Every service in this chain is transient, so each injection gets a new instance and none
        // of them holds state between uses.
        services
            .AddTransient<IPortfolioService, PortfolioService>()
            .AddTransient<IEventsService, EventsService>()
            .AddTransient<IServersService, ServersService>()
            .AddTransient<IHelpService, HelpService>()
            .AddTransient<ITransactionService, TransactionService>()
            .AddTransient<ITrustlineService, TrustlineService>()
            .AddTransient<ILanguageService, LanguageService>()
            .AddTransient<ICurrencyService, CurrencyService>()
            .AddTransient<IWalletFolderService, WalletFolderService>()
            .AddTransient<IWalletsService, WalletsService>()
            .AddTransient<IObservableCurrencyOffersService, ObservableCurrencyOffersService>()
            .AddTransient<IOfferHelperService, OfferHelperService>()
            ;
        return services;
    }

    private static IServiceCollection AddInfrastructureServices(this IServiceCollection services)
    {
        services
            .AddScoped<ServiceActivator, ServiceActivator>()
            .AddTransient<ImageService>();

        return services;
    }

    private static IServiceCollection AddExternalServices(this IServiceCollection services)
    {
        // WalletConnectService is a singleton, while XrplClientService is scoped and must
        // therefore not be injected into it. A singleton would keep the first scope's instance.
        services
            .AddSingleton<IWalletConnectService, WalletConnectService>()
            .AddScoped<IXrplClientService, XrplClientService>();

        services.ConfigureServiceGatewayBlazor("https://content.service.example/");
        return services;
    }

    private static IServiceCollection AddStartUpActions(this IServiceCollection services)
    {
        // Registers one action for each startup phase: core init, init, and complete init.
        services.RegisterInitCoreAction<InitCoreAction>();
        services.RegisterInitAction<InitAction_Navigation>();
        services.RegisterCompleteInitAction<CompleteInitAction_ExternalConnections>();
        return services;
    }

    private static IServiceCollection AddMigrations(this IServiceCollection services)
    {
        // Each migration must be registered here to be run.
        services.AddTransient<IAppMigrationAction, Migrations.M_2025_08_26_0900_Init>();
        return services;
    }
}
