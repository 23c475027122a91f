/*
 * Keeps a generic list of trust line rows in step with ledger events. Each row is a new T filled
 * by _mapper from a TrustlineItemDto, and _itemKeys maps an (issuer, currency name) key to that
 * row so that events can find it. The ripple-state handlers create, remap or remove rows, and the
 * XRP row is pinned at the front. Most paths end with _model.HasChangedAsync so that observers
 * refresh.
 */
using ZenriTro.Application.Dtos.Trustline;
using Microsoft.Extensions.Logging;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using XRPL_Helper.Extensions;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Requests;

namespace ZenriTro.Application.Services.Trustlines;

internal sealed partial class ObservableTrustlineService<T> : IObservableTrustlineService, IDisposable where T : class, new()
{
    private async Task<Dictionary<string, IconDto>> GetIcons(
        string[] names,
        CancellationToken cancellationToken)
    {
        // Any failure of the icon call is logged and gives an empty dictionary, so callers fall
        // back to generated images. This includes ToDictionary throwing when two icons share a
        // Name.
        try
        {
            var request = new GetCoinIconsRequest { Names = names };
            return (await _tokenIconApiService.GetByNames(request, cancellationToken))
                .ToDictionary(x => x.Name);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Couldn't load trustline icons");
        }

        return new Dictionary<string, IconDto>();
    }

    private async Task OnTrustDelete(LORippleState state)
    {
        var key = BuildKey(state);
        // The key is removed from both _itemKeys and _model.Items together so the two stay in
        // step, and an unknown key is ignored.
        if (_itemKeys.TryGetValue(key, out var item))
        {
            _itemKeys.Remove(key);
            _model.Items.Remove(item);
        }
    }

    private async Task OnAddNewTrustLine(LORippleState state)
    {
        var key = BuildKey(state);
        // A line that is already tracked is left as it is, so a repeated add event creates no
        // duplicate row.
        if (!_itemKeys.TryGetValue(key, out var item))
        {
            item = new T();
            _mapper(item, MapFromRippleState(state));
            _itemKeys.Add(key, item);
            _model.Items.Add(item);
        }

        await _model.HasChangedAsync();
    }

    private async Task OnRippleStateChanged(LORippleState state)
    {
        var key = BuildKey(state);
        // Events for lines where this account is the issuer are ignored, so only lines the account
        // holds appear.
        if (state.GetIssuer() == _account)
        {
            return;
        }
        
        var currentLine = GetCurrentLine(state);
        var receivedLine = MapFromRippleState(state);
        // A known key is remapped in place on the same T instance. An unknown key gets a new row,
        // registered in _itemKeys before it reaches the model.
        if (_itemKeys.TryGetValue(key, out var item))
        {
            _mapper(item, receivedLine);
        }
        else
        {
            var newToken = new T();
            _mapper(newToken, receivedLine);
            _itemKeys.Add(key, newToken);
            _model.AddAsync(newToken);
        }

        await _model.HasChangedAsync();
    }

    private (string, string) BuildKey(LORippleState loState)
    {
        // Both BuildKey overloads must give the same (issuer, currency name) pair for one line, or
        // an event would add a second row.
        return (loState.GetIssuer(),
            loState.Balance.CurrencyValidName
        );
    }

    private (string, string) BuildKey(TrustLine trustline)
    {
        return (trustline.Account,
            trustline.CurrencyValidName
        );
    }

    private TrustlineItemDto MapFromRippleState(
        LORippleState loState)
    {
        var issuer = loState.GetIssuer();
        var higherLimit = loState.GetIssuerLimit();
        var lowLimit = loState.GetAccountLimit();

        // HighReserve decides which side the account is taken to be on. When it is set, the
        // account's own NoRipple comes from HighNoRipple and the peer's from LowNoRipple;
        // otherwise the two are swapped.
        var peerFlag = loState.Flags.HasFlag(RippleStateFlags.HighReserve)
            ? loState.Flags.HasFlag(RippleStateFlags.LowNoRipple)
            : loState.Flags.HasFlag(RippleStateFlags.HighNoRipple);

        var selfFlag = loState.Flags.HasFlag(RippleStateFlags.HighReserve)
            ? loState.Flags.HasFlag(RippleStateFlags.HighNoRipple)
            : loState.Flags.HasFlag(RippleStateFlags.LowNoRipple);

        // Ripple-state rows get an icon generated from the issuer and zero quality values, and the
        // balance is made positive with Math.Abs.
        return new TrustlineItemDto
        {
            Icon = _imageService.GeneratePixelatedCircleBase64StringImageSource(issuer, 25, 3),
            Balance = Math.Abs(loState.Balance.ValueAsNumber),
            Issuer = issuer,
            Name = loState.Balance.CurrencyValidName,
            CurrencyCode = loState.Balance.CurrencyCode,
            Limit = (double)lowLimit.ValueAsNumber,
            LimitPeer = higherLimit.Value,
            NoRipple = selfFlag,
            NoRipplePeer = peerFlag,
            QualityIn = 0,
            QualityOut = 0,
        };
    }

    /// <summary>
    /// Puts an XRP row with the spendable balance first in the list, or refreshes the one there.
    /// </summary>
    private async Task AddXrpBalanceAsync()
    {
        var dto = new TrustlineItemDto
        {
            Balance = await _walletsService.GetAccountXrpBalanceAsync(_account),
            Icon = _imageService.GeneratePixelatedCircleBase64String(null, 25),
            Name = "XRP",
            CurrencyCode = "XRP",
        };

        // The row is created and inserted at index 0 only once; later calls remap the same
        // instance, so the XRP row keeps its place.
        if (_xrpItem == null)
        {
            _xrpItem = new T();
            _model.Items.Insert(0, _xrpItem);
        }

        _mapper(_xrpItem, dto);
        await _model.HasChangedAsync();
    }

    private T MapFromTrustLine(
        TrustLine trustLine,
        Dictionary<string, IconDto> icons)
    {
        // Icons are keyed as Account-Currency with the raw currency code; for example, issuer rAbc
        // with USD looks up rAbc-USD. A miss falls back to a circle generated for the issuer.
        var icon = icons.TryGetValue($"{trustLine.Account}-{trustLine.Currency}", out var iconDto)
            ? iconDto.Base64
            : _imageService.GeneratePixelatedCircleBase64String(trustLine.Account, 25, 3);
        
        var dto = new TrustlineItemDto
        {
            Balance = Math.Abs(trustLine.BalanceAsNumber),
            Icon = icon,
            Issuer = trustLine.Account,
            Name = trustLine.CurrencyValidName,
            CurrencyCode = trustLine.Currency,
            Limit = trustLine.LimitAsNumber,
            LimitPeer = trustLine.LimitPeer,
            NoRipple = trustLine.NoRipple!.Value,
            NoRipplePeer = trustLine.NoRipplePeer,
            QualityIn = trustLine.QualityIn,
            QualityOut = trustLine.QualityOut,
        };

        var result = new T();
        _mapper(result, dto);
        return result;
    }
}
