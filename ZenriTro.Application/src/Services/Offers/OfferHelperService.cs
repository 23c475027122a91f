/*
 * Icons reach the cache in two ways. UpdateIcons and UpdateIconDtos fetch missing keys from the
 * coin icon service in a single request. ToDto fills any key still missing with a pixelated circle
 * generated from the issuer and stores that too. Callers should warm the cache before calling
 * ToDto, because once a generated icon is stored, later updates treat the key as cached and never
 * fetch a real one. The cache lasts as long as this service instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Offers;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Images.Ex.Services;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Offers;

/// <summary>
/// Keeps an in-memory cache of currency icons keyed "issuer-code" and turns ledger offers into
/// DTOs.
/// </summary>
public class OfferHelperService : IOfferHelperService
{
    private readonly ICoinIconsService _tokenIconApiService;
    private readonly ImageService _imageService;

    private Dictionary<string, IconDto> icons = new();
    
    public OfferHelperService(ICoinIconsService tokenIconApiService, ImageService imageService)
    {
        _tokenIconApiService = tokenIconApiService;
        _imageService = imageService;
    }

    public async Task UpdateIconDtos(IEnumerable<CurrencyBaseInfoDto> currencies)
    {
        try
        {
            // Keys already in the cache are skipped; when every key is cached, no request is made.
            var uncachedKeys = currencies.Select(x => $"{x.Issuer}-{x.Name}").Where(c => !icons.ContainsKey(c)).ToArray();
            if (uncachedKeys.Length == 0)
            {
                return;
            }

            var request = new GetCoinIconsRequest()
            {
                Names = uncachedKeys
            };

            // If the fetch fails, or the response repeats a name and makes ToDictionary throw, the
            // exception is only written to the console and the cache is left unchanged; ToDto
            // later generates icons for those keys.
            var receivedIcons = (await _tokenIconApiService.GetByNames(request, CancellationToken.None)).ToDictionary(x => x.Name);
        

            foreach (var (key, value) in receivedIcons)
            {
                // TryAdd keeps any entry that is already present, such as one ToDto stored while
                // the request was pending.
                this.icons.TryAdd(key, value);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    public async Task UpdateIcons(IEnumerable<LOOffer> loOffers)
    {
        var currencies = loOffers.SelectMany(c =>
        {
            var list = new List<CurrencyBaseInfoDto>();

            // Sides without an issuer are not requested; ToDto gives them a generated icon.
            if (c.TakerGets.Issuer != null)
            {
                list.Add(new CurrencyBaseInfoDto(c.TakerGets.Issuer, c.TakerGets.CurrencyCode));
            }
            
            if (c.TakerPays.Issuer != null)
            {
                list.Add(new CurrencyBaseInfoDto(c.TakerPays.Issuer, c.TakerPays.CurrencyCode));
            }
            
            return list;
        }).Distinct();
        await UpdateIconDtos(currencies);
    }

    public XrpCurrencyDto ToDto(Currency currency)
    {
        var key = $"{currency.Issuer}-{currency.CurrencyCode}";
        string icon;
        if (icons.TryGetValue(key, out var iconDto))
        {
            icon = iconDto.Base64;
        }
        else
        {
            // The generated icon is 25 in size and derived from the issuer. It is stored under the
            // same key so that later conversions reuse it.
            icon = _imageService.GeneratePixelatedCircleBase64String(currency.Issuer, 25);
            icons.TryAdd(key, new IconDto()
            {
                Base64 = icon,
                Name = key,
            });
        }
        
        return new XrpCurrencyDto
        {
            CurrencyCode = currency.CurrencyCode,
            Name = currency.CurrencyValidName,
            Issuer = currency.Issuer,
            Balance = currency.GetValue()!.Value,
            Icon = icon
        };
    }

    public OfferDetailsDto ToDto(LOOffer entry)
    {
        var takerPays = ToDto(entry.TakerPays);
        var takerGets = ToDto(entry.TakerGets);
        
        return new OfferDetailsDto
        {
            Expiration = entry.Expiration,
            Flags = entry.Flags,
            Quality = takerPays.Balance / takerGets.Balance,
            Sequence = entry.Sequence,
            TakerPays = takerPays,
            TakerGets = takerGets
        };
    }
}
