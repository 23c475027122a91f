/*
 * Serves trust line data for the current wallet and for a searchable token catalogue.
 * GetAllForCurrentAccountAsync loads the wallet's lines once through GetTrustlineData and maps
 * them, with icons, into one ObservableCollection. It then subscribes to the XRPL client so that
 * reconnects reload the collection and ripple-state events add, update or remove rows in place;
 * DisposeAsync removes those handlers. GetAllAsync pages the remote catalogue, leaving out XRP
 * rows and keeping a running count of them in _droppedRows across calls for the same query. Rows
 * are matched by issuer and currency name.
 */
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Trustline;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Images.Ex.Services;
using Wallet.Storage.Storage;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using WalletContentService.Api.Requests.Base;
using ZenriTro.Application.Services.Wallet;
using XRPL_Helper.Extensions;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Domain.Repositories;

namespace ZenriTro.Application.Services.Trustlines;

internal class TrustlineService : ITrustlineService, IAsyncDisposable
{
    private readonly IWalletsService _walletsService;
    private readonly ImageService _imageService;
    private readonly ISystemService _systemService;
    private readonly IXrplClientService _xrplService;
    private readonly ILocalStorageService _storage;
    private readonly IWalletRepository _walletRepo;

    private readonly ITrustlinesService _trustlinesApiService;
    private readonly ICoinIconsService _tokenIconApiService;

    private readonly ILogger<TrustlineService> _logger;

    /// <summary>
    /// _items stays null until the first successful load. Every event handler assumes it is set,
    /// which holds because Subscribe runs after Update.
    /// </summary>
    private ObservableCollection<TrustlineItemDto> _items;
    /// <summary>
    /// Classic address of the wallet whose lines are shown. It is set by SetCurrentWallet and read
    /// by Update and by the issuer check in OnRippleStateChanged.
    /// </summary>
    private string currentWallet;

    public TrustlineService(
        IWalletsService walletsService,
        ImageService imageService,
        ISystemService systemService,
        IXrplClientService xrplService,
        ILocalStorageService storage, 
        IWalletRepository walletRepo, 
        ITrustlinesService trustlinesApiService, 
        ICoinIconsService tokenIconApiService, ILogger<TrustlineService> logger)
    {
        _walletsService = walletsService;
        _imageService = imageService;
        _systemService = systemService;
        _xrplService = xrplService;
        _storage = storage;
        _walletRepo = walletRepo;
        _trustlinesApiService = trustlinesApiService;
        _tokenIconApiService = tokenIconApiService;
        _logger = logger;
    }

    public async Task<ObservableCollection<TrustlineItemDto>> GetAllForCurrentAccountAsync()
    {
        // The first call resolves the wallet, loads the lines and subscribes; later calls return
        // the same collection. With no stored wallet, a fresh empty collection is returned and
        // _items stays null, so the next call tries again.
        if (_items == null)
        {
            var ok = await SetCurrentWallet(reload: false);
            if (!ok)
            {
                return new ObservableCollection<TrustlineItemDto>();
            }
            
            // Update must come before Subscribe so that _items exists before any ledger event
            // handler touches it.
            await Update();
            await Subscribe();
        }

        return _items;
    }

    /// <summary>
    /// XRP rows dropped so far for the current query; the caller counts only the rows it gets.
    /// </summary>
    private int _droppedRows;

    public async Task<List<TrustlineImportItemDto>> GetAllAsync(string query, int skip, int take)
    {
        // The page moves skip on by the rows it receives, so the XRP rows dropped here are added
        // back to the server offset, and a page is filled up to take unless the catalogue ends.
        if (skip == 0)
        {
            // The first page of a query, at skip 0, resets the count, so pages must be requested
            // in order from the start.
            _droppedRows = 0;
        }

        var result = new List<TrustlineImportItemDto>();
        // For example, with skip 0 and take 10, suppose the first request returns 10 rows, one of
        // them XRP. Nine are kept and _droppedRows becomes 1, so the next request asks for Skip
        // 10, Take 1. A following page at skip 10 then asks the server for offset 11.
        while (result.Count < take)
        {
            var request = new GetTrustlinesRequest
            {
                Query = query,
                Skip = skip + _droppedRows + result.Count,
                Take = take - result.Count
            };

            var response = await _trustlinesApiService.GetAsync(request, CancellationToken.None);
            var data = response.Data.ToList();
            var rows = data.Where(x => x.Name != "XRP").ToList();
            _droppedRows += data.Count - rows.Count;
            result.AddRange(rows.Select(x => ToDto(x)));

            // A batch shorter than requested means the catalogue has ended, so the page may hold
            // fewer than take rows. A full batch that was all XRP just loops again.
            if (data.Count < request.Take)
            {
                break;
            }
        }

        return result;
    }

