/*
 * Builds and holds the current wallet's token portfolio as an observable collection. The first
 * successful GetAll reads the stored wallet id, loads that wallet's classic address, fills the
 * collection from the account's trust lines plus fetched icons, and attaches handlers; later calls
 * return the same collection. The handlers keep it current: a reconnect reloads everything, while
 * trust line additions, removals and ripple state changes edit single items matched by issuer and
 * readable name. GetByIdAsync and GetTokenInfoAsync are separate lookups that do not touch the
 * collection. DisposeAsync detaches the handlers only if the collection was built.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Portfolio;
using ZenriTro.Application.Dtos.Tokens;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Domain.Repositories;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Images.Ex.Services;
using Wallet.Storage.Storage;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Portfolio;

internal class PortfolioService : IPortfolioService, IAsyncDisposable
{
    private readonly ISystemService _systemService;
    private readonly IXrplClientService _xrplService;
    private readonly ILocalStorageService _storage;
    private readonly IWalletRepository _walletRepo;
    private readonly ImageService _imageService;
    private readonly ITrustlinesService _trustlinesApiService;
    private readonly ICoinIconsService _tokenIconApiService;
    /// <summary>
    /// Null until the first successful GetAll. Once built, the same instance is kept through
    /// reloads.
    /// </summary>
    private ObservableCollection<PortfolioItemDto> _items;
    /// <summary>
    /// Captured once, when GetAll first builds the collection, and not refreshed afterwards.
    /// Reloads keep using this account even if the stored wallet id changes.
    /// </summary>
    private string currentWallet;

    public PortfolioService(ISystemService systemService, IXrplClientService xrplService, ILocalStorageService storage, IWalletRepository walletRepo, ImageService imageService, ITrustlinesService trustlinesApiService, ICoinIconsService tokenIconApiService)
    {
        _systemService = systemService;
        _xrplService = xrplService;
        _storage = storage;
        _walletRepo = walletRepo;
        _imageService = imageService;
        _trustlinesApiService = trustlinesApiService;
        _tokenIconApiService = tokenIconApiService;
    }

    public async Task<ObservableCollection<PortfolioItemDto>> GetAll()
    {
        if (_items == null)
        {
            var walletId = await _storage.GetAsync(LocalStorageKeys.WalletId);
            if (string.IsNullOrWhiteSpace(walletId))
            {
                // The empty collection is returned but not stored, so the next call tries to load
                // again.
                return new ObservableCollection<PortfolioItemDto>();
            }

            var wallet = await _walletRepo.FirstOrDefaultAsync(x => x.Id == Convert.ToInt32(walletId));
            currentWallet = wallet.ClassicAddress;
            // Loading comes before subscribing, so the trust line handlers always find a
            // collection to edit.
            await Update();
            await Subscribe();
        }

        return _items;
    }

    public async Task<PortfolioItemDto> GetByIdAsync(string issuer, string currencyCode)
    {
        var walletId = await _storage.GetAsync(LocalStorageKeys.WalletId);
        var wallet = await _walletRepo.FirstOrDefaultAsync(x => x.Id == Convert.ToInt32(walletId));
        // XRP is recognised when the issuer is blank and the code is "XRP" in any letter case. Its
        // balance comes from account info, and its icon is generated from a null issuer.
        if (string.IsNullOrWhiteSpace(issuer) && "XRP".Equals(currencyCode, StringComparison.InvariantCultureIgnoreCase))
        {
            var xrpInfo = await _xrplService.AccountInfo(new(wallet.ClassicAddress));
            return new PortfolioItemDto
            {
                Balance = xrpInfo.AccountData.Balance.ValueAsXrp!.Value,
                Icon = _imageService.GeneratePixelatedCircleBase64String(null, 25),
                Issuer = string.Empty,
                Token = "XRP",
                Name = "XRP",
                Direction = null,
                Change = null,
                Price = null
            };
        }

        // Any other token is read from its ripple state and mapped without an icon.
        var token = await _xrplService.AccountTokenState(wallet.ClassicAddress, issuer, currencyCode);
        return MapFromRippleState(token);
    }

    public async Task<TokenInfoDto> GetTokenInfoAsync(string token)
    {
        var request = new GetTrustlineByFullNameRequest()
        {
            FullName = token
        };

        var trustline = await _trustlinesApiService.GetByFullNameAsync(request, CancellationToken.None);
        if (trustline == null)
        {
            // A trust line that cannot be found surfaces as a plain Exception carrying the
            // requested name.
            throw new Exception($"Token not found. Name: {token}");
        }

        return ToDto(trustline);
    }

    public async ValueTask DisposeAsync()
    {
        // Subscribe only runs after the collection exists, so an unbuilt collection means there is
        // nothing to detach.
        if (_items != null)
        {
            await Unsubscribe();
        }
    }

    /// <summary>
    /// Each call adds another copy of every handler, and each Unsubscribe call removes one copy.
    /// </summary>
    public Task Subscribe()
    {
        _xrplService.OnConnected += Update;
        _xrplService.AccountNotifier.OnRippleState += OnRippleStateChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine += OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine += OnTrustDelete;
        return Task.CompletedTask;
    }

    public Task Unsubscribe()
    {
        _xrplService.OnConnected -= Update;
        _xrplService.AccountNotifier.OnRippleState -= OnRippleStateChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine -= OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine -= OnTrustDelete;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs both on first load and on every reconnect, always for currentWallet.
    /// </summary>
    private async Task Update()
    {
        var trustlineData = await GetTrustlineData(currentWallet);

        var mappedTrustlines = new List<PortfolioItemDto>();
        foreach (var trustline in trustlineData.trustlines)
        {
            var dto = MapFromTrustLine(trustline, trustlineData.icons);
            mappedTrustlines.Add(dto);
        }

        // A reload after a reconnect refills the same collection, so anything holding it keeps
        // seeing later changes.
        if (_items == null)
        {
            _items = new ObservableCollection<PortfolioItemDto>(mappedTrustlines);
            return;
        }

        // The existing collection is cleared and refilled rather than replaced, so holders of the
        // reference see the reload.
        _items.Clear();
        foreach (var item in mappedTrustlines)
        {
            _items.Add(item);
        }
    }

    /// <summary>
    /// When no item matches, the event is ignored.
    /// </summary>
    private async Task OnTrustDelete(global::Wallet.Ex.XRPL.Models.Ledger.LORippleState state)
    {
        var item = GetCurrentLine(state);
        if (item != null)
        {
            _items.Remove(item);
        }
    }

    /// <summary>
    /// The item is added only when it is missing, and HasChangedAsync is called on the new or
    /// existing item alike.
    /// </summary>
    private async Task OnAddNewTrustLine(global::Wallet.Ex.XRPL.Models.Ledger.LORippleState state)
    {
        var item = GetCurrentLine(state);
        if (item == null)
        {
            item = MapFromRippleState(state);
            _items.Add(item);
        }

        await item.HasChangedAsync();
    }

    private async Task OnRippleStateChanged(global::Wallet.Ex.XRPL.Models.Ledger.LORippleState state)
    {
        // Ripple states whose issuer, as GetIssuer reads it, is the current wallet are ignored.
        if (TrustlineExtensions.GetIssuer(state) == currentWallet)
        {
            return;
        }

        var item = GetCurrentLine(state);
        var mapped = MapFromRippleState(state);
        if (item != null)
        {
            // Only Balance is copied onto the existing item; its icon and other fields stay as
            // loaded.
            item.Balance = mapped.Balance;
            await item.HasChangedAsync();
        }
        else
        {
            // Items added here keep a null Icon, unlike items loaded by Update.
            _items.Add(mapped);
        }
    }

    private PortfolioItemDto GetCurrentLine(global::Wallet.Ex.XRPL.Models.Ledger.LORippleState state)
    {
        var issuer = TrustlineExtensions.GetIssuer(state);
        // Lines are matched on issuer and readable currency name, not on the raw code, and the
        // first match wins.
        return _items.FirstOrDefault(c => c.Issuer == issuer && c.Name == state.Balance.CurrencyValidName);
    }

    private PortfolioItemDto MapFromTrustLine(TrustLine trustline, Dictionary<string, IconDto> icons)
    {
        return new PortfolioItemDto()
        {
            Balance = Math.Abs(trustline.BalanceAsNumber),
            Icon = icons.TryGetValue(trustline.Account + '-' + trustline.Currency, out var dto) ? dto.Base64 : _imageService.GeneratePixelatedCircleBase64String(trustline.Account, 25),
            Issuer = trustline.Account,
            Token = trustline.Currency,
            Name = trustline.CurrencyValidName,
            Direction = null,
            Change = null,
            Price = null
        };
    }

    private static PortfolioItemDto MapFromRippleState(global::Wallet.Ex.XRPL.Models.Ledger.LORippleState loState)
    {
        var issuer = TrustlineExtensions.GetIssuer(loState);
        return new PortfolioItemDto()
        {
            Balance = Math.Abs(loState.Balance.ValueAsNumber),
            Change = null,
            Direction = null,
            Icon = null,
            Issuer = issuer,
            Token = loState.Balance.CurrencyCode,
            Name = loState.Balance.CurrencyValidName,
            Price = null,
        };
    }

    private TokenInfoDto ToDto(TrustlineDto trustline)
    {
        return new TokenInfoDto
        {
            Icon = string.IsNullOrWhiteSpace(trustline.Image) ? _imageService.GeneratePixelatedCircleBase64String(trustline.Issuer, 25) : trustline.Image,
            Issuer = trustline.Issuer,
            Name = trustline.Name,
            NumberOfTokens = trustline.Amount,
            Holders = trustline.Holders,
            Trustlines = trustline.Trustlines,
            Kyc = trustline.Kyc
        };
    }

    private async Task<(List<TrustLine> trustlines, Dictionary<string, IconDto> icons)> GetTrustlineData(string account)
    {
        var receivedLines = await _xrplService.AllAccountLines(account);
        // With no lines, no icon request is made.
        if (receivedLines.Count == 0)
        {
            return (receivedLines, new());
        }

        var iconRequest = new GetCoinIconsRequest()
        {
            Names = receivedLines.Select(x => $"{x.Account}-{x.Currency}").ToArray()
        };

        try
        {
            // Any failure, including duplicate names in the response making ToDictionary throw,
            // falls back to an empty dictionary, so every line then gets a generated icon.
            var icons = (await _tokenIconApiService.GetByNames(iconRequest, CancellationToken.None)).ToDictionary(x => x.Name);
            return (receivedLines, icons);
        }
        catch (Exception ex)
        {
            return (receivedLines, new());
        }
    }
}
