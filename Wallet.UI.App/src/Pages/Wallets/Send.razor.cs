/*
 * Drives a page for sending a payment from one of the user's wallets. On init it loads the current
 * wallet and all wallets, then starts the token and destination list refreshes without awaiting
 * them. A "qr" query value is put into the destination box after the first render. Dropdown
 * handlers fill one shared TransactionPaymentCommand: a source change reloads tokens, a
 * destination change resolves transfer info, a token change reads the issuer's transfer rate, and
 * both destination and token changes re-read the destination's trust line. Amount edits are
 * clamped and checked against that trust line's limit, and Send validates, submits the command,
 * stores the result in session storage and navigates to confirmation.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Wallet.Ex.XRPL.Extensions;
using Wallet.Storage.Storage;
using Wallet.UI.App.Models.Wallet;
using Wallet.UI.Components;
using Wallet.UI.Components.DropDown;

namespace Wallet.UI.App.Pages.Wallets;

[Authorize]
[Route("/wallets/send")]
[Layout(typeof(Layout.LayoutWithFixedFooter))]
public partial class Send : PageBase<WalletSendModel>
{
    [Inject]
    private IXrplClientService _xrplService { get; set; } = null!;

    [Inject]
    private IWalletsService _walletService { get; set; } = null!;

    [Inject]
    private ITransactionService _transactionService { get; set; } = null!;

    [Inject]
    private ISessionStorageService _sessionStorageService { get; set; } = null!;

    [SupplyParameterFromQuery(Name = "qr")]
    private string? destinationWallet { get; set; }

    /// <summary>
    /// Limit the destination set on its trust line for the selected token; null when there is no
    /// trust line or the lookup was skipped or failed.
    /// </summary>
    private decimal? destinationLimit { get; set; }

    private decimal? destinationBalance { get; set; }

    /// <summary>
    /// Transfer info of the destination picked in the dropdown; TryGetDestinationLimit only queries
    /// the ledger when this says the account exists.
    /// </summary>
    private ZenriTro.Application.Dtos.Wallet.WalletTransferInfoDto? details;

    /// <summary>
    /// Filled in step by step by the handlers and handed as is to PaymentAsync on Send.
    /// </summary>
    private TransactionPaymentCommand command = new();

    /// <summary>
    /// Loads the tokens of command.SourceWalletAddress. A failure is written to the console and
    /// treated as an empty list so the page still renders, and when tokens exist the first one is
    /// selected.
    /// </summary>
    protected async ValueTask TokensRefreshAsync()
    {
        try
        {
            Model.Tokens = await _walletService.GetAccountTokens(command.SourceWalletAddress);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);

            Model.Tokens = new();
        }
        StateHasChanged();

        if (Model.Tokens.Count > 0)
        {
            tokensDropDownRef!.SelectValueByIndex(0);
        }

    }

    protected async ValueTask DestinationWalletsRefreshAsync()
    {
        // Destination choices are the user's own wallets minus the current source, so the list
        // never offers a wallet paying itself.
        Model.ToWallets = Model.MyWallets.Where(x => x.Address != command.SourceWalletAddress).ToList();
        StateHasChanged();
    }

    protected async ValueTask UpdateDetails()
    {
        details = await _walletService.GetTransferInfoAsync(command.DestinationWallet);
        StateHasChanged();
    }

    private void RecalcFee()
    {
        if (Model.TransferFee.HasValue)
        {
            // The fee amount is recomputed only when an issuer rate is known; otherwise
            // TransferFeeAmount keeps its earlier value.
            Model.TransferFeeAmount = TransferFeeExtensions.CalculateFeeAmount(Model.TransferFee, command.Amount);
        }
    }

    private bool Validate()
    {
        // Both flags are set for the view, so both messages can show at once; a null or zero
        // amount fails because "is > 0" is false for null.
        destinationWalletValid = !string.IsNullOrWhiteSpace(command.DestinationWallet);
        amountValid = command.Amount is > 0 && command.Amount is not null;

        return destinationWalletValid && amountValid;
    }

    protected override async ValueTask OnPageInitializedAsync()
    {
        var currentWallet = await _walletService.GetCurrentWalletAsync();
        Model = new WalletSendModel
        {
            FromAccountAddress = currentWallet.Address,
            MyWallets = await _walletService.GetAllAsync(),
        };

        command.SourceWalletAddress = currentWallet.Address;

        // Neither refresh is awaited, so initialization returns before tokens arrive;
        // TokensRefreshAsync catches its own errors and calls StateHasChanged when done.
        _ = TokensRefreshAsync();
        _ = DestinationWalletsRefreshAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, after the dropdown references exist; the command gets the raw scanned value
        // and details stays unset.
        if (firstRender && !string.IsNullOrWhiteSpace(destinationWallet))
        {
            destinationWalletDropDownRef!.SearchText = destinationWallet;
            destinationWalletDropDownRef.SelectValueByIndex(0, false);
            command.DestinationWallet = destinationWallet;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    protected async Task OnSourceWalletChanged(DropDownChangeEventArgs<ZenriTro.Application.Dtos.Wallet.WalletDto> args)
    {
        command.SourceWalletAddress = (string)args.Value;
        await TokensRefreshAsync();
    }

    protected async Task OnDestinationWalletChanged(DropDownChangeEventArgs<ZenriTro.Application.Dtos.Wallet.WalletDto> args)
    {
        var addr = (string)args.Value;
        // The command stores the resolved classic address and tag, not the raw picked value.
        details = await _walletService.GetTransferInfoAsync(addr);
        command.DestinationWallet = details.ClassicAddress;
        command.DestinationTag = details.DestinationTag;
        destinationWalletValid = details.IsValid;
        destinationWalletValidationMessage = details.ErrorMessage;

        // When a typed value resolves to a different classic address, the box is rewritten to that
        // address so it shows what will actually be paid.
        if (!string.IsNullOrWhiteSpace(destinationWalletDropDownRef!.SearchText)
            && !string.IsNullOrWhiteSpace(details.ClassicAddress)
            && addr != details.ClassicAddress)
        {
            destinationWalletDropDownRef.SearchText = details.ClassicAddress;
            destinationWalletDropDownRef.SelectValueByIndex(0, false);
        }

        await TryGetDestinationLimit();
        StateHasChanged();
    }

    protected async Task OnTokenChanged(DropDownChangeEventArgs<XrpCurrencyDto> args)
    {
        command.CurrencyIssuer = args.Item.Issuer;
        command.Currency = args.Item.CurrencyCode;

        await TryGetDestinationLimit();

        // A null rate is still stored in the model, then the method returns before the percent and
        // fee are updated.
        var issueFee = await _transactionService.GetTransferRate(args.Item.Issuer);
        Model.TransferFee = issueFee;
        if (issueFee is null)
        {
            return;
        }
        Model.TransferFeePercent = TransferFeeExtensions.GetTransferFeePercent(issueFee);
        RecalcFee();
        StateHasChanged();
    }

    private async Task TryGetDestinationLimit()
    {
        // Reset first so a skipped or failed lookup leaves no limit from an earlier destination or
        // token; the state counts as valid when no lookup runs.
        destinationLimit = null;
        destinationBalance = null;
        destinationHasTrustLine = false;
        destinationStateValid = true;

        // The account actually being paid: a wallet picked after a scan replaces the scanned
        // query address.
        var destination = command.DestinationWallet;
        // Null details, for example when the destination came only from the qr query, gives false
        // here and skips the lookup.
        var isValid = details?.IsAccountNotFound == false;
        
        if (!string.IsNullOrWhiteSpace(destination) && isValid)
        {
            try
            {
                var state = await _xrplService.AccountTokenState(destination, command.CurrencyIssuer, command.Currency);
                if (state is not null)
                {
                    destinationHasTrustLine = true;
                    // A trust line holds a limit for each of its two accounts; the one whose
                    // issuer is the destination is the limit that account set.
                    var limit = state.HighLimit.Issuer == destination ? state.HighLimit : state.LowLimit;
                    destinationLimit = limit.ValueAsNumber;
                    destinationBalance = state.Balance.ValueAsNumber;
                    // Re-runs the amount check against the newly loaded limit and balance.
                    AmountValueChanged(command.Amount);
                }
            }
            catch (Exception ex)
            {
                // Only the first line of the error is shown, and the two not-found texts are
                // replaced by the TrustLineNotFound message.
                var errorMessage = ex.Message.Split('\n').FirstOrDefault();
                if (string.Equals(errorMessage, "entryNotFound", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(errorMessage, "Entry Not Found.", StringComparison.InvariantCultureIgnoreCase))
                {
                    errorMessage = TrustLineNotFound;
                }
                destinationWalletValidationMessage = errorMessage;
                destinationStateValid = false;
            }
        }
    }

    protected void AmountValueChanged(decimal? amount)
    {
        var tokenBalance = tokensDropDownRef.ActiveItem?.Balance;

        // Negative becomes 0, and more than the selected token's balance becomes that balance (70
        // with a balance of 50 gives 50); null passes through unchanged.
        if (amount is < 0)
        {
            command.Amount = 0;
        }
        else if (tokenBalance != null && amount > tokenBalance)
        {
            command.Amount = tokenBalance.Value;
        }
        else
        {
            command.Amount = amount;
        }

        if (destinationHasTrustLine)
        {
            var limit = destinationLimit;
            // With limit 100, balance 80 and amount 30, received is 110, which exceeds 100 and
            // sets the error; if any value is null the comparison is false and the message is
            // cleared.
            var received = destinationBalance + command.Amount;
            if (limit < received && limit != null && received != null)
            {
                destinationWalletValidationMessage = DestinationLimitError;
                destinationStateValid = false;
            }
            else
            {
                destinationWalletValidationMessage = null;
                destinationStateValid = true;
            }
        }

        RecalcFee();
    }

    protected void DestinationTagValueChanged(int? value)
    {
        // The box yields int, while the ledger tag is unsigned; a negative value is no tag.
        command.DestinationTag = value is null or < 0 ? null : Convert.ToUInt32(value.Value);
    }

    protected async Task OnSendClick()
    {
        if (!Validate())
        {
            return;
        }

        await ExecuteAsync(async () =>
        {
            // The result is both saved under the TransactionDetails key and passed along to the
            // confirm page.
            var tran = await _transactionService.PaymentAsync(command);

            await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);

            appNavigation.GoTo("./transaction/confirm", tran);
        });
    }
}
