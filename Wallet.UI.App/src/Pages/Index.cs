/*
 * Holds the wallet home page's injected services, the cascading ObservableValues object it writes
 * the wallet activation flag into, and its page state: the wallet count, the request popup and the
 * QR image string. Index.razor.cs reads and sets these members.
 */
using ZenriTro.Application.Classes;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Wallet.Images.Ex.Services;
using Wallet.UI.Components.Popup;
using Wallet.UI.Core.Services;

namespace Wallet.UI.App.Pages;

public partial class Index
{
    [Inject]
    private QrCodeService qrCodeService { get; set; }
    
    [Inject]
    private IWalletsService _walletService { get; set; }

    [Inject]
    private IShareService _shareService { get; set; }

    [Inject]
    private IClipboardService _clipboard { get; set; }

    /// <summary>
    /// Supplied by an ancestor component; UpdateWalletState copies the current wallet's IsActive
    /// into its IsWalletActivated.
    /// </summary>
    [CascadingParameter]
    private ObservableValues values { get; set; }

    private int totalWalletCount { get; set; }

    private Popup popupRequest;

    /// <summary>
    /// Base64 QR image of the wallet address, set by GenerateQrCode and null until it runs.
    /// </summary>
    private string walletQrCode;
}
