/*
 * Builds unsigned transactions with ITransactionService and checks two things each builder
 * returns: the ledger transaction and the display fields Type, Memo and Details. StartAsync
 * registers a wallet by address only and hands the host back to the test, which disposes it
 * through await using on a discard. Amounts are checked in drops for XRP and as decimals for
 * tokens.
 */
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Wallet;

namespace Wallet.Tests.App;

/// <summary>
/// The builders run for a read-only current wallet: building needs only its address and the
/// account_info answer (Sequence 7).
/// </summary>
public class TransactionsTests
{
    private const string Issuer = "rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe";
    /// <summary>
    /// The 40-hex-digit currency code the builders must send for the token named Solo. The XRP
    /// Ledger takes currency names longer than three characters only in this form.
    /// </summary>
    private const string SoloCode = "536F6C6F00000000000000000000000000000000";

    private static async Task<(AppHost App, ITransactionService Service)> StartAsync()
    {
        var app = new AppHost();
        await app.Get<IWalletsService>().AddAsync(new AddWalletCommand { ClassicAddress = Ledger.Address });
        return (app, app.Get<ITransactionService>());
    }

    [Fact]
    public async Task PaymentOfXrpHasNoSendMaxAndATokenPaymentAllowsTenPercentMore()
    {
        var (app, service) = await StartAsync();
        await using var _ = app;

        var xrp = await service.PaymentAsync(new TransactionPaymentCommand
        {
            SourceWalletAddress = Ledger.Address, DestinationWallet = Issuer, DestinationTag = 5,
            Currency = "XRP", Amount = 12.5m, Memo = "rent",
        });
        var payment = Assert.IsType<Payment>(xrp.Tx);
        // 12.5 XRP is sent as 12500000 drops, at one million drops per XRP. The sequence is the
        // ledger account's 7, and the XRP payment carries no SendMax.
        Assert.Equal(("12500000", 7u, (Currency?)null), (payment.Amount.Value, payment.Sequence!.Value, payment.SendMax));
        Assert.Equal(("Payment", Issuer, "rent"), (xrp.Type, xrp.Destination, xrp.Memo));
        Assert.Equal("12.5 XRP", xrp.Details["Amount"]);
        Assert.Equal("5", xrp.Details["DestinationTag"]);
        Assert.DoesNotContain("Memos", xrp.Details.Keys);

        var token = await service.PaymentAsync(new TransactionPaymentCommand
        {
            SourceWalletAddress = Ledger.Address, DestinationWallet = Ledger.Address,
            Currency = "Solo", CurrencyIssuer = Issuer, Amount = 10m,
        });
        payment = Assert.IsType<Payment>(token.Tx);
        Assert.Equal((SoloCode, Issuer, 10m), (payment.Amount.CurrencyCode, payment.Amount.Issuer, payment.Amount.ValueAsNumber));
        // SendMax is the amount plus ten percent, 10 × 1.1 = 11, with the same currency code and
        // issuer as the amount.
        Assert.Equal((SoloCode, Issuer, 11m), (payment.SendMax.CurrencyCode, payment.SendMax.Issuer, payment.SendMax.ValueAsNumber));
        // This payment goes to the sender's own address and is typed Swap. Since no memo was
        // given, Memo is null.
        Assert.Equal(("Swap", "10 Solo", null), (token.Type, token.Details["Amount"], token.Memo));
    }

