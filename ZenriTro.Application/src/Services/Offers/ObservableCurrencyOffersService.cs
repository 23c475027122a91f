/*
 * Keeps a live list of the current wallet's open ledger offers, optionally narrowed to one
 * currency. GetAll reads the wallet address and stores the currency filter. It then fetches the
 * account's offer objects, warms the helper's icon cache, converts each matching offer to a DTO
 * and builds Model, and finally re-attaches five account-notifier handlers. Those handlers later
 * add, update or remove Model entries by offer sequence, using the filter GetAll stored. GetAll
 * has to run before notifications arrive, because the handlers write to Model directly;
 * DisposeAsync detaches them and clears the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Images.Ex.Services;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Offers;

public class ObservableCurrencyOffersService : IObservableCurrencyOffersService, IAsyncDisposable
{
    private readonly IWalletsService _walletService;
    private readonly IXrplClientService _xrplClient;
    private readonly IOfferHelperService offerHelper;

    public OfferDto Model { get; private set; }
    /// <summary>
    /// Set on each GetAll call and read by every notification handler, so a later GetAll also
    /// changes which events are applied.
    /// </summary>
    private string currencyReadableName { get; set; } //ANY = null
    /// <summary>
    /// A null issuer together with a set name also lets offers with an XRP side through, as shown
    /// in IsCurrentCurrencyOffer.
    /// </summary>
    private string currencyIssuer { get; set; }

    public ObservableCurrencyOffersService(IWalletsService walletService, IXrplClientService xrplClient, IOfferHelperService offerHelper)
    {
        _walletService = walletService;
        _xrplClient = xrplClient;
        this.offerHelper = offerHelper;
    }

    public async Task<OfferDto> GetAll(string currency, string issuer)
    {
        var address = await _walletService.GetCurrentWalletClassicAddress();
        // With no wallet, nothing is reset: the previous filter, Model and handlers stay as they
        // were.
        if (address == null)
        {
            return null;
        }
        
        currencyReadableName = currency?.CurrencyReadableName();
        currencyIssuer = issuer;

        //buy/sell
        var accountObjects = await _xrplClient.AllAccountObjects(address, XrplObjectType.offer.ToString());
        // The query is lazy and is enumerated twice, once inside UpdateIcons and again by the loop
        // below, so the filter runs twice for each offer.
        var loOffers = accountObjects.Select(c => c as LOOffer).Where(IsCurrentCurrencyOffer);

        await offerHelper.UpdateIcons(loOffers);

        var orderEntries = new List<OfferDetailsDto>();
        foreach (var entry in loOffers)
        {
            var dt = offerHelper.ToDto(entry);
            orderEntries.Add(dt);
        }

        // Model is replaced with a new object, so anything still holding the earlier one no longer
        // receives updates.
        Model = new OfferDto(orderEntries);
        // Handlers from an earlier call are removed first, so each is attached once.
        Unsubscribe();
        Subscribe();

        return Model;
    }

    /// <summary>
    /// Matches when no filter is set, or when either side has the stored issuer and readable name.
    /// Example: after GetAll("USD", null), an offer trading XRP for any token matches through the
    /// final check, even with no USD side.
    /// </summary>
    private bool IsCurrentCurrencyOffer(LOOffer offer)
    {
        if (currencyReadableName == null)
        {
            return true;
        }

        if (offer.TakerPays.Issuer == currencyIssuer && offer.TakerPays.CurrencyValidName == currencyReadableName
            ||
            offer.TakerGets.Issuer == currencyIssuer && offer.TakerGets.CurrencyValidName == currencyReadableName)
        {
            return true;
        }

        return currencyIssuer == null && (offer.TakerPays.IsXrp() || offer.TakerGets.IsXrp());
    }

    private void Subscribe()
    {
        _xrplClient.AccountNotifier.OnOfferCancel += OnOfferCancelResponse;
        _xrplClient.AccountNotifier.OnOfferCancelInCreate += OnOfferCancelInCreateResponse;
        _xrplClient.AccountNotifier.OnOfferFilled += OnOfferFilledResponse;
        _xrplClient.AccountNotifier.OnOfferPartialFilled += OnPartialFilledResponse;
        _xrplClient.AccountNotifier.OnOfferCreate += OnOfferCreateResponse;
    }

    private void Unsubscribe()
    {
        _xrplClient.AccountNotifier.OnOfferCancel -= OnOfferCancelResponse;
        _xrplClient.AccountNotifier.OnOfferCancelInCreate -= OnOfferCancelInCreateResponse;
        _xrplClient.AccountNotifier.OnOfferFilled -= OnOfferFilledResponse;
        _xrplClient.AccountNotifier.OnOfferPartialFilled -= OnPartialFilledResponse;
        _xrplClient.AccountNotifier.OnOfferCreate -= OnOfferCreateResponse;
    }

    private async Task OnOfferCreateResponse(LOOffer offer)
    {
        if (!IsCurrentCurrencyOffer(offer))
        {
            return;
        }

        await AddOffer(offer);
    }

    /// <summary>
    /// Updates the entry with the same sequence, or adds the offer when Model has no entry for it.
    /// </summary>
    private async Task OnPartialFilledResponse(LOOffer offer)
    {
        if (!IsCurrentCurrencyOffer(offer))
        {
            return;
        }

        var currentOffer = Model.GetBySequence(offer.Sequence);
        if (currentOffer == null) //Not found
        {
            await AddOffer(offer);
        }
        else
        {
            Model.UpdateOffer(currentOffer, offer);
        }
    }

    /// <summary>
    /// Icons for both sides are fetched before ToDto runs. If ToDto ran first, it would cache a
    /// generated icon, and UpdateIconDtos would then treat that key as cached and never request the
    /// real one.
    /// </summary>
    private async Task AddOffer(LOOffer offer)
    {
        var currencyPays = new CurrencyBaseInfoDto(offer.TakerPays.Issuer, offer.TakerPays.CurrencyCode);
        var currencyGets = new CurrencyBaseInfoDto(offer.TakerGets.Issuer, offer.TakerGets.CurrencyCode);
        await offerHelper.UpdateIconDtos([currencyGets, currencyPays]);

        Model.Add(offerHelper.ToDto(offer));
    }

    private Task OnOfferFilledResponse(LOOffer offer)
    {
        if (!IsCurrentCurrencyOffer(offer))
        {
            return Task.CompletedTask;
        }

        // A fully filled offer leaves the book, so its entry is dropped by sequence.
        Model.Remove(offer.Sequence);

        return Task.CompletedTask;
    }

    private Task OnOfferCancelInCreateResponse(LOOffer offer)
    {
        if (!IsCurrentCurrencyOffer(offer))
        {
            return Task.CompletedTask;
        }

        Model.Remove(offer.Sequence);

        return Task.CompletedTask;
    }

    /// <summary>
    /// The cancel response is matched only by OfferSequence, and no currency filter is applied.
    /// </summary>
    private Task OnOfferCancelResponse(OfferCancelResponse response)
    {
        Model.Remove(response.OfferSequence);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Handlers are detached before the model is cleared, so no event writes into it afterwards.
    /// Model ends as null; a later GetAll rebuilds it and subscribes again.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        Unsubscribe();
        Model?.Clear();
        Model = null;

        return ValueTask.CompletedTask;
    }
}
