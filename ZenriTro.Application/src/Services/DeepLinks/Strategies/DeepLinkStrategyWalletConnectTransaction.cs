/*
 * Recognizes WalletConnect request links that carry the wc scheme with non-blank requestId and
 * sessionTopic values. On invoke it only checks that a session exists for sessionTopic and shows a
 * reconnect error when it does not. It completes at once without navigating. Services are resolved
 * per call with GetRequiredService, which throws InvalidOperationException for unregistered
 * services.
 */
using System;
using System.Collections.Specialized;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Snackbar;
using ZenriTro.Application.Services.WalletConnect;
using Microsoft.Extensions.DependencyInjection;

namespace ZenriTro.Application.Services.DeepLinks.Strategies;

internal sealed class DeepLinkStrategyWalletConnectTransaction : IDeepLinkStrategy
{
    private readonly IServiceProvider serviceProvider;

    public DeepLinkStrategyWalletConnectTransaction(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    public Task Invoke(Uri uri, NameValueCollection query)
    {
        var appNavigation = serviceProvider.GetRequiredService<IAppNavigationService>();
        var snackbarService = serviceProvider.GetRequiredService<SnackbarService>();
        var connect = serviceProvider.GetRequiredService<IWalletConnectService>();

        // Only the session's existence is checked. Invoke does not read requestId.
        if (!connect.SessionExist(query["sessionTopic"]))
        {
            snackbarService.AddMessage(SnackMessageType.Error, "Connection Error", "Please reconnect to dApp");
        }

        return Task.CompletedTask;
    }

    public bool IsMatch(Uri uri, NameValueCollection query)
    {
        // A wc link carrying relay-protocol irn, symKey, requestId and sessionTopic together
        // matches both this strategy and the sign-in one. DeepLinkService then runs whichever it
        // enumerates first.
        if (uri.Scheme != "wc") return false;
        if (string.IsNullOrWhiteSpace(query["requestId"])) return false;
        if (string.IsNullOrWhiteSpace(query["sessionTopic"])) return false;
        return true;
    }
}
