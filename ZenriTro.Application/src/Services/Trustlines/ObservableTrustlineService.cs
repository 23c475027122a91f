/*
 * Keeps a caller-owned list model in step with one account's trust lines. BeginReceiveDataAsync
 * and every reconnect run Update, which loads all lines, maps each into a row of type T and either
 * replaces the listed row with the same (currency, issuer) key or queues the row to be added. The
 * constructor attaches the connection and account-notifier handlers, and Dispose detaches them.
 * _itemKeys is the shared index of listed rows that these paths read and write.
 */
#nullable disable
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Services.Tickets;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.XrplTransaction;
using Wallet.Images.Ex.Services;
using WalletContentService.Api.Interfaces;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Trustlines;

internal sealed partial class ObservableTrustlineService<T> : IObservableTrustlineService, IDisposable where T : class, new()
{
    private readonly IXrplClientService _xrplService;
    private readonly IWalletsService _walletsService;
    private readonly ICoinIconsService _tokenIconApiService;
    private readonly ImageService _imageService;
    private readonly ILogger<ObservableTicketService<T>> _logger;

    private readonly string _account;
    private readonly bool _includeXrp;

    /// <summary>
    /// Holds the row already in _model.Items for each (currency, issuer) pair; Update uses it to
    /// tell new lines from listed ones.
    /// </summary>
    private Dictionary<(string Currency, string Issuer), T> _itemKeys = new ();
    private T _xrpItem;
    
    private Action<T, TrustlineItemDto> _mapper;
    private TrustlineListDto<T> _model;
    private CancellationToken _cancellationToken;

    /// <summary>
    /// Handlers are attached at the end of construction, before any data is loaded, so a connection
    /// event can trigger Update even if BeginReceiveDataAsync is never called.
    /// </summary>
    public ObservableTrustlineService(IServiceProvider sp, string account, bool includeXrp,
        TrustlineListDto<T> model,
        Action<T, TrustlineItemDto> mapper,
        CancellationToken cancellationToken)
    {
        _xrplService = sp.GetRequiredService<IXrplClientService>();
        _walletsService = sp.GetRequiredService<IWalletsService>();
        _logger = sp.GetRequiredService<ILogger<ObservableTicketService<T>>>();
        _imageService = sp.GetRequiredService<ImageService>();
        _tokenIconApiService = sp.GetRequiredService<ICoinIconsService>();

        _account = account ?? throw new ArgumentNullException("account is required");
        _includeXrp = includeXrp;
        _model = model ?? throw  new ArgumentNullException("model is required");
        _mapper = mapper ?? throw new ArgumentNullException("mapper is required");
        _cancellationToken = cancellationToken;

        Subscribe();
    }

    public async Task BeginReceiveDataAsync()
    {
        await Update();
    }

    public void Dispose()
    {
        Unsubscribe();
    }
    
    private async Task Update()
    {
        if (_includeXrp)
        {
            AddXrpBalanceAsync();
        }
        
        // An empty result ends the update before any icons are requested or rows are added.
        var receivedLines = await _xrplService.AllAccountLines(_account, false, 100, _cancellationToken);
        
        if (receivedLines.Count == 0) return;
        
        // Icon keys join each line's Account and Currency with a dash, so "rAbc" and "USD" give
        // "rAbc-USD".
        var iconMap = await GetIcons(receivedLines.Select(x => x.Account + "-"+ x.Currency).ToArray(), _cancellationToken);
        
        List<T> itemList = [];
        
        foreach (var line in receivedLines)
        {
            var item = MapFromTrustLine(line, iconMap);
            var key = BuildKey(line);
            // A reconnect runs this again: a line already listed is replaced in place, so each
            // (currency, issuer) key keeps one row.
            if (_itemKeys.TryGetValue(key, out var listed))
            {
                // The index comes from the old row stored in _itemKeys, so that row must still be
                // in Items; replacing it keeps the row's position.
                _model.Items[_model.Items.IndexOf(listed)] = item;
            }
            else
            {
                itemList.Add(item);
            }
            _itemKeys[key] = item;
        }
        
        // Only lines not listed before are added, in one batch after the loop.
        await _model.AddRangeAsync(itemList);
    }
    
    //
    // SUBSCRIBE
    //
    private Task Subscribe()
    {
        // Because Update is also the reconnect handler, each reconnect reloads every line through
        // the replace-or-add path.
        _xrplService.OnConnected += Update;
        
        _xrplService.AccountNotifier.OnRippleState += OnRippleStateChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine += OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine += OnTrustDelete;

        return Task.CompletedTask;
    }

    private Task Unsubscribe()
    {
        // Removes the same handlers Subscribe added; otherwise the client service keeps invoking
        // this disposed instance.
        _xrplService.OnConnected -= Update;
        
        _xrplService.AccountNotifier.OnRippleState -= OnRippleStateChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine -= OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine -= OnTrustDelete;

        return Task.CompletedTask;
    }
    
    private T? GetCurrentLine(LORippleState state)
    {
        var issuer = state.GetIssuer();

        // Yields null when no row is listed for the state's (currency, issuer) key.
        return _itemKeys.TryGetValue(BuildKey(state), out var line) ? line : null;
    }
}
