/*
 * Handles WalletConnect pairing links. IsMatch accepts a link only when its scheme is wc, its
 * relay-protocol query value is irn and symKey is non-blank. Invoke passes the full link string to
 * PairAsync.
 */
using System.Collections.Specialized;
using ZenriTro.Application.Services.WalletConnect;
using Microsoft.Extensions.DependencyInjection;

namespace ZenriTro.Application.Services.DeepLinks.Strategies;

internal sealed class DeepLinkStrategyWalletConnectSignIn : IDeepLinkStrategy
{
    private readonly IWalletConnectService _walletConnectService;
    private readonly IServiceProvider serviceProvider;

    public DeepLinkStrategyWalletConnectSignIn(IServiceProvider serviceProvider, IWalletConnectService walletConnectService)
    {
        this.serviceProvider = serviceProvider;
        _walletConnectService = walletConnectService;
    }

    public Task Invoke(Uri uri, NameValueCollection query)
    {
        // The service comes from the provider at call time, and pairing uses that instance.
        // GetService returns null when the service is not registered.
        var walletConnect = serviceProvider.GetService<IWalletConnectService>();

        return walletConnect.PairAsync(uri.ToString());
    }

    public bool IsMatch(Uri uri, NameValueCollection query)
    {
        // All three checks must pass. A wc link with another relay protocol or no symKey is left
        // for other strategies.
        if (uri.Scheme != "wc") return false;
        if (query["relay-protocol"] != "irn") return false;
        if (string.IsNullOrWhiteSpace(query["symKey"])) return false;
        return true;
    }
}
