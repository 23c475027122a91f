/*
 * Turns the current wallet's XRPL account transactions into display-ready event rows, in pages of
 * ten, and pushes rows for newly streamed transactions to subscribers. GetAll fetches the newest
 * page, stores the paging marker and the wallet address, and attaches the stream handler. GetNext
 * continues from the stored marker, so it returns nothing until GetAll has run. Each transaction
 * goes through GetTxInfo: the wallet's balance changes with the sender's fee netted out, then an
 * icon prefetch into a shared cache, then a type-specific handler, and finally default fields.
 * GetTransactionInfo builds a detail view for one transaction hash, and it reuses GetTxInfo for
 * its list-row part.
 */
using System.Collections.Concurrent;
using ZenriTro.Application.Dtos.Events;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Helpers;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using Wallet.Ex.XRPL.Extensions;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Common.Common;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using Wallet.Images.Ex.Services;
using Wallet.Ex.XRPL.Subscribe;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Events;

internal sealed class EventsService : IEventsService
{
    #region Constants

    /// <summary>
    /// Page size sent with every account_tx request from GetAll and GetNext, so each call asks for
    /// up to ten transactions.
    /// </summary>
    private const int Limit = 10;
    /// <summary>
    /// Style class names written into the EventItemDto style fields. NegativeStyle marks amounts
    /// below zero and some NFT rows. YellowStyle marks the amounts of an own offer that moved no
    /// balance and that are read from its ledger entry.
    /// </summary>
    private const string NegativeStyle = "text-negative";
    private const string YellowStyle = "text-yellow";

    #endregion

    #region DI

    /// <summary>
    /// Injected collaborators. The wallet service gives the current address and local wallet names,
    /// the XRPL client gives transactions, balance changes and the stream, and the image and
    /// coin-icon services give icons.
    /// </summary>
    private readonly IWalletsService _walletService;
    private readonly IXrplClientService _xrplClient;
    private readonly ImageService _imageService;
    private readonly ICoinIconsService _tokenIconApiService;
    private readonly ITransactionService transactionService;

    public EventsService(
        IWalletsService walletService,
        IXrplClientService xrplClient,
        ImageService imageService,
        ITransactionService transactionService,
        ICoinIconsService tokenIconApiService)
    {
        _walletService = walletService;
        _xrplClient = xrplClient;
        _imageService = imageService;
        this.transactionService = transactionService;
        _tokenIconApiService = tokenIconApiService;
    }

    #endregion

    /// <summary>
    /// Raised from OnTransaction with one mapped row for each streamed transaction. Mapping happens
    /// only while at least one handler is attached.
    /// </summary>
    public event OnNewTxReceived? OnNewTransaction;

    /// <summary>
    /// Paging marker from the last account_tx response, sent back by GetNext to get the following
    /// page. Null means there is no further page, and GetNext then returns an empty result without
    /// a request.
    /// </summary>
    private object? marker;

    /// <summary>
    /// Address stored by GetAll, against which OnTransaction maps streamed transactions. GetNext
    /// sets it to null when there is no current wallet.
    /// </summary>
    private string? classicAddress;

    /// <summary>
    /// Icon cache shared by all mapping calls, including the concurrent ones started by MapTx,
    /// keyed as "issuer-currencyCode". Entries come from the coin-icon service or from generated
    /// pixel circles. GetOrAdd keeps the first entry for a key, so a generated fallback is never
    /// replaced by a later fetched icon.
    /// </summary>
    private ConcurrentDictionary<string, IconDto> icons = new();

    /// <summary>
    /// Get all events
    /// </summary>
    public async Task<IEnumerable<EventItemDto>> GetAll()
    {
        var walletClassicAddress = await _walletService.GetCurrentWalletClassicAddress();
        if (walletClassicAddress == null)
        {
            // With no current wallet, nothing is fetched and nothing is subscribed. The marker and
            // address from an earlier call stay as they were.
            return [];
        }

        // Stored before any request so that OnTransaction, attached below, maps streamed items
        // against this wallet.
        classicAddress = walletClassicAddress;

        // Forward = false asks for newest transactions first, so each later page goes further back
        // in time. No marker is sent, so a refresh starts again from the newest page.
        var result = await _xrplClient.AccountTransactions(new AccountTransactionsRequest(walletClassicAddress)
        {
            Forward = false,
            Limit = Limit,
        });

        // Kept so that GetNext resumes right after this page. It is null when the response carries
        // no marker, which ends paging.
        marker = result.Marker;

        // Attached on every GetAll. Subscribe removes the handler first, so it is attached only
        // once.
        await Subscribe();

        return await MapTx(result, walletClassicAddress);
    }

    /// <summary>
    /// Get next portion of events
    /// </summary>
    public async Task<IEnumerable<EventItemDto>> GetNext()
    {
        // Before any GetAll, or after the last page, marker is null and no request is made.
        if (marker == null)
        {
            return [];
        }

        // The current wallet is read again here rather than taken from the stored classicAddress.
        var walletClassicAddress = await _walletService.GetCurrentWalletClassicAddress();
        if (walletClassicAddress == null)
        {
            // The stored address is cleared, but the marker is kept.
            classicAddress = null;
            return [];
        }

        var result = await _xrplClient.AccountTransactions(new AccountTransactionsRequest(walletClassicAddress)
        {
            Forward = false,
            Limit = Limit,
            Marker = marker,
        });

        // Overwriting the marker advances paging. On the last page it becomes null, so the next
        // GetNext returns empty.
        marker = result.Marker;

        return await MapTx(result, walletClassicAddress);
    }