    public async Task<List<TrustlineItemDto>> GetAllByAccountAsync(string account)
    {
        // Reads any account's lines without touching _items or the subscriptions.
        var data = await GetTrustlineData(account);
        return data.Trustlines
            .Select(x => MapFromTrustLine(x, data.Icons))
            .ToList();
    }

    public async ValueTask DisposeAsync()
    {
        await Unsubscribe();
    }

    private Task Subscribe()
    {
        // Each += here must be matched by the -= in Unsubscribe, or the handlers would keep firing
        // after disposal.
        _xrplService.OnConnected += Update;
        _xrplService.AccountNotifier.OnRippleState += OnRippleStateChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine += OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine += OnTrustDelete;
        return Task.CompletedTask;
    }

    private Task Unsubscribe()
    {
        _xrplService.OnConnected -= Update;
        _xrplService.AccountNotifier.OnRippleState -= OnRippleStateChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine -= OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine -= OnTrustDelete;
        return Task.CompletedTask;
    }

    private async Task Update()
    {
        // Relies on currentWallet having been set by SetCurrentWallet.
        var data = await GetTrustlineData(currentWallet);

        var trustlines = new List<TrustlineItemDto>();
        foreach (var receivedLine in data.Trustlines)
        {
            var dto = MapFromTrustLine(receivedLine, data.Icons);
            trustlines.Add(dto);
        }

        // A reload after a reconnect refills the same collection, so anyone holding it keeps
        // seeing later changes.
        if (_items == null)
        {
            _items = new(trustlines);
            return;
        }

        _items.Clear();
        foreach (var item in trustlines)
        {
            _items.Add(item);
        }
    }

    private TrustlineItemDto MapFromTrustLine(TrustLine trustline, Dictionary<string, IconDto> icons)
    {
        var balance = Math.Abs(trustline.BalanceAsNumber);
        // The lookup key is Account-Currency with the raw currency code, the same form
        // GetTrustlineData requests. A miss falls back to an image generated from the issuer.
        var icon = icons.TryGetValue($"{trustline.Account}-{trustline.Currency}", out var iconDto)
            ? iconDto.Base64
            : _imageService.GeneratePixelatedCircleBase64String(trustline.Account, 25, 3);
        return new TrustlineItemDto
        {
            Balance = balance,
            Icon = icon,
            Issuer = trustline.Account,
            Name = trustline.CurrencyValidName,
            CurrencyCode = trustline.Currency,
            Limit = trustline.LimitAsNumber,
            LimitPeer = trustline.LimitPeer,
            NoRipple = trustline.NoRipple!.Value,
            NoRipplePeer = trustline.NoRipplePeer,
            QualityIn = trustline.QualityIn,
            QualityOut = trustline.QualityOut,
        };
    }

