/*
 * Loads the current wallet into the page model, or redirects to wallet creation when there is
 * none. It keeps the shared activation flag in step with the wallet and renders its address as a
 * QR code. The copy, share and request handlers all act on Model.Address, so they rely on
 * initialization having loaded a wallet.
 */
using ZenriTro.Application.Dtos;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Wallet.Images.Ex.Enums;
using Wallet.Images.Ex.Services;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Wallet;
using Wallet.UI.Components.Popup;
using Wallet.UI.Core.Services;

namespace Wallet.UI.App.Pages;

public partial class Index : PageBase<CurrentWalletDto>, IAsyncDisposable
{
    protected override async ValueTask OnPageInitializedAsync()
    {
        appNavigation.ClearWithoutLast();

        var wallet = await _walletService.GetCurrentWalletIdAsync();

        // With no current wallet id, Model is never loaded, so the rest of initialization is
        // skipped.
        if (!wallet.HasValue)
        {
            appNavigation.GoTo("./settings/wallets/new");
            return;
        }

        Model =  await _walletService.GetCurrentWalletAsync();

        UpdateWalletState();

        // The attached callback re-syncs the activation flag and re-renders the page. It returns a
        // completed task because its work is synchronous.
        Model.Attach(_ =>
        {
            UpdateWalletState();
            StateHasChanged();

            return Task.CompletedTask;
        });

        totalWalletCount = await _walletService.GetTotalWalletCount();

        GenerateQrCode();
    }

    /// <summary>
    /// When balances are hidden, returns hiddenStringLength asterisks in place of the value; a
    /// length of 4 gives "****".
    /// </summary>
    private object HideText(object value, int hiddenStringLength)
    {
        if (!Model.ShowBalance)
        {
            return new string(Enumerable.Repeat('*', hiddenStringLength).ToArray());
        }

        return value;
    }

    private Task GenerateQrCode()
        => Task.Run(async () =>
        {
            walletQrCode = qrCodeService.GenerateQrBase64(Model.Address, QrStyle.Round);
        });

    private RenderFragment<string> MarkupFragment => (text) => builder =>
    {
        // The text is rendered as raw markup, and null becomes an empty string.
        builder.AddMarkupContent(0, text ?? "");
    };

    private async Task CopyAddressClick()
    {
        await _clipboard.CopyToAsync(Model.Address);
    }

    private async Task OnRequestClick()
    {
        popupRequest.Show();
    }

    private async Task OnShareClick()
    {
        await _shareService.ShareTextAsync("Share account", Model.Address);
    }

    private void UpdateWalletState()
    {
        // Writes and notifies only when the flag differs, so unchanged state raises no
        // notification.
        if (values.IsWalletActivated != Model.IsActive)
        {
            values.IsWalletActivated = Model.IsActive;
            values.HasChangedAsync();
        }
    }

    public override async ValueTask DisposeAsync()
    {
        // The wallet service is disposed before the base page's cleanup runs.
        await _walletService.DisposeAsync();
        await base.DisposeAsync();
    }
}
