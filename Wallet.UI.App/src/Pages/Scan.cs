/*
 * Takes a code from the camera scanner or the clipboard and routes it. A value starting with "wc:"
 * is passed to pairing; otherwise a local callback page receives it as the qr query parameter;
 * otherwise it is looked up as a wallet address and opened on the send page. The scanner is
 * rendered only after the first render has confirmed camera permission, while the loader, paste
 * button and close button are always rendered. The constructor sets pageFlags, which the base
 * class passes to navigation during initialization.
 */
using ZenriTro.Application.Constants;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.DevicePermissions;
using ZenriTro.Application.Services.Snackbar;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.PageLoader;
using Wallet.UI.Components.QRCodeScanner;
using ZenriTro.Application.Services.WalletConnect;
using Wallet.UI.Core.Services;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Dtos.Wallet;
using System.Web;

namespace Wallet.UI.App.Pages;

[Authorize]
[Layout(typeof(LayoutSimple))]
[Route("/scan")]
public class Scan : PageBase<object>
{
    #region Members

    [Inject]
    private IDevicePermissionsService _permissionsService { get; set; }

    [Inject]
    private IWalletConnectService _walletConnectService { get; set; }

    [Inject]
    private IClipboardService _clipboard { get; set; }

    [Inject]
    private IWalletsService _walletService { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }


    /// <summary>
    /// Used only when it resolves under the app's base URI; otherwise a non-"wc:" code falls
    /// through to the address lookup.
    /// </summary>
    [SupplyParameterFromQuery(Name = "callback")]
    public string _callbackUrl { get; set; }

    [SupplyParameterFromQuery(Name = "mode")]
    public string _mode { get; set; }

    /// <summary>
    /// Empty or whitespace gives Default; any other text goes through Enum.Parse, which matches
    /// member names case-sensitively and also accepts numeric strings.
    /// </summary>
    public QrCodeScanModes? mode => 
        string.IsNullOrWhiteSpace(_mode) ? QrCodeScanModes.Default : Enum.Parse<QrCodeScanModes>(_mode);
    

    private bool isEnabled;
    /// <summary>
    /// Set during pairing; only a pairing failure clears it here.
    /// </summary>
    private bool showLoader;

    #endregion

    #region CTOR
    public Scan() : base()
    {
        pageFlags = PageFlags.NoNavigation;
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// Handles codes from both the camera and the clipboard. The address lookup runs only for a code
    /// that is neither a connect code nor handed back to a callback page.
    /// </summary>
    private async Task OnQrCodeScan(string code)
    {
        // WC
        if (code.StartsWith("wc:"))
        {
            await ScannedWCValue(code);
        }
        // Callback URL
        else if (!string.IsNullOrWhiteSpace(_callbackUrl) && IsLocalUrl(_callbackUrl))
        {
            if (_callbackUrl.IndexOf("?") > -1)
            {
                // A relative callback is made absolute first; removing qr may leave no query.
                _callbackUrl = RemoveQueryStringByKey(_navigationManager.ToAbsoluteUri(_callbackUrl).ToString(), "qr");

                appNavigation.GoTo(_callbackUrl + (_callbackUrl.IndexOf("?") > -1 ? "&qr=" : "?qr=") + Uri.EscapeDataString(code));
            }
            else
            {
                // A callback without a query is used as given, relative or absolute, with the
                // escaped code as its only parameter.
                appNavigation.GoTo(_callbackUrl + "?qr=" + Uri.EscapeDataString(code));
            }
        }
        else
        {
            // The returned flag is not used; a code with no classic address leaves the page as it
            // is.
            await ScannedWalletAddress(code);
        }
    }
    #endregion

    #region Initializing
    protected override async ValueTask OnPageInitializedAsync()
    {
    }
    #endregion

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Permission is checked on the first render only; StateHasChanged is needed because
            // the new flag takes effect only on the next render.
            isEnabled = await _permissionsService.CameraIsEnabledAsync();

            StateHasChanged();
        }

        base.OnAfterRender(firstRender);
    }

    private void BackClick()
    {
        appNavigation.Back();
    }

    private async Task PasteClick()
    {
        var code = await _clipboard.PasteFromAsync();

        // Empty or whitespace clipboard text is ignored; anything else follows the same route as a
        // scanned code.
        if (!string.IsNullOrWhiteSpace(code))
        {
            await OnQrCodeScan(code);
        }
    }

    private async Task ScannedWCValue(string value)
    {
        showLoader = true;
        // Re-render before awaiting so the loader is visible while pairing runs.
        StateHasChanged();

        try
        {
            await _walletConnectService.PairAsync(value);
        }
        catch (Exception ex)
        {
            showLoader = false;
            StateHasChanged();

            // The exception message becomes the snackbar title, with an empty body.
            snackbarService.AddMessage(SnackMessageType.Error, ex.Message, string.Empty);

            Console.WriteLine("ERROR: " + ex.Message);
            Console.WriteLine("STACK_TRACE: " + ex.StackTrace);
        }
    }

    private async Task<bool> ScannedWalletAddress(string value)
    {
        WalletTransferInfoDto transferInfo = await _walletService.GetTransferInfoAsync(value);

        if (!string.IsNullOrWhiteSpace(transferInfo.ClassicAddress))
        {
            // The navigation uses the resolved classic address, not the raw scanned text, and does
            // not escape it.
            appNavigation.GoTo("./wallets/send?qr=" + transferInfo.ClassicAddress);

            return true;
        }

        return false;
    }

    private bool IsLocalUrl(string url)
    {
        var baseUri = new Uri(_navigationManager.BaseUri);

        return Uri.TryCreate(baseUri, url, out var absolute) && baseUri.IsBaseOf(absolute);
    }

    private static string RemoveQueryStringByKey(string url, string key)
    {
        // The url must be absolute, since new Uri throws on a relative string; the caller makes it
        // absolute first.
        var uri = new Uri(url);
        var newQueryString = HttpUtility.ParseQueryString(uri.Query);

        newQueryString.Remove(key);

        // GetLeftPart with UriPartial.Path keeps scheme, host and path, dropping the query and any
        // fragment.
        var pagePathWithoutQueryString = uri.GetLeftPart(UriPartial.Path);

        return newQueryString.Count > 0
            ? string.Format("{0}?{1}", pagePathWithoutQueryString, newQueryString)
            : pagePathWithoutQueryString;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (isEnabled)
        {
            builder.OpenComponent<QRCodeScanner>(0);
            builder.AddComponentParameter(1, "OnCodeScanned", EventCallback.Factory.Create<string>(this, OnQrCodeScan));
            builder.CloseComponent();
        }

        builder.OpenComponent<PageLoader>(2);
        builder.AddComponentParameter(3, "Visible", showLoader);
        builder.CloseComponent();

        builder.AddMarkupContent(4, "\r\n\r\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "footer");
        builder.AddAttribute(7, "b-22qognoh0e");

        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "btn paste-button");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PasteClick));
        builder.AddAttribute(11, "b-22qognoh0e");
        builder.AddMarkupContent(12, "<div class=\"icon icon-copy bg-left-center\" style=\"padding-left: 10px;\" b-22qognoh0e>Paste code</div>");
        builder.CloseElement();

        builder.AddMarkupContent(13, "\r\n    ");

        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "btn btn-success w-50 btn-ex mt-4");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackClick));
        builder.AddAttribute(17, "b-22qognoh0e");
        builder.AddContent(18, "Close");
        builder.CloseElement();

        builder.CloseElement();
    }
}