    /// <summary>
    /// Loads one transaction by hash and builds its detail view. It holds sender and destination
    /// cards with local wallet names and generated 28px icons, the result and its description,
    /// type-specific details, and the same row data GetTxInfo builds for the given address. The
    /// parameter shadows the classicAddress field, and only the parameter is used here.
    /// </summary>
    public async Task<EventDetailsDto> GetTransactionInfo(string txHash, string classicAddress)
    {
        var txInfo = await _xrplClient.Tx(new TxRequest(txHash));
        // Used only for the display name. The result is null when the sender is not a local
        // wallet, which leaves Description null.
        var wallet = await _walletService.GetByClassicAddressAsync(txInfo.Transaction.Account);

        // Meta is dereferenced with the null-forgiving operator, so a transaction returned without
        // metadata throws a NullReferenceException in this initializer.
        var result = new EventDetailsDto()
        {
            Account = new WalletShortInfoDto
            {
                Account = txInfo.Transaction.Account,
                Description = wallet?.Name,
                Icon = _imageService.GeneratePixelatedCircleBase64String(txInfo.Transaction.Account, 28, 3)
            },
            Date = txInfo.CloseTimeIso,
            Hash = txInfo.Hash,
            IsSuccess = txInfo.Meta!.TransactionResult.IsSuccessResult(),
            Description = txInfo.TransactionResultDescription(),
            Result = txInfo.Meta.TransactionResult,
            TxDetails = transactionService.GetTransactionDetails(txInfo.Transaction),
        };

        // The Tx response is passed as an IAccountTransaction. This computes the balance changes
        // for the given address and fills the icon cache as a side effect.
        result.EventInfo = await GetTxInfo(classicAddress, txInfo);

        // The destination card is built only when GetTransactionDetails reports a destination. The
        // wallet variable is reused for the name lookup.
        if (result.TxDetails.Destination != null)
        {
            wallet = await _walletService.GetByClassicAddressAsync(result.TxDetails.Destination);
            result.Destination = new WalletShortInfoDto
            {
                Account = result.TxDetails.Destination,
                Description = wallet?.Name,
                Icon = _imageService.GeneratePixelatedCircleBase64String(result.TxDetails.Destination, 28, 3)
            };
        }

        // Payment is the only type that gets a Through card.
        switch (txInfo.Transaction.TransactionType)
        {
            case TransactionType.Payment:
                // Applies only when the given address is neither the payment's sender nor its
                // receiver. In that case Through is set to the payment destination.
                if (txInfo.Transaction is PaymentResponse payment
                    && payment.Account != classicAddress
                    && payment.Destination != classicAddress)
                {
                    wallet = await _walletService.GetByClassicAddressAsync(payment.Destination);
                    result.Through = new WalletShortInfoDto
                    {
                        Account = payment.Destination,
                        Description = wallet?.Name,
                        Icon = _imageService.GeneratePixelatedCircleBase64String(payment.Destination, 28, 3)
                    };
                }
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns the cached base64 icon for the currency, or generates a 25px pixel circle from the
    /// issuer and caches it under the same key. A null currency gives null, which
    /// FillDefaultTransactionInfo later replaces.
    /// </summary>
    private string? GetIcon(Currency currency)
    {
        if (currency == null)
        {
            return null;
        }

        // This key format must match GetIconName and the keys built in GetTxInfo, otherwise
        // prefetched icons are never found. For example, issuer r1 and code USD give "r1-USD".
        var key = $"{currency.Issuer}-{currency.CurrencyCode}";
        if (icons.TryGetValue(key, out var icon))
        {
            return icon.Base64;
        }

        return GetIcon(currency.Issuer, key);
    }

    /// <summary>
    /// Works the same way for IssuedCurrency but reads its Currency property. There is no null
    /// check, so a null argument throws.
    /// </summary>
    private string GetIcon(IssuedCurrency currency)
    {
        var key = $"{currency.Issuer}-{currency.Currency}";
        if (icons.TryGetValue(key, out var icon))
        {
            return icon.Base64;
        }

        return GetIcon(currency.Issuer, key);
    }

    /// <summary>
    /// The icon is generated on every call and cached only if the key is still absent. The freshly
    /// generated string is returned even when another caller has already stored an entry for the
    /// key.
    /// </summary>
    private string GetIcon(string issuer, string name)
    {
        var currentIcon = _imageService.GeneratePixelatedCircleBase64String(issuer, 25, 3);
        icons.GetOrAdd(name, _ => new IconDto
        {
            Base64 = currentIcon,
            Name = name
        });

        return currentIcon;
    }

    /// <summary>
    /// Fetches icons in one request for the keys not yet cached, with duplicates removed, and adds
    /// each returned item under its Name. Any exception, including one from a failing icon service,
    /// is written to the console and swallowed. Mapping therefore continues, and GetIcon later
    /// falls back to generated icons.
    /// </summary>
    private async Task UpdateIcons(IEnumerable<string> currencies)
    {
        try
        {
            var names = currencies
                .Where(c => !icons.ContainsKey(c))
                .Distinct()
                .ToArray();

            if (names.Length == 0)
            {
                return;
            }

            var request = new GetCoinIconsRequest { Names = names };
            var result = await _tokenIconApiService.GetByNames(request, CancellationToken.None);
            // If the service returns two items with the same Name, ToDictionary throws, and the
            // catch below drops the whole batch.
            foreach (var (key, value) in result.ToDictionary(x => x.Name))
            {
                icons.GetOrAdd(key, value);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    private async Task<EventItemDto[]> MapTx(AccountTransactions tx, string walletClassicAddress)
    {
        // Maps all transactions of the page concurrently, which is why the icon cache is a
        // ConcurrentDictionary. Task.WhenAll keeps the input order, so the rows stay newest first.
        return await Task.WhenAll(tx.Transactions.Select(txData => GetTxInfo(walletClassicAddress, txData)).ToArray());
    }

    /// <summary>
    /// Builds one row in a fixed order: base fields, balance changes, icon prefetch, type handler,
    /// then defaults. Icons must be prefetched before the handler calls GetIcon. Otherwise GetIcon
    /// caches a generated icon, and GetOrAdd then keeps it over the fetched one.
    /// </summary>
    private async Task<EventItemDto> GetTxInfo(string walletClassicAddress, IAccountTransaction txData)
    {
        // Date is dereferenced with the null-forgiving operator, so a transaction without a Date
        // throws. The TimeSpan "g" format drops a leading zero on the hour, so 09:05:07 becomes
        // "9:05:07".
        var eventInfo = new EventItemDto
        {
            Account = walletClassicAddress,
            Hash = txData.Hash,
            Date = txData.Transaction.Date!.Value,
            Time = txData.Transaction.Date.Value.TimeOfDay.ToString("g"),
            TxResult = txData.Meta.TransactionResult,
            IsSuccess = txData.Meta.TransactionResult.IsSuccessResult()
        };

        var accountChanges = await GetAccountBalanceChanges(walletClassicAddress, txData);
        eventInfo.AccountBalanceChanges = accountChanges;

        // When the wallet's balances changed, icon keys come from those changes. Otherwise they
        // come from the amounts named in the transaction itself, for example a TrustSet limit or
        // an offer that moved nothing.
        if (accountChanges != null && accountChanges.Count > 0)
        {
            await UpdateIcons(accountChanges.Select(c => c.Issuer + "-" + c.CurrencyCode));
        }
        else
        {
            await UpdateIcons(txData);
        }

        await FillInfo(txData, eventInfo, accountChanges, walletClassicAddress);

        return eventInfo;
    }

    /// <summary>
    /// Updates icons by currency
    /// </summary>
    private async Task UpdateIcons(IAccountTransaction txData)
    {
        var iconNames = new List<string>();

        switch (txData.Transaction.TransactionType)
        {
            case TransactionType.NFTokenCreateOffer:
                if (txData.Transaction is NFTokenCreateOfferResponse nftOffer)
                {
                    iconNames.Add(GetIconName(nftOffer.Amount!));
                }
                break;

            case TransactionType.OfferCreate:
                if (txData.Transaction is OfferCreateResponse offerCreate)
                {
                    iconNames.Add(GetIconName(offerCreate.TakerGets));
                    iconNames.Add(GetIconName(offerCreate.TakerPays));
                }
                break;

            case TransactionType.TrustSet:
                if (txData.Transaction is TrustSetResponse trustSet)
                {
                    iconNames.Add(GetIconName(trustSet.LimitAmount));
                }
                break;

            case TransactionType.AMMBid:
                if (txData.Transaction is AMMBidResponse ammBid)
                {
                    iconNames.Add(GetIconName(ammBid.Asset));
                    iconNames.Add(GetIconName(ammBid.Asset2));
                }
                break;

            case TransactionType.AMMCreate:
                if (txData.Transaction is AMMCreateResponse ammCreate)
                {
                    iconNames.Add(GetIconName(ammCreate.Amount));
                    iconNames.Add(GetIconName(ammCreate.Amount2));
                }
                break;

            case TransactionType.AMMDelete:
                if (txData.Transaction is AMMDeleteResponse ammDelete)
                {
                    iconNames.Add(GetIconName(ammDelete.Asset));
                    iconNames.Add(GetIconName(ammDelete.Asset2));
                }
                break;

            case TransactionType.AMMDeposit:
                if (txData.Transaction is AMMDepositResponse ammDeposit)
                {
                    iconNames.Add(GetIconName(ammDeposit.Asset));
                    iconNames.Add(GetIconName(ammDeposit.Asset2));
                }
                break;

            case TransactionType.AMMVote:
                if (txData.Transaction is AMMVoteResponse ammVote)
                {
                    iconNames.Add(GetIconName(ammVote.Asset));
                    iconNames.Add(GetIconName(ammVote.Asset2));
                }
                break;

            case TransactionType.AMMWithdraw:
                if (txData.Transaction is AMMWithdrawResponse ammWithdraw)
                {
                    iconNames.Add(GetIconName(ammWithdraw.Asset));
                    iconNames.Add(GetIconName(ammWithdraw.Asset2));
                }
                break;
        }

        if (iconNames.Count > 0)
        {
            await UpdateIcons(iconNames);
        }
    }

    /// <summary>
    /// Retrieves an icon name that is a combination of the currency's issuer and currency code.
    /// </summary>
    /// <param name="currency">The currency object containing issuer & currency code information.</param>
    /// <returns>Returns the combination of the issuer & currency code as the icon name.</returns>
    private string GetIconName(Currency currency) =>
        currency.Issuer + "-" + currency.CurrencyCode;

    /// <summary>
    /// Retrieves an icon name that is a combination of the currency's issuer and currency name.
    /// </summary>
    /// <param name="currency">The currency object containing issuer & currency name information.</param>
    /// <returns>Returns the combination of the issuer & currency name as the icon name.</returns>
    private string GetIconName(IssuedCurrency currency) =>
        currency.Issuer + "-" + currency.Currency;

    /// <summary>
    /// Returns the wallet's own balance changes from the transaction metadata, with the fee removed
    /// when the wallet sent the transaction. It returns an empty list when the metadata holds no
    /// entry for the wallet. It changes the list it received from GetBalanceChanges in place.
    /// </summary>
    public async Task<List<AccountBalanceChangesCurrency>?> GetAccountBalanceChanges(string walletClassicAddress, IAccountTransaction txData)
    {
        var accountChanges = (await _xrplClient.GetBalanceChanges(txData.Meta))
            .FirstOrDefault(f => f.Account == walletClassicAddress);

        if (accountChanges == null)
        {
            return [];
        }

        // Someone else paid the fee, so this account's changes are returned unchanged.
        if (txData.Transaction.Account != walletClassicAddress)
        {
            return accountChanges.Balances;
        }

        // Only the XRP entry carries the fee. Without one, there is nothing to adjust.
        var currency = accountChanges.Balances.FirstOrDefault(c => c.IsXrp());
        if (currency == null)
        {
            return accountChanges.Balances;
        }

        // The fee is added back onto the XRP change. For example, sending 10 XRP with a fee of
        // 0.00001 gives a change of -10.00001, and adding 0.00001 shows -10.
        var fee = txData.Transaction.Fee.ValueAsXrp;
        var balanceCurrency = currency.GetCurrency();
        balanceCurrency.ValueAsXrp = balanceCurrency.ValueAsXrp + fee;

        // When the fee was the only XRP movement, the sum is zero and the entry is dropped. For
        // example, a TrustSet's -0.000012 plus 0.000012 is removed, which can leave the list empty
        // for the handlers.
        if (balanceCurrency.ValueAsXrp == 0)
        {
            accountChanges.Balances.Remove(currency);
        }
        else
        {
            // Invariant culture keeps "." as the decimal separator. The leading "-" that the
            // handlers test with StartsWith is kept as well.
            currency.Value = balanceCurrency.ValueAsXrp.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        return accountChanges.Balances;
    }

    /// <summary>
    /// Fills event information based on the transaction type.
    /// </summary>
    private async Task FillInfo(IAccountTransaction txData, EventItemDto eventInfo, List<AccountBalanceChangesCurrency>? accountChanges, string walletClassicAddress)
    {
        switch (txData.Transaction.TransactionType)
        {
            case TransactionType.Payment:
                if (txData.Transaction is PaymentResponse payment)
                {
                    await HandlePaymentAsync(payment, eventInfo, accountChanges, walletClassicAddress);
                }
                break;

            case TransactionType.OfferCreate:
                if (txData.Transaction is OfferCreateResponse offerCreate)
                {
                    await HandleOfferCreateAsync(offerCreate, txData, eventInfo, accountChanges!, walletClassicAddress);
                }
                break;

            case TransactionType.AMMDeposit:
                if (txData.Transaction is AMMDepositResponse ammDeposit)
                {
                    await HandleAmmDepositAsync(ammDeposit, eventInfo, accountChanges!);
                }
                break;

            case TransactionType.AMMWithdraw:
                if (txData.Transaction is AMMWithdrawResponse ammWithdraw)
                {
                    await HandleAmmWithdrawAsync(ammWithdraw, eventInfo, accountChanges!);
                }
                break;

            case TransactionType.AMMCreate:
                if (txData.Transaction is AMMCreateResponse ammCreate)
                {
                    await HandleAmmCreateAsync(ammCreate, eventInfo, accountChanges!);
                }
                break;

            case TransactionType.AMMDelete:
                if (txData.Transaction is AMMDeleteResponse ammDelete)
                {
                    await HandleAmmDeleteAsync(ammDelete, eventInfo, accountChanges!);
                }
                break;

            case TransactionType.TrustSet:
                if (txData.Transaction is TrustSetResponse trustSet)
                {
                    await HandleTrustSetAsync(trustSet, eventInfo);
                }
                break;

            case TransactionType.NFTokenBurn:
                if (txData.Transaction is NFTokenBurnResponse burn)
                {
                    await HandleNFTokenBurnAsync(burn, eventInfo);
                }
                break;

            case TransactionType.NFTokenMint:
                if (txData.Transaction is NFTokenMintResponse)
                {
                    await HandleNFTokenMintAsync(txData, eventInfo);
                }
                break;

            case TransactionType.NFTokenModify:
                if (txData.Transaction is NFTokenModifyResponse modify)
                {
                    await HandleNFTokenModifyAsync(modify, eventInfo);
                }
                break;

            case TransactionType.NFTokenAcceptOffer:
                if (txData.Transaction is NFTokenAcceptOfferResponse accept)
                {
                    await HandleNFTokenAcceptOfferAsync(accept, txData, eventInfo, accountChanges!, walletClassicAddress);
                }
                break;
        }

        // Runs last for every type. Header, TxType and FirstIcon left null by a handler are then
        // filled, and values a handler did set are kept because of ??=.
        await FillDefaultTransactionInfo(txData, eventInfo);
    }

    private async Task HandlePaymentAsync(
        PaymentResponse payment,
        EventItemDto eventInfo,
        List<AccountBalanceChangesCurrency>? accountChanges,
        string walletClassicAddress)
    {
        // Checks run in this order: a payment to oneself is shown as a swap before the sender and
        // receiver checks.
        if (payment.Account == payment.Destination)
        {
            await FillSwapAsync(eventInfo, accountChanges!);
        }
        else if (payment.Account == walletClassicAddress)
        {
            await FillOutgoingPaymentAsync(payment, eventInfo, accountChanges!);
        }
        else if (payment.Destination == walletClassicAddress)
        {
            await FillIncomingPaymentAsync(eventInfo, accountChanges!);
        }
        else
        {
            await FillOfferAffectedAsync(eventInfo, accountChanges!, payment.Account);
        }
    }

    /// <summary>
    /// The first negative change is taken as spent and the first non-negative change as received.
    /// For example, [-10 XRP, +5 USD] shows -10 XRP first with NegativeStyle and 5 USD second with
    /// no style.
    /// </summary>
    private Task FillSwapAsync(EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        var firstCurrency = accountChanges.FirstOrDefault(c => c.Value.StartsWith("-"))?.GetCurrency();
        var secondCurrency = accountChanges.FirstOrDefault(c => !c.Value.StartsWith("-"))?.GetCurrency();

        eventInfo.ValueFirst = firstCurrency.ToDecimalFormat();
        eventInfo.ValueSecond = secondCurrency.ToDecimalFormat();
        eventInfo.ValueFirstStyle = GetCurrencyStyle(firstCurrency);
        eventInfo.ValueSecondStyle = GetCurrencyStyle(secondCurrency);
        eventInfo.TxType = "swap";
        eventInfo.FirstIcon = GetIcon(firstCurrency);
        eventInfo.SecondIcon = GetIcon(secondCurrency);

        return Task.CompletedTask;
    }

    private Task FillOutgoingPaymentAsync(PaymentResponse payment, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        // Uses the first change, which after the fee adjustment is the amount sent. Header is the
        // destination address.
        var firstCurrency = accountChanges.FirstOrDefault()?.GetCurrency();
        eventInfo.FirstIcon = GetIcon(firstCurrency);
        eventInfo.ValueFirst = firstCurrency.ToDecimalFormat();
        eventInfo.ValueFirstStyle = GetCurrencyStyle(firstCurrency);
        eventInfo.TxType = "outgoing payment";
        eventInfo.Header = payment.Destination;

        return Task.CompletedTask;
    }

    private Task FillIncomingPaymentAsync(EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        // Header is left null here, so FillDefaultTransactionInfo sets it to the sender.
        var firstCurrency = accountChanges.FirstOrDefault()?.GetCurrency();
        eventInfo.FirstIcon = GetIcon(firstCurrency);
        eventInfo.ValueFirst = firstCurrency.ToDecimalFormat();
        eventInfo.ValueFirstStyle = GetCurrencyStyle(firstCurrency);
        eventInfo.TxType = "payment received";

        return Task.CompletedTask;
    }

    /// <summary>
    /// Used when the wallet was neither sender nor receiver. Styles are taken from the formatted
    /// strings, so they depend on ToDecimalFormat keeping a leading "-". Header is the submitting
    /// account.
    /// </summary>
    private Task FillOfferAffectedAsync(EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges, string account)
    {
        var currencyFirst = accountChanges.FirstOrDefault(c => c.Value.StartsWith('-'))?.GetCurrency();
        var currencySecond = accountChanges.FirstOrDefault(c => !c.Value.StartsWith('-'))?.GetCurrency();

        eventInfo.Header = account;
        eventInfo.ValueFirst = currencyFirst.ToDecimalFormat();
        eventInfo.ValueSecond = currencySecond.ToDecimalFormat();
        eventInfo.ValueFirstStyle = GetCurrencyStyle(eventInfo.ValueFirst);
        eventInfo.ValueSecondStyle = GetCurrencyStyle(eventInfo.ValueSecond);
        eventInfo.TxType = "offer affected";

        return Task.CompletedTask;
    }

    /// <summary>
    /// Splits on whether the wallet placed the offer. Both icons are then set from the offer's
    /// TakerPays and TakerGets, whatever the branch set before.
    /// </summary>
    private async Task HandleOfferCreateAsync(OfferCreateResponse offerCreate, IAccountTransaction txData, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges, string walletClassicAddress)
    {
        if (offerCreate.Account == walletClassicAddress)
        {
            await HandleOwnOfferCreatedAsync(offerCreate, txData, eventInfo, accountChanges);
        }
        else
        {
            await HandleAffectedOfferAsync(eventInfo, accountChanges, txData.Transaction.Account);
        }

        eventInfo.FirstIcon = GetIcon(offerCreate.TakerPays);
        eventInfo.SecondIcon = GetIcon(offerCreate.TakerGets);
    }

    /// <summary>
    /// Looks for an Offer ledger entry that this transaction created for the offer's own account.
    /// Three cases follow: created with balance changes, created without any, and not created at
    /// all.
    /// </summary>
    private Task HandleOwnOfferCreatedAsync(OfferCreateResponse offerCreate, IAccountTransaction txData, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        var offer = txData.Meta.AffectedNodes
            .Where(c => c.CreatedNode?.LedgerEntryType == LedgerEntryType.Offer
                && c.CreatedNode.New is LOOffer lo
                && lo.Account == offerCreate.Account)
            .Select(c => c.CreatedNode!.New as LOOffer)
            .FirstOrDefault();

        if (offer != null)
        {
            // The offer both moved balances and left an entry. The header shows the entry's "sell
            // / buy" amounts, and the values show what actually moved.
            if (accountChanges.Count > 0)
            {
                eventInfo.Header = GetOfferSecondaryData(offer);
                var fromCurrency = accountChanges.FirstOrDefault(c => c.Value.StartsWith('-'))?.GetCurrency();
                var toCurrency = accountChanges.FirstOrDefault(c => !c.Value.StartsWith('-'))?.GetCurrency();
                eventInfo.ValueFirst = fromCurrency.ToDecimalFormat();
                eventInfo.ValueSecond = toCurrency.ToDecimalFormat();
                eventInfo.ValueFirstStyle = GetCurrencyStyle(fromCurrency);
                eventInfo.ValueSecondStyle = GetCurrencyStyle(toCurrency);
            }
            else
            {
                // Nothing moved, including when the only change was the fee that
                // GetAccountBalanceChanges removed. The values come from the offer entry and are
                // marked yellow.
                eventInfo.Header = offerCreate.Account;
                var offerCurrencies = GetOfferCurrencyInfo(offer);
                eventInfo.ValueFirst = offerCurrencies.SellCurrency;
                eventInfo.ValueSecond = offerCurrencies.BuyCurrency;
                eventInfo.ValueFirstStyle = YellowStyle;
                eventInfo.ValueSecondStyle = YellowStyle;
            }
        }
        else
        {
            // No offer entry was created by this transaction, so only the actual balance changes
            // are shown.
            eventInfo.Header = offerCreate.Account;
            var fromCurrency = accountChanges.FirstOrDefault(c => c.Value.StartsWith('-'))?.GetCurrency();
            var toCurrency = accountChanges.FirstOrDefault(c => !c.Value.StartsWith('-'))?.GetCurrency();
            eventInfo.ValueFirst = fromCurrency.ToDecimalFormat();
            eventInfo.ValueSecond = toCurrency.ToDecimalFormat();
            eventInfo.ValueFirstStyle = GetCurrencyStyle(fromCurrency);
            eventInfo.ValueSecondStyle = GetCurrencyStyle(toCurrency);
        }

        eventInfo.TxType = "offer created";
        return Task.CompletedTask;
    }

    /// <summary>
    /// Works the same way as FillOfferAffectedAsync for an OfferCreate submitted by another account
    /// that touched this wallet's balances.
    /// </summary>
    private Task HandleAffectedOfferAsync(EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges, string account)
    {
        var currencyFirst = accountChanges.FirstOrDefault(c => c.Value.StartsWith('-'))?.GetCurrency();
        var currencySecond = accountChanges.FirstOrDefault(c => !c.Value.StartsWith('-'))?.GetCurrency();

        eventInfo.Header = account;
        eventInfo.ValueFirst = currencyFirst.ToDecimalFormat();
        eventInfo.ValueSecond = currencySecond.ToDecimalFormat();
        eventInfo.ValueFirstStyle = GetCurrencyStyle(eventInfo.ValueFirst);
        eventInfo.ValueSecondStyle = GetCurrencyStyle(eventInfo.ValueSecond);
        eventInfo.TxType = "offer affected";

        return Task.CompletedTask;
    }

    /// <summary>
    /// Classifies a deposit from its flags and from which amount fields are set. The first matching
    /// rule wins, and anything else is plain "amm deposit". For example, SingleAsset with Amount
    /// set and Amount2 null gives single-asset. All results contain "deposit", which
    /// FillAmmCommonInfo checks.
    /// </summary>
    private static string GetAmmDepositType(AMMDepositResponse tx, AMMDepositFlags flags)
    {
        if (flags.HasFlag(AMMDepositFlags.LPToken)
            && tx.LPTokenOut != null
            && tx.Amount == null
            && tx.Amount2 == null)
        {
            return "amm deposit double-asset";
        }

        if (flags.HasFlag(AMMDepositFlags.Amount)
            && tx.Amount != null
            && tx.Amount2 != null)
        {
            return "amm deposit double-asset";
        }

        if (flags.HasFlag(AMMDepositFlags.Amount2)
            && tx.Amount != null
            && tx.Amount2 != null)
        {
            return "amm deposit double-asset";
        }

        if (flags.HasFlag(AMMDepositFlags.SingleAsset)
            && tx.Amount != null
            && tx.Amount2 == null)
        {
            return "amm deposit single-asset";
        }

        if (flags.HasFlag(AMMDepositFlags.OneAssetLPToken)
            && tx.LPTokenOut != null
            && tx.Amount != null
            && tx.Amount2 == null)
        {
            return "amm deposit single-asset";
        }

        if (flags.HasFlag(AMMDepositFlags.LimitLPToken)
            && tx.EPrice != null
            && tx.Amount != null
            && tx.Amount2 == null)
        {
            return "amm deposit single-asset";
        }

        return "amm deposit";
    }

    /// <summary>
    /// Classifies a withdrawal in the same way. WithdrawAll with no LPTokenIn and no amounts counts
    /// as double-asset. None of these strings contains "deposit" or "create", so FillAmmCommonInfo
    /// takes its withdrawal branch.
    /// </summary>
    private static string GetAmmWithdrawType(AMMWithdrawResponse tx, AMMWithdrawFlags flags)
    {
        if (flags.HasFlag(AMMWithdrawFlags.LPToken)
            && tx.LPTokenIn != null
            && tx.Amount == null
            && tx.Amount2 == null)
        {
            return "amm withdrawal double-asset";
        }

        if (flags.HasFlag(AMMWithdrawFlags.Amount)
            && tx.Amount != null
            && tx.Amount2 != null)
        {
            return "amm withdrawal double-asset";
        }

        if (flags.HasFlag(AMMWithdrawFlags.WithdrawAll)
            && tx.LPTokenIn == null
            && tx.Amount == null
            && tx.Amount2 == null)
        {
            return "amm withdrawal double-asset";
        }

        if (flags.HasFlag(AMMWithdrawFlags.SingleAsset)
            && tx.Amount != null
            && tx.Amount2 == null)
        {
            return "amm withdrawal single-asset";
        }

        if (flags.HasFlag(AMMWithdrawFlags.OneAssetLPToken)
            && tx.LPTokenIn != null
            && tx.Amount != null
            && tx.Amount2 == null)
        {
            return "amm withdrawal single-asset";
        }

        if (flags.HasFlag(AMMWithdrawFlags.LimitLPToken)
            && tx.EPrice != null
            && tx.Amount != null
            && tx.Amount2 == null)
        {
            return "amm withdrawal single-asset";
        }

        return "amm withdrawal";
    }

    private Task HandleAmmDepositAsync(AMMDepositResponse ammDeposit, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        // Flags is assumed present. TxType is set before FillAmmCommonInfo because the
        // IssuedCurrency overload branches on its text.
        eventInfo.TxType = GetAmmDepositType(ammDeposit, ammDeposit.Flags!.Value);
        FillAmmCommonInfo(eventInfo, ammDeposit.Asset, ammDeposit.Asset2, accountChanges);
        return Task.CompletedTask;
    }

    private Task HandleAmmWithdrawAsync(AMMWithdrawResponse ammWithdraw, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        eventInfo.TxType = GetAmmWithdrawType(ammWithdraw, ammWithdraw.Flags!.Value);
        FillAmmCommonInfo(eventInfo, ammWithdraw.Asset, ammWithdraw.Asset2, accountChanges);
        return Task.CompletedTask;
    }

    private Task HandleAmmCreateAsync(AMMCreateResponse ammCreate, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        eventInfo.TxType = "amm create";
        FillAmmCommonInfo(eventInfo, ammCreate.Amount, ammCreate.Amount2, accountChanges);
        return Task.CompletedTask;
    }

    private Task HandleAmmDeleteAsync(AMMDeleteResponse ammDelete, EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges)
    {
        eventInfo.TxType = "amm delete";
        FillAmmCommonInfo(eventInfo, ammDelete.Asset, ammDelete.Asset2, accountChanges);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Currency overload, which does not look at TxType. The first received change goes to Header
    /// and the first two spent changes go to the values, in list order. For example, [-100 XRP, -50
    /// USD, +70 LP] gives Header 70 LP, then -100 XRP and -50 USD.
    /// </summary>
    private void FillAmmCommonInfo(EventItemDto eventInfo, Currency firstAsset, Currency secondAsset, List<AccountBalanceChangesCurrency> accountChanges)
    {
        eventInfo.FirstIcon = GetIcon(firstAsset);
        eventInfo.SecondIcon = GetIcon(secondAsset);

        var spent = accountChanges.Where(c => c.Value.StartsWith('-')).ToArray();
        var firstCurrency = accountChanges.Where(c => !c.Value.StartsWith('-'))
            .ToArray()
            .FirstOrDefault()
            ?.GetCurrency();
        var tokenFirstCurrency = spent.FirstOrDefault()?.GetCurrency();
        var tokenSecondCurrency = spent.Skip(1).FirstOrDefault()?.GetCurrency();

        eventInfo.Header = firstCurrency != null ? firstCurrency.ToDecimalFormat() : null;
        eventInfo.ValueFirst = tokenFirstCurrency != null ? tokenFirstCurrency.ToDecimalFormat() : null;
        eventInfo.ValueSecond = tokenSecondCurrency != null ? tokenSecondCurrency.ToDecimalFormat() : null;
        eventInfo.ValueFirstStyle = GetCurrencyStyle(tokenFirstCurrency);
        eventInfo.ValueSecondStyle = GetCurrencyStyle(tokenSecondCurrency);
    }

    /// <summary>
    /// For deposit and create types, the first received change goes to Header and the first two
    /// spent changes to the values. For the others, including "amm delete", this is mirrored. For
    /// example, a withdrawal with [-70 LP, +100 XRP, +50 USD] gives Header -70 LP, then 100 XRP and
    /// 50 USD.
    /// </summary>
    private void FillAmmCommonInfo(EventItemDto eventInfo, IssuedCurrency firstAsset, IssuedCurrency secondAsset, List<AccountBalanceChangesCurrency> accountChanges)
    {
        eventInfo.FirstIcon = GetIcon(firstAsset);
        eventInfo.SecondIcon = GetIcon(secondAsset);

        var spent = accountChanges.Where(c => c.Value.StartsWith('-')).ToArray();
        var received = accountChanges.Where(c => !c.Value.StartsWith('-')).ToArray();
        Currency? firstCurrency;
        Currency? tokenFirstCurrency;
        Currency? tokenSecondCurrency;

        if (eventInfo.TxType.Contains("deposit") || eventInfo.TxType.Contains("create"))
        {
            firstCurrency = received.FirstOrDefault()?.GetCurrency();
            tokenFirstCurrency = spent.FirstOrDefault()?.GetCurrency();
            tokenSecondCurrency = spent.Skip(1).FirstOrDefault()?.GetCurrency();

            eventInfo.Header = firstCurrency != null ? firstCurrency.ToDecimalFormat() : null;
            eventInfo.ValueFirst = tokenFirstCurrency != null ? tokenFirstCurrency.ToDecimalFormat() : null;
            eventInfo.ValueSecond = tokenSecondCurrency != null ? tokenSecondCurrency.ToDecimalFormat() : null;
            eventInfo.ValueFirstStyle = GetCurrencyStyle(tokenFirstCurrency);
            eventInfo.ValueSecondStyle = GetCurrencyStyle(tokenSecondCurrency);
        }
        else
        {
            firstCurrency = spent.FirstOrDefault()?.GetCurrency();
            tokenFirstCurrency = received.FirstOrDefault()?.GetCurrency();
            tokenSecondCurrency = received.Skip(1).FirstOrDefault()?.GetCurrency();

            eventInfo.Header = firstCurrency != null ? firstCurrency.ToDecimalFormat() : null;
            eventInfo.ValueFirst = tokenFirstCurrency != null ? tokenFirstCurrency.ToDecimalFormat() : null;
            eventInfo.ValueSecond = tokenSecondCurrency != null ? tokenSecondCurrency.ToDecimalFormat() : null;
            eventInfo.ValueFirstStyle = GetCurrencyStyle(tokenFirstCurrency);
            eventInfo.ValueSecondStyle = GetCurrencyStyle(tokenSecondCurrency);
        }
    }

    private Task HandleTrustSetAsync(TrustSetResponse trustSet, EventItemDto eventInfo)
    {
        var limit = trustSet.LimitAmount;
        eventInfo.FirstIcon = GetIcon(limit);
        eventInfo.ValueFirst = limit.ToDecimalFormat();
        eventInfo.ValueFirstStyle = GetCurrencyStyle(limit);
        // Only the exact string "0" is shown as deleting the trustline. A limit written any other
        // way counts as setting it.
        eventInfo.TxType = trustSet.LimitAmount.Value == "0"
            ? "delete trustline"
            : "set trustline";

        return Task.CompletedTask;
    }

    private Task HandleNFTokenBurnAsync(NFTokenBurnResponse burn, EventItemDto eventInfo)
    {
        // The burned token ID comes from the transaction, shortened with GetShortString(4), and is
        // always styled negative.
        eventInfo.ValueFirst = burn.NFTokenID.GetShortString(4);
        eventInfo.ValueFirstStyle = NegativeStyle;
        eventInfo.TxType = "nft burn";

        return Task.CompletedTask;
    }

    private Task HandleNFTokenMintAsync(IAccountTransaction txData, EventItemDto eventInfo)
    {
        // The minted token ID is read from the metadata, because the mint transaction itself does
        // not carry it.
        eventInfo.ValueFirst = txData.Meta.NFTokenID.GetShortString(4);
        eventInfo.TxType = "nft mint";
        return Task.CompletedTask;
    }

    private Task HandleNFTokenModifyAsync(NFTokenModifyResponse modify, EventItemDto eventInfo)
    {
        eventInfo.ValueFirst = modify.NFTokenID.GetShortString(4);
        eventInfo.TxType = "nft modify";
        return Task.CompletedTask;
    }

    private Task HandleNFTokenAcceptOfferAsync(NFTokenAcceptOfferResponse accept, IAccountTransaction txData,
        EventItemDto eventInfo, List<AccountBalanceChangesCurrency> accountChanges, string walletClassicAddress)
    {
        // ValueFirst is styled negative in two cases: the wallet submitted the acceptance of a
        // sell offer, or another account accepted a buy offer.
        if (accept.Account == walletClassicAddress)
        {
            if (accept.NFTokenSellOffer != null)
            {
                eventInfo.ValueFirstStyle = NegativeStyle;
            }
        }
        else
        {
            if (accept.NFTokenBuyOffer != null)
            {
                eventInfo.ValueFirstStyle = NegativeStyle;
            }
        }

        eventInfo.ValueFirst = txData.Meta.NFTokenID.GetShortString(4);
        // The second value is the first balance change, if any. With no change, ValueSecond keeps
        // its default.
        var currency = accountChanges.FirstOrDefault()?.GetCurrency();
        if (currency != null)
        {
            eventInfo.ValueSecond = currency.ToDecimalFormat();
            eventInfo.ValueSecondStyle = GetCurrencyStyle(currency);
        }
        eventInfo.TxType = "NFT accept offer";

        return Task.CompletedTask;
    }

    private Task FillDefaultTransactionInfo(IAccountTransaction txData, EventItemDto eventInfo)
    {
        // Fallbacks: the sender as Header, the enum name as TxType, and a 28px pixel circle of the
        // sender as icon.
        eventInfo.Header ??= txData.Transaction.Account;
        eventInfo.TxType ??= txData.Transaction.TransactionType.ToString();
        eventInfo.FirstIcon ??= _imageService.GeneratePixelatedCircleBase64String(txData.Transaction.Account, 28, 3);
        return Task.CompletedTask;
    }

    /// <summary>
    /// String overload, used where only formatted text is at hand. A leading "-" means negative.
    /// </summary>
    private static string GetCurrencyStyle(string? value) =>
        value != null && value.StartsWith('-') ? NegativeStyle : "";

    /// <summary>
    /// Numeric overload. Zero, positive or null gives an empty style.
    /// </summary>
    private static string GetCurrencyStyle(Currency? currency) =>
        currency != null && currency.ValueAsNumber < 0 ? NegativeStyle : "";

    /// <summary>
    /// Formatted sell and buy sides of an offer ledger entry.
    /// </summary>
    private class OfferCurrenciesInfo
    {
        public string? SellCurrency { get; set; }
        public string? BuyCurrency { get; set; }
    }

    /// <summary>
    /// Joins both sides as "sell / buy". It is used as the header of an own offer that both moved
    /// balances and stayed on the book.
    /// </summary>
    private static string GetOfferSecondaryData(LOOffer offer)
    {
        var currencies = GetOfferCurrencyInfo(offer);
        return $"{currencies.SellCurrency} / {currencies.BuyCurrency}";
    }

    /// <summary>
    /// TakerGets is what the offer's owner gives up, so it is prefixed with "-" to format as an
    /// outflow. TakerPays is shown as received.
    /// </summary>
    private static OfferCurrenciesInfo GetOfferCurrencyInfo(LOOffer offer)
    {
        var sellCurrency = new Currency
        {
            Issuer = offer.TakerGets.Issuer,
            CurrencyCode = offer.TakerGets.CurrencyCode,
            Value = "-" + offer.TakerGets.Value
        };

        var buyCurrency = new Currency
        {
            Issuer = offer.TakerPays.Issuer,
            CurrencyCode = offer.TakerPays.CurrencyCode,
            Value = offer.TakerPays.Value
        };

        return new OfferCurrenciesInfo
        {
            SellCurrency = sellCurrency.ToDecimalFormat(),
            BuyCurrency = buyCurrency.ToDecimalFormat()
        };
    }

    /// <summary>
    /// Subscribes to notifications to track new transactions.
    /// </summary>
    private async Task Subscribe()
    {
        // Removed first, so a repeated GetAll leaves the handler attached once.
        _xrplClient.AccountNotifier.OnNewTransaction -= OnTransaction;
        // OnTransaction maps every streamed item against the stored classicAddress, not against an
        // address carried by the stream.
        _xrplClient.AccountNotifier.OnNewTransaction += OnTransaction;
    }

    /// <summary>
    /// Handles new Transaction in stream.
    /// </summary>
    /// <param name="tx">The transaction stream response.</param>
    private async Task OnTransaction(TransactionStream tx)
    {
        // Skips mapping, and the balance-change and icon requests it makes, when no one listens.
        if (OnNewTransaction != null)
        {
            // GetAll stores classicAddress before attaching this handler. GetNext can later set it
            // to null while the handler stays attached.
            var eventInfo = await GetTxInfo(classicAddress!, tx);
            await OnNewTransaction.Invoke(eventInfo);
        }
    }

    /// <summary>
    /// Disposes of the EventsService instance asynchronously.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Only detaches the stream handler. The marker, address and icon cache are left as they
        // are.
        await Unsubscribe();
    }

    /// <summary>
    /// Unsubscribes from transaction notifications.
    /// </summary>
    private async Task Unsubscribe()
    {
        // Removing a handler that is not attached has no effect, so this may run more than once.
        _xrplClient.AccountNotifier.OnNewTransaction -= OnTransaction;
    }
}
