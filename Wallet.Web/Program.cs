using System.Web;
using AlvaRia.Logging.IoC;
using DRAROVIO.Application.Core.IoC;
using DRAROVIO.Application.Core.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Wallet.Images.Ex.Services;
using Wallet.Storage.Web.IoC;
using Wallet.UI.App;
using Wallet.UI.App.Providers;
using Wallet.UI.Core.Services;
using Wallet.Web.Services;
using WalletContentService.Api.Client.Configurations;
using ZenriTro.Application.IoC;
using ZenriTro.Application.Services.App;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.DeepLinks;
using ZenriTro.Application.Services.DeviceInfo;
using ZenriTro.Application.Services.DevicePermissions;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<Root>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// The container is built as the original host built it, without scope validation.
builder.ConfigureContainer(new DefaultServiceProviderFactory(new ServiceProviderOptions { ValidateScopes = false }));

builder.Services.Configure<ServiceApiPointsConfiguration>(
    builder.Configuration.GetSection(nameof(ServiceApiPointsConfiguration)));

builder.Services
    .AddAppServices()
    .AddAppInitializer()
    .AddStorageServices();

builder.Logging.AddAppLogger(configuration =>
{
    builder.Configuration.GetSection("AppLogger").Bind(configuration);
});

builder.Services.AddAuthorizationCore();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
builder.Services.AddSingleton<QrCodeService>();

// Browser implementations of the platform services.
builder.Services
    .AddSingleton<IAppSysStorage, AppSysStorage>()
    .AddSingleton<IBrowserService, BrowserService>()
    .AddSingleton<IDeviceInfoService, DeviceInfoService>()
    .AddSingleton<IDevicePermissionsService, DevicePermissionsService>()
    .AddSingleton<IAppInfoService, AppInfoService>()
    .AddSingleton<IClipboardService, ClipboardService>()
    .AddSingleton<INotificationService, NotificationService>()
    .AddSingleton<IShareService, ShareService>();

var host = builder.Build();

// A WalletConnect link in the address (?uri=wc:...) is handed to the deep link service, which
// the sign-in page hands on to /deeplink.
var address = new Uri(host.Services.GetRequiredService<NavigationManager>().Uri);
var link = HttpUtility.ParseQueryString(address.Query)["uri"];
if (link != null && link.StartsWith("wc:", StringComparison.OrdinalIgnoreCase))
{
    host.Services.GetRequiredService<DeepLinkService>().Set(link);
}

// The sign-in state that the app's components use locks on resume (index.html's visibilitychange).
AppLifecycle.AuthState = (AuthStateProvider)host.Services.GetRequiredService<AuthenticationStateProvider>();

await host.RunAsync();