    private TrustlineItemDto MapFromRippleState(
        LORippleState loState)
    {
        var issuer = loState.GetIssuer();
        var higherLimit = loState.GetIssuerLimit();
        var lowLimit = loState.GetAccountLimit();

        // HighReserve decides which side the account is taken to be on. When it is set, the
        // account's own NoRipple is HighNoRipple and the peer's is LowNoRipple; otherwise the two
        // are swapped.
        var peerFlag = loState.Flags.HasFlag(RippleStateFlags.HighReserve)
            ? loState.Flags.HasFlag(RippleStateFlags.LowNoRipple)
            : loState.Flags.HasFlag(RippleStateFlags.HighNoRipple);

        var selfFlag = loState.Flags.HasFlag(RippleStateFlags.HighReserve)
            ? loState.Flags.HasFlag(RippleStateFlags.HighNoRipple)
            : loState.Flags.HasFlag(RippleStateFlags.LowNoRipple);

        // Ripple-state rows get a generated issuer icon rather than a fetched one, and QualityIn
        // and QualityOut are set to 0.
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

    private async Task OnTrustDelete(LORippleState state)
    {
        // An event for a line not in the list is ignored. Removing from the ObservableCollection
        // raises its change notification.
        var current = GetCurrentLine(state);
        if (current is not null)
        {
            _items.Remove(current);
        }
    }

    private async Task OnAddNewTrustLine(LORippleState state)
    {
        var current = GetCurrentLine(state);
        // A line that is already listed is kept rather than replaced, and HasChangedAsync runs on
        // the row either way.
        if (current is null)
        {
            current = MapFromRippleState(state);
            _items.Add(current);
        }

        await current.HasChangedAsync();
    }

    private async Task OnRippleStateChanged(LORippleState state)
    {
        if (state.GetIssuer() == currentWallet)
        {
            // We are not interested in events where we are the issuers of the trustline.
            return;
        }

        var currentLine = GetCurrentLine(state);
        var receivedLine = MapFromRippleState(state);
        // Only the balance, flags and limits are copied onto the existing row, so its icon, name,
        // issuer and quality values are kept. A line not yet listed is appended as a new row.
        if (currentLine is not null)
        {
            currentLine.Balance = receivedLine.Balance;
            currentLine.NoRipple = receivedLine.NoRipple;
            currentLine.NoRipplePeer = receivedLine.NoRipplePeer;
            currentLine.Limit= receivedLine.Limit;
            currentLine.LimitPeer = receivedLine.LimitPeer;
            await currentLine.HasChangedAsync();
        }
        else
        {
            _items.Add(receivedLine);
        }
    }

    private TrustlineItemDto? GetCurrentLine(LORippleState state)
    {
        var issuer = state.GetIssuer();
        
        // A linear search in which the first row with the same issuer and CurrencyValidName wins,
        // so Name must hold CurrencyValidName for a match to succeed.
        return _items.FirstOrDefault(c =>
            c.Issuer == issuer &&
            c.Name == state.Balance.CurrencyValidName);
    }

    private async Task<(List<TrustLine> Trustlines, Dictionary<string, IconDto> Icons)> GetTrustlineData(string account)
    {
        // Without includePeer only lines whose peer limit is zero are listed: the account's own
        // trust lines toward their issuers.
        List<TrustLine>? receivedLines = await _xrplService.AllAccountLines(account, includePeer: false);
        // An account with no lines skips the icon service entirely.
        if (receivedLines.Count == 0)
        {
            return (receivedLines, new Dictionary<string, IconDto>());
        }

        try
        {
            var request = new GetCoinIconsRequest { Names = receivedLines.Select(x => $"{x.Account}-{x.Currency}").ToArray() };
            // ToDictionary throws on duplicate icon Names. That, like any failure of the call, is
            // logged, and the lines are returned with an empty icon map.
            var tokenIcons = (await _tokenIconApiService.GetByNames(request, CancellationToken.None))
                .ToDictionary(x => x.Name);

            return (receivedLines, tokenIcons);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Couldn't load icons");
        }
        
        return (receivedLines, new Dictionary<string, IconDto>());
    }
    
    private async ValueTask<bool> SetCurrentWallet(bool reload)
    {
        // With reload false, an address that is already known is reused without reading storage.
        if (!reload && !string.IsNullOrWhiteSpace(currentWallet))
        {
            return true;
        }

        var walletId = await _storage.GetAsync(LocalStorageKeys.WalletId);
        if (string.IsNullOrWhiteSpace(walletId))
        {
            return false;
        }

        // The stored id is parsed with Convert.ToInt32, and the wallet's classic address becomes
        // the account whose lines are loaded.
        var wallet = await _walletRepo.FirstOrDefaultAsync(x => x.Id == Convert.ToInt32(walletId));
        currentWallet = wallet.ClassicAddress;
        return true;
    }
    
    private TrustlineImportItemDto ToDto(TrustlineDto item)
    {
        // A blank Image falls back to a pixelated circle generated from the issuer.
        return new TrustlineImportItemDto
        {
            Icon = string.IsNullOrWhiteSpace(item.Image)
                ? _imageService.GeneratePixelatedCircleBase64String(item.Issuer, 25, 3)
                : item.Image,
            Issuer = item.Issuer,
            Token = item.Token,
            Balance = item.Amount,
            Name = item.Name,
            Holders = item.Holders,
            Trustlines = item.Trustlines,
            Domain = item.Domain,
            Twitter = item.Twitter,
            Verified = item.Verified,
            Kyc = item.Kyc,
            CreateDate = item.CreateDate,
        };
    }
}
