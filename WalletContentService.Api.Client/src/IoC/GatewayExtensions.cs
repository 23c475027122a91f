/*
 * Registers Refit-generated HTTP clients for the coin icon and trustline gateways in the
 * dependency injection container and exposes them through ICoinIconsService and
 * ITrustlinesService. Both setups build JSON options that write enums as camelCase strings and put
 * them into Refit settings. Each HttpClient reads its base address from
 * ServiceApiPointsConfiguration through IOptions when the client is created. The server setup also
 * fixes the timeout, the User-Agent header and the primary handler, while the browser setup only
 * sets the base address.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Refit;
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using WalletContentService.Api.Client.Configurations;
using WalletContentService.Api.Client.Gateways;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Models;

namespace WalletContentService.Api.Client.IoC
{
    public static class GatewayExtensions
    {
        public static IServiceCollection ConfigureServiceGateway(this IServiceCollection services)
        {
            var serializer = SystemTextJsonContentSerializer.GetDefaultJsonSerializerOptions();
            // Single throws unless the Refit defaults hold exactly one enum converter, so this fails
            // fast if those defaults change.
            serializer.Converters.Remove(serializer.Converters.Single(x => x.CanConvert(typeof(CollectionFormat))));
            // Enum values are written as camelCase strings, and the true argument still lets
            // integer enum values be read back.
            serializer.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true));

            // Multi sends each collection item as its own repeated query key, as in the browser setup.
            services.AddRefitClient<ICoinIconsServiceGateway>(_ => new RefitSettings { ContentSerializer = new SystemTextJsonContentSerializer(serializer), CollectionFormat = CollectionFormat.Multi }, null)
            .ConfigureHttpClient((sp, c) =>
            {
                // Runs each time the factory creates an HttpClient for this client, so the option
                // value is read then and not at registration.
                var profiles = sp.GetRequiredService<IOptions<ServiceApiPointsConfiguration>>();

                // A null, empty or relative ContentServiceUri makes the Uri constructor throw
                // here, because this setup has no fallback address.
                c.BaseAddress = new Uri(profiles.Value.ContentServiceUri);
                // Overrides the HttpClient default timeout of 100 seconds.
                c.Timeout = TimeSpan.FromSeconds(30);
                // GetExecutingAssembly returns the assembly holding this code, so the header
                // carries this client library's name rather than the calling application's name.
                c.DefaultRequestHeaders.Add("User-Agent", Assembly.GetExecutingAssembly().GetName().Name);
            }).ConfigurePrimaryHttpMessageHandler(() =>
            {
                // Lets the handler answer authentication challenges with the current process's
                // default credentials.
                return new HttpClientHandler { UseDefaultCredentials = true };

            });

            // Configured the same way as the coin icon client, and it shares the same serializer
            // options object.
            services.AddRefitClient<ITrustlineServiceGateway>(_ => new RefitSettings { ContentSerializer = new SystemTextJsonContentSerializer(serializer), CollectionFormat = CollectionFormat.Multi }, null)
            .ConfigureHttpClient((sp, c) =>
            {
                var profiles = sp.GetRequiredService<IOptions<ServiceApiPointsConfiguration>>();

                c.BaseAddress = new Uri(profiles.Value.ContentServiceUri);
                c.Timeout = TimeSpan.FromSeconds(30);
                c.DefaultRequestHeaders.Add("User-Agent", Assembly.GetExecutingAssembly().GetName().Name);
            }).ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler { UseDefaultCredentials = true };

            });

            // These transient mappings resolve the typed Refit clients, so consumers that depend
            // only on the service interfaces get the HTTP implementations.
            services.AddTransient<ICoinIconsService>(p => p.GetRequiredService<ICoinIconsServiceGateway>());
            services.AddTransient<ITrustlinesService>(p => p.GetRequiredService<ITrustlineServiceGateway>());

            return services;
        }

        /// <summary>
        /// Browser setup: the base address comes from ServiceApiPointsConfiguration when it is set,
        /// otherwise from serviceUrl, and the default timeout and browser handler are kept.
        /// </summary>
        public static IServiceCollection ConfigureServiceGatewayBlazor(this IServiceCollection services, string serviceUrl)
        {
            var serializer = SystemTextJsonContentSerializer.GetDefaultJsonSerializerOptions();
            serializer.Converters.Remove(serializer.Converters.Single(x => x.CanConvert(typeof(CollectionFormat))));
            serializer.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true));

            // A single RefitSettings instance serves both clients.
            var refitSettings = new RefitSettings { ContentSerializer = new SystemTextJsonContentSerializer(serializer), CollectionFormat = CollectionFormat.Multi };

            services.AddRefitClient<ICoinIconsServiceGateway>(refitSettings)
            .ConfigureHttpClient((sp, c) =>
            {
                var profiles = sp.GetRequiredService<IOptions<ServiceApiPointsConfiguration>>();
                // Example: when ContentServiceUri is unset or "  ", this becomes new
                // Uri(serviceUrl); when it holds any other value, that value is used instead.
                c.BaseAddress = new Uri(string.IsNullOrWhiteSpace(profiles.Value.ContentServiceUri) ? serviceUrl : profiles.Value.ContentServiceUri);
            });

            services.AddRefitClient<ITrustlineServiceGateway>(refitSettings)
            .ConfigureHttpClient((sp, c) =>
            {
                var profiles = sp.GetRequiredService<IOptions<ServiceApiPointsConfiguration>>();
                c.BaseAddress = new Uri(string.IsNullOrWhiteSpace(profiles.Value.ContentServiceUri) ? serviceUrl : profiles.Value.ContentServiceUri);
            });

            services.AddTransient<ICoinIconsService>(p => p.GetRequiredService<ICoinIconsServiceGateway>());
            services.AddTransient<ITrustlinesService>(p => p.GetRequiredService<ITrustlineServiceGateway>());

            return services;
        }
    }
}
