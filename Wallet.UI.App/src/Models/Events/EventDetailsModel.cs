/*
 * Turns an event-details DTO into display strings for one wallet's view of a transaction. Update
 * copies status, amounts, parties, date, memo and detail pairs from the DTO. It picks a title and
 * icon class from the transaction's class and from whether the given wallet is the sender, the
 * receiver or both. ShowDetails and ShowMemo read the state that the last Update left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenriTro.Application.Dtos.Events;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Helpers;
using Wallet.Ex.XRPL.Models.Utils;

namespace Wallet.UI.App.Models.Events;

public sealed class EventDetailsModel
{
    public WalletShortInfoDto Account { get; set; } = new();

    public WalletShortInfoDto Destination { get; set; } = new();

    public WalletShortInfoDto Through { get; set; } = new();

    public string Title { get; private set; }

    public string TitleIconCssClass { get; private set; }

    public string LabelCssClass { get; private set; }

    public string LabelText { get; private set; }

    public string Amount { get; private set; }

    public string AmountCssClass { get; private set; }

    public string Amount2 { get; private set; }

    public string Amount2CssClass { get; private set; }
    
    public string Amount3 { get; private set; }

    public string Amount3CssClass { get; private set; }

    public string Date { get; private set; }

    public string Memo { get; set; }

    public string Uri { get; set; }

    public string NFTokenId { get; set; }

    /// <summary>
    /// Starts empty, so ShowDetails is false until Update has run.
    /// </summary>
    public Dictionary<string, string> Details { get; private set; } = [];

    public bool ShowDetails => Details.Keys.Count > 0;

    public bool ShowMemo => !string.IsNullOrWhiteSpace(Memo);

    /// <summary>
    /// Every display field is overwritten on each call, so one instance can be reused for another
    /// event. The wallet string is compared by plain equality against the transaction's Account and
    /// Destination.
    /// </summary>
    public void Update(EventDetailsDto dto, string wallet)
    {
        LabelText = dto.Result;
        
        LabelCssClass = dto.IsSuccess 
            ? "status-label-success" 
            : "status-label-error";

        // dto.TxDetails, its Tx and dto.EventInfo are dereferenced without checks, so all must be
        // non-null.
        var transaction = dto.TxDetails.Tx;
        var info = dto.EventInfo;
        
        Amount = info.ValueFirst;
        AmountCssClass = info.ValueFirstStyle;

        Amount2 = info.ValueSecond;
        Amount2CssClass = info.ValueSecondStyle;

        // For AMM transactions a third amount is taken from the account balance changes. A
        // positive change is treated as received and a negative one as spent. When no change
        // matches, the formatting receives null. Other transactions have none.
        Amount3 = null;
        Amount3CssClass = null;
        // AMMCreate, AMMDelete and AMMDeposit match only when the object is the matching response
        // class, and AMMWithdraw matches on the enum alone. Any other combination falls through
        // with Amount3 left null.
        switch (transaction.TransactionType)
        {
            case global::Wallet.Ex.XRPL.Models.Enums.TransactionType.AMMCreate when transaction is global::Wallet.Ex.XRPL.Models.Transactions.AMMCreateResponse:
                // Takes the first entry in list order whose string does not start with '-', so a
                // value of "0" counts as received.
                var createChange = info.AccountBalanceChanges.FirstOrDefault(c => !c.Value.StartsWith('-'))?.GetCurrency();
                Amount3 = createChange.ToDecimalFormat();
                break;
            case global::Wallet.Ex.XRPL.Models.Enums.TransactionType.AMMDelete when transaction is global::Wallet.Ex.XRPL.Models.Transactions.AMMDeleteResponse:
                var deleteChange = info.AccountBalanceChanges.FirstOrDefault(c => c.Value.StartsWith('-'))?.GetCurrency();
                Amount3 = deleteChange.ToDecimalFormat();
                Amount3CssClass = "text-negative";
                break;
            case global::Wallet.Ex.XRPL.Models.Enums.TransactionType.AMMDeposit when transaction is global::Wallet.Ex.XRPL.Models.Transactions.AMMDepositResponse:
                var depositChange = info.AccountBalanceChanges.FirstOrDefault(c => !c.Value.StartsWith('-'))?.GetCurrency();
                Amount3 = depositChange.ToDecimalFormat();
                break;
            case global::Wallet.Ex.XRPL.Models.Enums.TransactionType.AMMWithdraw:
                var withdrawChange = info.AccountBalanceChanges.FirstOrDefault(c => c.Value.StartsWith('-'))?.GetCurrency();
                Amount3 = withdrawChange.ToDecimalFormat();
                Amount3CssClass = "text-negative";
                break;
        }

        // Sender and receiver equal to the wallet is tested first. Otherwise a payment from the
        // wallet to itself would be titled "Payment received" by the next branch.
        if (transaction is global::Wallet.Ex.XRPL.Models.Transactions.PaymentResponse payment)
        {
            if (payment.Account == wallet && payment.Destination == wallet)
            {
                Title = "Swap";
                TitleIconCssClass = "icon-swap";
            }
            else if (payment.Destination == wallet)
            {
                Title = "Payment received";
                TitleIconCssClass = "icon-income";
            }
            else if (payment.Account == wallet)
            {
                Title = "Outgoing payment";
                TitleIconCssClass = "icon-outcome";
            }
            else
            {
                // Neither party is the wallet, so the payment is shown as an affected offer with
                // the outgoing icon.
                Title = "Offer affected";
                TitleIconCssClass = "icon-outcome";
            }
        }
        else if (transaction is global::Wallet.Ex.XRPL.Models.Transactions.OfferCreateResponse offerCreate)
        {
            if (offerCreate.Account == wallet)
            {
                Title = "Offer created";
                TitleIconCssClass = "icon-outcome";
            }
            else
            {
                Title = "Offer affected";
                TitleIconCssClass = "icon-income";
            }
        }
        else
        {
            // Other kinds use the enum member name as the title. The icon is outgoing when the
            // wallet sent the transaction and incoming otherwise.
            Title = transaction.TransactionType.ToString();

            if (transaction.Account == wallet)
            {
                TitleIconCssClass = "icon-outcome";
            }
            else
            {
                TitleIconCssClass = "icon-income";
            }
        }

        Account = dto.Account;
        Destination = dto.Destination;
        Through = dto.Through;

        // "F" is the current culture's full date and long time pattern.
        Date = dto.Date.ToString("F");

        // A new dictionary is built from the entries ordered by key, so nothing from an earlier
        // Update is kept.
        Details = dto.TxDetails.Details
            .OrderBy(c => c.Key)
            .ToDictionary();

        Memo = dto.TxDetails.Memo;
        Uri = dto.TxDetails.Uri;
        NFTokenId = dto.TxDetails.NFTokenId;
    }
}