    [Fact]
    public async Task TrustLineSetEditAndDeleteSendTheLedgerCodeAndTheirFlags()
    {
        var (app, service) = await StartAsync();
        await using var _ = app;
        var command = new TransactionSetTrustlineCommand { Issuer = Issuer, Token = "Solo", Limit = 1000 };

        var set = (TrustSet)(await service.SetTrustlineAsync(command)).Tx;
        // A plain set sends no flags at all, a null rather than zero.
        Assert.Equal((SoloCode, Issuer, null), (set.LimitAmount.CurrencyCode, set.LimitAmount.Issuer, set.Flags));
        Assert.Equal(1000m, set.LimitAmount.ValueAsNumber);

        command.NoRipple = true;
        // NoRipple true maps to TfSetNoRipple and false to TfClearNoRipple. Details shows the flag
        // by its enum name.
        Assert.Equal(TrustSetFlags.TfSetNoRipple, ((TrustSet)(await service.EditTrustlineAsync(command)).Tx).Flags);
        command.NoRipple = false;
        var edit = await service.EditTrustlineAsync(command);
        Assert.Equal((TrustSetFlags.TfClearNoRipple, "TfClearNoRipple"), (((TrustSet)edit.Tx).Flags, edit.Details["Flags"]));

        var delete = new TransactionDelTrustlineCommand { Issuer = Issuer, Token = "Solo" };
        var removed = (TrustSet)(await service.DeleteTrustlineAsync(delete)).Tx;
        // While the account has no LsfDefaultRipple flag, deleting sends a limit of "0" with
        // TfSetNoRipple and TfClearFreeze.
        Assert.Equal((SoloCode, "0"), (removed.LimitAmount.CurrencyCode, removed.LimitAmount.Value));
        Assert.Equal(TrustSetFlags.TfSetNoRipple | TrustSetFlags.TfClearFreeze, removed.Flags);

        // An account that ripples by default clears NoRipple instead.
        app.Ledger.Account.Flags = AccountRootFlags.LsfDefaultRipple;
        removed = (TrustSet)(await service.DeleteTrustlineAsync(delete)).Tx;
        Assert.Equal(TrustSetFlags.TfClearNoRipple | TrustSetFlags.TfClearFreeze, removed.Flags);
    }

    [Fact]
    public async Task OfferSetEditAndCancel()
    {
        var (app, service) = await StartAsync();
        await using var _ = app;
        var command = new TransactionOfferSetCommand
        {
            TokenGet = new XrpCurrencyDto { CurrencyCode = "XRP", Balance = 5m },
            TokenPay = new XrpCurrencyDto { CurrencyCode = "USD", Issuer = Issuer, Balance = 2.5m },
        };

        var create = await service.OfferSetAsync(command);
        var offer = Assert.IsType<OfferCreate>(create.Tx);
        // TokenGet becomes TakerGets, so 5 XRP goes out as 5000000 drops. TokenPay's 2.5 USD
        // becomes TakerPays, keeping its issuer.
        Assert.Equal(("5000000", true), (offer.TakerGets.Value, offer.TakerGets.IsXrp()));
        Assert.Equal(("USD", Issuer, 2.5m), (offer.TakerPays.CurrencyCode, offer.TakerPays.Issuer, offer.TakerPays.ValueAsNumber));
        Assert.Equal(("OfferCreate", "Offer create tx", "5 XRP", "2.5 USD"),
            (create.Type, create.Memo, create.Details["TakerGets"], create.Details["TakerPays"]));

        // Setting OfferSequence turns the same builder into an edit; only the memo and the
        // OfferSequence detail change in what is checked.
        command.OfferSequence = 3;
        var edit = await service.OfferSetAsync(command);
        Assert.Equal(("Offer edit tx", "3"), (edit.Memo, edit.Details["OfferSequence"]));

        var cancel = await service.OfferCancelAsync(new TransactionOfferCancelCommand { OfferSequence = 3 });
        // The cancel carries offer 3 and uses the account's own sequence, 7.
        Assert.Equal((3u, 7u), (((OfferCancel)cancel.Tx).OfferSequence, cancel.Tx.Sequence!.Value));
        Assert.Equal(("OfferCancel", "3"), (cancel.Type, cancel.Details["OfferSequence"]));
    }

    [Fact]
    public async Task TicketsAreCreatedAndATicketIsUsedUpByAnEmptyAccountSet()
    {
        var (app, service) = await StartAsync();
        await using var _ = app;

        var create = await service.TicketCreateAsync(new TransactionTicketCreateCommand { TicketsCount = 2 });
        Assert.Equal((2u, 7u), (((TicketCreate)create.Tx).TicketCount, create.Tx.Sequence!.Value));
        Assert.Equal("2", create.Details["TicketCount"]);

        var remove = await service.TicketRemoveAsync(new TransactionTicketRemoveCommand { TicketNumber = 9 });
        var accountSet = Assert.IsType<AccountSet>(remove.Tx);
        // Using ticket 9 sets TicketSequence to 9 and Sequence to 0, which the XRP Ledger requires
        // when a ticket takes the place of the sequence. Account is the current wallet's address.
        Assert.Equal((0u, 9u, Ledger.Address), (accountSet.Sequence!.Value, accountSet.TicketSequence!.Value, remove.Account));
        Assert.Equal(("AccountSet", "Drop Ticket tx"), (remove.Type, remove.Memo));
    }
}
