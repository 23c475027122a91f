/*
 * Manages the locally stored XRP Ledger wallets and the one marked current. It builds folder trees
 * and DTOs from the wallet and folder repositories and adds, edits and deletes wallets. Key text
 * is encrypted on the way in and decrypted only when a signing wallet is rebuilt. The current
 * wallet's id and a serialized snapshot of its DTO live in local storage, while the live DTO is
 * held in a field: GetCurrentWalletAsync fills it, subscribes the account on the XRPL client and
 * starts a refresh of balance and ledger-object counts. Ledger notifications then adjust those
 * counts and the balance in place until a switch, a deletion of the current wallet or disposal
 * detaches the handlers.
 */
using System.Text.Json;
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Algorithm;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Wallet;
using static ZenriTro.Application.Helpers.Cryptography;
using ZenriTro.Application.Repository;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.Repositories;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Images.Ex.Services;
using Wallet.Storage.Storage;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using XRPL_Helper.Subscribe;
using AccountKeyType = ZenriTro.Domain.Enums.AccountKeyType;

namespace ZenriTro.Application.Services.Wallet;

using Wallet = ZenriTro.Domain.Entities.Wallet;

/// <summary>
/// DisposeAsync only detaches the handlers wired by Subscribe; repositories and storage are not
/// disposed here.
/// </summary>
internal sealed class WalletsService : IWalletsService, IAsyncDisposable
{
    private readonly ILocalStorageService _storage;
    private readonly IWalletFolderRepository _folderRepo;
    private readonly IWalletRepository _walletRepo;
    private readonly ISystemService _systemService;
    private readonly ImageService _imageService;
    private readonly IXrplClientService _xrplService;
    private readonly ICoinIconsService _tokenIconApiService;

    public WalletsService(
        ILocalStorageService storageService,
        IWalletFolderRepository folderRepo,
        IWalletRepository walletRepo,
        ISystemService systemService,
        ImageService imageService,
        IXrplClientService xrplService,
        ICoinIconsService tokenIconApiService)
    {
        _storage = storageService;
        _folderRepo = folderRepo;
        _walletRepo = walletRepo;
        _systemService = systemService;
        _imageService = imageService;
        _xrplService = xrplService;
        _tokenIconApiService = tokenIconApiService;
    }

    /// <summary>
    /// Groups wallets by FolderId and maps each group to a tree node. With includeEmptyFolders,
    /// every folder appears even without wallets, sorted by name, and wallets whose FolderId
    /// matches no folder go into one extra node. Without it, only groups that have wallets appear,
    /// and a group with an unknown folder becomes an Id -1, "Unknown" node sorted by name among the
    /// rest.
    /// </summary>
    public async Task<List<WalletFolderWithWalletDto>> GetTreeAsync(bool includeEmptyFolders)
    {
        // Every node marks the wallet whose Id equals this stored current id as active.
        var activeWalletId = await _storage.GetAsync<int>(LocalStorageKeys.WalletId);

        var folders = await _folderRepo.ToDictionaryAsync(x => x.Id);
        var wallets = await _walletRepo.GroupByAsync(x => x.FolderId);

        if (includeEmptyFolders)
        {
            var groups = wallets
                .Select(x => new { x.Key, Wallets = x.ToList() })
                .ToDictionary(x => x.Key);

            // Collects wallets from groups whose key is not a folder id; e.g. wallets in folder 7
            // when only folders 1 and 2 exist land here together with those of any other orphaned
            // folder id.
            var walletsWithoutFolder = wallets
                .Where(x => !folders.Select(y => y.Key).Contains(x.Key))
                .Select(x => x.ToList())
                .SelectMany(x => x)
                .ToList();

            var result = folders.Values
                .Select(x => ToTreeDto(x,
                    groups.TryGetValue(x.Id, out var group) ? group.Wallets : [],
                    activeWalletId))
                .OrderBy(x => x.Name)
                .AsEnumerable();

            // The orphan node is built only when such wallets exist, so an empty "Unknown" node
            // never appears; Union places it after the name-sorted folders instead of sorting it
            // in.
            if (walletsWithoutFolder.Count > 0)
                result = result.Union([ToTreeDto(null, walletsWithoutFolder, activeWalletId)]);

            return result.ToList();
        }

        return wallets
            .Select(x =>
            {
                // TryGetValue leaves folder null for an unknown key, which ToTreeDto turns into
                // the Id -1, "Unknown" node.
                folders.TryGetValue(x.Key, out var folder);
                return ToTreeDto(folder, x.ToList(), activeWalletId);
            })
            .OrderBy(x => x.Name)
            .ToList();
    }

    public async Task<WalletDto?> GetByIdAsync(int id)
    {
        var activeWalletId = await _storage.GetAsync<int>(LocalStorageKeys.WalletId);
        var wallet = await _walletRepo.FindByIdAsync(id);
        // A missing id yields null instead of throwing; IsActive compares against the stored
        // current id.
        return wallet is null ? null : ToDto(wallet, wallet.Id == activeWalletId);
    }

    public async Task<WalletDto?> GetByClassicAddressAsync(string classicAddress)
    {
        var activeWalletId = await _storage.GetAsync<int>(LocalStorageKeys.WalletId);
        // Matches by exact, case-sensitive string equality on the classic address.
        var wallet = await _walletRepo.FirstOrDefaultAsync(c => c.ClassicAddress == classicAddress);
        return wallet is null ? null : ToDto(wallet, wallet.Id == activeWalletId);
    }

    public async Task<List<WalletDto>> GetAllAsync()
    {
        var wallets = await _walletRepo.GetAllAsync();
        var activeWalletId = await _storage.GetAsync<int>(LocalStorageKeys.WalletId);
        return wallets.Select(x => ToDto(x, x.Id == activeWalletId)).ToList();
    }

    public async Task<Wallet> AddAsync(AddWalletCommand cmd)
    {
        // The classic address is the uniqueness key: a second wallet with the same address is
        // refused before anything is written.
        var existing = await _walletRepo.FirstOrDefaultAsync(x => x.ClassicAddress == cmd.ClassicAddress);
        if (existing is not null)
        {
            throw new Exception("Wallet already added");
        }
        // The avatar is derived from the address, and the key text is encrypted before the entity
        // reaches the repository. A null or empty key stays as it is, and the DTOs then mark the
        // wallet read-only.
        var wallet = new Wallet
        {
            Description = cmd.Description,
            ClassicAddress = cmd.ClassicAddress,
            FolderId = cmd.FolderId,
            Image =
                _imageService.GeneratePixelatedCircleBase64String(
                    cmd.ClassicAddress),
            Algorithm = cmd.Algorithm,
            KeyValue = EncryptKeyValue(cmd.KeyValue),
            KeyType = cmd.KeyType,
            DerivationPath = cmd.DerivationPath,
            DestinationTag = cmd.DestinationTag
        };

        await _walletRepo.AddAsync(wallet);
        return wallet;
    }

    public async Task<Wallet> UpdateAsync(EditWalletCommand cmd)
    {
        // Only description and folder change; address, key, algorithm and derivation path keep the
        // values set when the wallet was added.
        var entity = await _walletRepo.FindByIdAsync(cmd.Id);
        entity!.Description = cmd.Description;
        entity.FolderId = cmd.FolderId;

        await _walletRepo.UpdateAsync(entity);

        return entity;
    }

    public async Task DeleteAsync(int id)
    {
        var requested = await _walletRepo.FindByIdAsync(id);
        if (requested is null)
        {
            throw new Exception($"Account with id {id} not found");
        }

        // GetCurrentWalletIdAsync stores the first wallet's id when none is stored, and a wallet
        // exists here, so this comparison always gets a number.
        if (await GetCurrentWalletIdAsync() == requested.Id)
        {
            // Both keys are blanked when the removed wallet is the current one, so
            // GetCurrentWalletIdAsync falls back to the first stored wallet on its next call; the
            // in-memory wallet and its live subscriptions go with them, as on a switch.
            await _storage.SetAsync(LocalStorageKeys.WalletCache, string.Empty);
            await _storage.SetAsync(LocalStorageKeys.WalletId, string.Empty);
            await Unsubscribe();
            _currentWalletDto = null;
        }

        // The row is removed only after the storage keys and the in-memory DTO have been cleared.
        await _walletRepo.RemoveAsync(requested);
    }

    public Task<int> CountAsync() => _walletRepo.CountAsync();

    /// <summary>
    /// Stores the new id and drops the snapshot, so the next GetCurrentWalletAsync builds a fresh
    /// DTO for the new address. It also detaches the ledger handlers and clears the in-memory DTO;
    /// nothing is subscribed again until that next call.
    /// </summary>
    public async Task SetCurrentWalletIdAsync(int currentWalletId)
    {
        await _storage.SetAsync(LocalStorageKeys.WalletId, currentWalletId);
        await _storage.DelAsync(LocalStorageKeys.WalletCache);
        await Unsubscribe();
        _currentWalletDto = null;
    }

    /// <summary>
    /// When the stored id is blank or whitespace, falls back to the first wallet the repository
    /// returns and persists that choice, so later calls read it directly. Returns null only when no
    /// wallet exists. The stored text is parsed with Convert.ToInt32, so a non-numeric value throws
    /// FormatException.
    /// </summary>
    public async Task<int?> GetCurrentWalletIdAsync()
    {
        var storedId = await _storage.GetAsync(LocalStorageKeys.WalletId);
        if (string.IsNullOrWhiteSpace(storedId))
        {
            var wallet = await _walletRepo.FirstOrDefaultAsync();

            if (wallet is null)
            {
                return null;
            }

            await _storage.SetAsync(LocalStorageKeys.WalletId, wallet.Id);
            return wallet.Id;
        }

        return Convert.ToInt32(storedId);
    }

    public async Task<string?> GetCurrentWalletClassicAddress()
    {
        int? walletId = await GetCurrentWalletIdAsync();
        if (walletId is null)
        {
            return null;
        }

        // A stored id whose wallet no longer exists gives null here rather than an exception.
        var currentWallet = await _walletRepo.FirstOrDefaultAsync(x => x.Id == walletId);

        return currentWallet?.ClassicAddress;
    }

    /// <summary>
    /// Looks the wallet up by address and decrypts its key text just before handing it to the XRPL
    /// client; only Mnemonic also passes the stored derivation path.
    /// </summary>
    public async Task<XrplWallet> GetWalletByClassicAddress(string walletClassicAddress)
    {
        var wallet = await _walletRepo.FirstOrDefaultAsync(c => c.ClassicAddress == walletClassicAddress);

        // Each stored key type is rebuilt into a signing wallet by its own method; a read-only
        // wallet (None) has no key and throws.
        return wallet.KeyType switch
        {
            AccountKeyType.Seed => await _xrplService.WalletFromSeed(DecryptKeyValue(wallet.KeyValue), wallet.Algorithm),
            AccountKeyType.XummNumbers => await _xrplService.WalletFromXumm(DecryptKeyValue(wallet.KeyValue), wallet.Algorithm),
            AccountKeyType.Mnemonic =>
                await _xrplService.WalletFromMnemonic(DecryptKeyValue(wallet.KeyValue), wallet.DerivationPath, wallet.Algorithm),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Key text is stored encrypted under the wallets' key, which is open while the user is signed
    /// in; key text stored plain by an earlier version is read as it is.
    /// </summary>
    private const string EncryptedKeyPrefix = "enc:";

    /// <summary>
    /// Null or empty key text passes through unchanged, so read-only wallets stay keyless. Other
    /// text is encrypted and tagged with the prefix, which DecryptKeyValue uses to tell the two
    /// forms apart. AuthService.WalletKey must be set when this runs.
    /// </summary>
    private static string? EncryptKeyValue(string? value) =>
        string.IsNullOrEmpty(value) ? value : EncryptedKeyPrefix + Encrypt(value, AuthService.WalletKey!);

    /// <summary>
    /// Only the text after the prefix is passed to Decrypt, e.g. "enc:XYZ" decrypts "XYZ"; a value
    /// without the prefix is returned unchanged.
    /// </summary>
    private static string DecryptKeyValue(string value) =>
        value.StartsWith(EncryptedKeyPrefix) ? Decrypt(value[EncryptedKeyPrefix.Length..], AuthService.WalletKey!) : value;

    /// <summary>
    /// Loads fee info the first time either reserve is missing. Spendable XRP is the balance minus
    /// the base reserve and one owner reserve per owned object; e.g. balance 50, owner count 3,
    /// owner reserve 2 and base reserve 10 give 50 - (2*3 + 10) = 34. The result is negative when
    /// reserves exceed the balance.
    /// </summary>
    public async Task<decimal> GetAccountXrpBalanceAsync(string walletClassicAddress)
    {
        if (_xrplService.LineReserveFee is null || _xrplService.AccReserveFee is null)
            await _xrplService.InitFeeInfo();

        var accountInfo = await _xrplService.AccountInfo(new AccountInfoRequest(walletClassicAddress));

        decimal reserve = _xrplService.LineReserveFee!.ValueAsXrp!.Value * accountInfo.AccountData!.OwnerCount +
                          _xrplService.AccReserveFee!.ValueAsXrp!.Value;

        return accountInfo.AccountData.Balance.ValueAsXrp.Value - reserve;
    }

    /// <summary>
    /// In-memory current-wallet DTO shared by GetCurrentWalletAsync, the refresh and every ledger
    /// handler. It is null before the first GetCurrentWalletAsync and again after a switch or a
    /// deletion of the current wallet.
    /// </summary>
    private CurrentWalletDto? _currentWalletDto;

    public async Task<CurrentWalletDto> GetCurrentWalletAsync()
    {
        // The DTO is kept in memory for the life of this service; it is only dropped by
        // SetCurrentWalletIdAsync or by deleting the current wallet.
        if (_currentWalletDto is not null)
        {
            return _currentWalletDto;
        }

        int? walletId = await GetCurrentWalletIdAsync();

        var selectedWallet = await _walletRepo.FirstOrDefaultAsync(x => x.Id == Convert.ToInt32(walletId));

        var cache = await _storage.GetAsync<CurrentWalletDto>(LocalStorageKeys.WalletCache);

        bool hideBalance = await _systemService.GetHideBalanceFlagAsync();

        // The storage snapshot is reused only when it belongs to the selected wallet's address, so
        // a snapshot left by another wallet is ignored. ShowBalance is always re-read from the
        // system setting, not taken from the snapshot.
        if (cache != null && cache.Address.Equals(selectedWallet!.ClassicAddress))
        {
            _currentWalletDto = cache;
            _currentWalletDto.ShowBalance = !hideBalance;
        }
        else
        {
            var folder = await _folderRepo.FirstOrDefaultAsync(x => x.Id == selectedWallet!.FolderId);

            // A fresh DTO starts with no amounts and IsActive false, which
            // UpdateCurrentWalletAsync fills in from the ledger; IsReadOnly follows from blank key
            // text.
            _currentWalletDto = new CurrentWalletDto
            {
                ShowBalance = !hideBalance,
                Name = selectedWallet!.Description,
                FolderName = folder?.Name,
                Address = selectedWallet.ClassicAddress!,
                Amount = null,
                LockedAmount = null,
                IsReadOnly = string.IsNullOrWhiteSpace(selectedWallet!.KeyValue),
                IsActive = false
            };

            // Saved at once so that a later load finds a snapshot for this address, even before
            // the ledger refresh has finished.
            await _storage.SetAsync(LocalStorageKeys.WalletCache, JsonSerializer.Serialize(_currentWalletDto));
        }

        // Subscribes the address and wires the handlers, then starts the refresh without awaiting
        // it. The DTO is therefore returned at once, possibly still without amounts, and is filled
        // in when the refresh completes.
        _xrplService.SubscribeAccount(selectedWallet!.ClassicAddress);
        Subscribe();
        UpdateCurrentWalletAsync();

        return _currentWalletDto;
    }

    public Task<int> GetTotalWalletCount()
    {
        return _walletRepo.CountAsync();
    }

    public async ValueTask DisposeAsync()
    {
        await Unsubscribe();
    }

    /// <summary>
    /// Reads account info, sets balance and reserve, marks the wallet active and saves the
    /// snapshot, then counts the account's ledger objects per type. It also runs on every client
    /// connect through OnConnected, so the counts are rebuilt from the ledger rather than from the
    /// incremental updates.
    /// </summary>
    private async Task UpdateCurrentWalletAsync()
    {
        var accountInfo = await _xrplService.AccountInfo(new AccountInfoRequest(_currentWalletDto!.Address));
        await SetBalance(accountInfo.AccountData);
       
        _currentWalletDto.IsActive = true;
        
        await _currentWalletDto.HasChangedAsync();

        await _storage.SetAsync(LocalStorageKeys.WalletCache, JsonSerializer.Serialize(_currentWalletDto));

        var items = (await _xrplService.AllAccountObjects(_currentWalletDto.Address))
            .GroupBy(c => c.LedgerEntryType)
            .ToDictionary(c => c.Key, c =>
            {
                // NFT pages hold several tokens, so the count is tokens across all pages, not
                // pages: two pages of 32 and 5 tokens give 37.
                if (c.Key == LedgerEntryType.NfTokenPage)
                {
                    return c.Select(v => v as LONFTokenPage).Sum(v => v!.NFTokens.Count);
                }
                else if (c.Key == LedgerEntryType.RippleState)
                {
                    // A trust line counts only when this account holds its reserve, meaning the
                    // reserve flag is set on the side whose limit issuer is this address. Lines
                    // whose reserve sits with the counterparty are left out.
                    var counter = 0;

                    var currentWalletAddress = _currentWalletDto.Address;
                    foreach (var line in c.Select(v => v as LORippleState))
                    {
                        if (line!.Flags.HasFlag(RippleStateFlags.HighReserve)
                            && line.HighLimit.Issuer == currentWalletAddress)
                        {
                            counter++;
                        }
                        else if (line.Flags.HasFlag(RippleStateFlags.LowReserve)
                                 && line.LowLimit.Issuer == currentWalletAddress)
                        {
                            counter++;
                        }
                    }

                    return counter;
                }

                return c.Count();
            });

        // Types with a zero count are dropped and the rest ordered by EntryDto.OrderNumber; trust
        // lines and tickets are then put back with 0, so those two rows are present after every
        // refresh.
        _currentWalletDto.Items = items
            .Where(c => c.Value != 0)
            .Select(c => new EntryDto(c.Key, c.Value))
            .OrderBy(c => c.OrderNumber)
            .ToDictionary(c => c.Type, c => c);

        if (!_currentWalletDto.Items.ContainsKey(LedgerEntryType.RippleState))
            _currentWalletDto.Items.Add(LedgerEntryType.RippleState, new EntryDto(LedgerEntryType.RippleState, 0));

        if (!_currentWalletDto.Items.ContainsKey(LedgerEntryType.Ticket))
            _currentWalletDto.Items.Add(LedgerEntryType.Ticket, new EntryDto(LedgerEntryType.Ticket, 0));

        await _currentWalletDto.HasChangedAsync();
    }

    public async Task<XrplWallet?> Generate() => await _xrplService.WalletGenerate();


    /// <summary>
    /// Returns a new list each time, so callers can add or remove items without changing
    /// Data.Algorithms.
    /// </summary>
    public List<AlgorithmDto> GetAlgorithms() => Data.Algorithms.ToList();

    /// <summary>
    /// Accepts a classic address or an X-address; an X-address is converted, and its embedded tag
    /// is returned as DestinationTag. An invalid address skips the ledger lookup and still reports
    /// IsAccountNotFound true, because that flag starts true.
    /// </summary>
    public async Task<WalletTransferInfoDto> GetTransferInfoAsync(string address)
    {
        string classicAddress = String.Empty;
        uint? tag = null;
        bool isValid = false;
        bool isNotFound = true;
        bool noErrors = true;
        var message = String.Empty;

        if (await _xrplService.IsValidClassicAddress(address))
        {
            isValid = true;
            classicAddress = address;
        }
        else if (await _xrplService.IsValidXAddress(address))
        {
            isValid = true;
            var converted = await _xrplService.XAddressToClassicAddress(address);
            classicAddress = converted.ClassicAddress;
            tag = converted.Tag;
        }

        if (!isValid)
            message = "Account not valid";
        else
        {
            // The account is looked up only to learn whether it exists. An error whose message
            // begins with "account not found", in any case, means unfunded; any other error sets
            // IsAccountNotFound false and passes its message through. IsValid requires both a
            // valid address and no lookup error, so a valid but unfunded address gives IsValid
            // false.
            try
            {
                await _xrplService.AccountInfo(new AccountInfoRequest(classicAddress));
                isNotFound = false;
            }
            catch (Exception ex)
            {
                isNotFound = ex.Message.StartsWith("account not found", StringComparison.InvariantCultureIgnoreCase);
                message = isNotFound ? "Account not activated" : ex.Message;
                noErrors = false;
            }
        }

        return new WalletTransferInfoDto
        {
            IsValid = isValid & noErrors,
            ErrorMessage = message,
            ClassicAddress = classicAddress,
            DestinationTag = tag,
            IsAccountNotFound = isNotFound
        };
    }

    /// <summary>
    /// A null address yields null without a ledger call; otherwise the result is whatever
    /// TransferRate the account root carries.
    /// </summary>
    public async Task<uint?> GetTransferRateAsync(string? address)
    {
        if (address is null)
        {
            return null;
        }

        var response = await _xrplService.AccountInfo(new AccountInfoRequest(address));

        return response.AccountData.TransferRate;
    }

    /// <summary>
    /// Lists XRP first, with the spendable balance from GetAccountXrpBalanceAsync and an avatar
    /// generated from a null seed, followed by one entry per trust line.
    /// </summary>
    public async Task<List<XrpCurrencyDto>> GetAccountTokens(string address)
    {
        var data = await GetTrustlineData(address);

        var accountBalance = await GetAccountXrpBalanceAsync(address);

        List<XrpCurrencyDto> list = data.Lines
            .Select(x => ToDto(x, data.Icons))
            .ToList();

        list.Insert(0, new XrpCurrencyDto()
        {
            Icon = _imageService.GeneratePixelatedCircleBase64String(null, 25),
            Name = "XRP",
            Issuer = null!,
            CurrencyCode = "XRP",
            Balance = accountBalance,
        });

        return list;
    }

    /// <summary>
    /// Subscribe and Unsubscribe must stay paired, since delegates add up: two Subscribe calls
    /// without an Unsubscribe run each handler twice per event and double every count change.
    /// </summary>
    public Task Subscribe()
    {
        _xrplService.OnConnected += UpdateCurrentWalletAsync;
        
        _xrplService.AccountNotifier.OnTicketRemove += OnTicketRemove;
        _xrplService.AccountNotifier.OnTicketCreate += OnTicketCreate;
        _xrplService.AccountNotifier.OnMessage += OnMessageReceived;
        _xrplService.AccountNotifier.OnOfferCancel += OnOfferCancelResponse;
        _xrplService.AccountNotifier.OnOfferCancelInCreate += OnOfferCancelInCreateResponse;
        _xrplService.AccountNotifier.OnOfferFilled += OnOfferFilledResponse;
        _xrplService.AccountNotifier.OnOfferCreate += OnOfferCreateResponse;
        _xrplService.AccountNotifier.OnAccountRoot += OnAccountRootChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine += OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine += OnTrustDelete;
        _xrplService.AccountNotifier.OnAccountDeleteNftOffer += OnAccountDeleteNftOffer;
        _xrplService.AccountNotifier.OnAccountCreateNftOffer += OnAccountCreateNftOffer;
        _xrplService.AccountNotifier.OnNFTokenBurn += OnNFTokenBurn;
        _xrplService.AccountNotifier.OnNFTokenMint += OnNFTokenMint;
        _xrplService.AccountNotifier.OnNFTokenAcceptOffer += OnNFTokenAcceptOffer;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Removing a handler that was never attached has no effect, so DeleteAsync and
    /// SetCurrentWalletIdAsync can call this even when nothing is subscribed.
    /// </summary>
    public Task Unsubscribe()
    {
        _xrplService.OnConnected -= UpdateCurrentWalletAsync;
        
        _xrplService.AccountNotifier.OnTicketRemove -= OnTicketRemove;
        _xrplService.AccountNotifier.OnTicketCreate -= OnTicketCreate;
        _xrplService.AccountNotifier.OnMessage -= OnMessageReceived;
        _xrplService.AccountNotifier.OnOfferCancel -= OnOfferCancelResponse;
        _xrplService.AccountNotifier.OnOfferCancelInCreate -= OnOfferCancelInCreateResponse;
        _xrplService.AccountNotifier.OnOfferFilled -= OnOfferFilledResponse;
        _xrplService.AccountNotifier.OnOfferCreate -= OnOfferCreateResponse;
        _xrplService.AccountNotifier.OnAccountRoot -= OnAccountRootChanged;
        _xrplService.AccountNotifier.OnAddNewTrustLine -= OnAddNewTrustLine;
        _xrplService.AccountNotifier.OnRemoveTrustLine -= OnTrustDelete;
        _xrplService.AccountNotifier.OnNFTokenBurn -= OnNFTokenBurn;
        _xrplService.AccountNotifier.OnAccountDeleteNftOffer -= OnAccountDeleteNftOffer;
        _xrplService.AccountNotifier.OnAccountCreateNftOffer -= OnAccountCreateNftOffer;
        _xrplService.AccountNotifier.OnNFTokenMint -= OnNFTokenMint;
        _xrplService.AccountNotifier.OnNFTokenAcceptOffer -= OnNFTokenAcceptOffer;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Adds increment to one ledger-object type's count, removes the row when it reaches zero and
    /// creates it with the increment when absent. E.g. 2 offers plus -1 gives 1, and 1 plus -1
    /// removes the Offer row; a missing row given -1 is created with count -1.
    /// </summary>
    void UpdateEntryCount(LedgerEntryType type, int increment)
    {
        if (_currentWalletDto.Items.TryGetValue(type, out var entry))
        {
            entry.SetCount(entry.Count + increment);
            if (entry.Count == 0)
            {
                _currentWalletDto.Items.Remove(type);
            }
        }
        else
        {
            _currentWalletDto.Items.Add(type, new EntryDto(type, increment));
        }

        _currentWalletDto.HasChangedAsync();
    }

    /// <summary>
    /// One mint adds one token to the NFT count.
    /// </summary>
    async Task OnNFTokenMint(LONFTokenPage nfToken)
    {
        UpdateEntryCount(LedgerEntryType.NfTokenPage, 1);
        await _currentWalletDto.HasChangedAsync();
    }

    async Task OnAccountCreateNftOffer(LONFTokenOffer response)
    {
        UpdateEntryCount(LedgerEntryType.NfTokenOffer, 1);
    }

    async Task OnAccountDeleteNftOffer(LONFTokenOffer response)
    {
        UpdateEntryCount(LedgerEntryType.NfTokenOffer, -1);
    }

    async Task OnNFTokenBurn(NFTokenBurnResponse response)
    {
        UpdateEntryCount(LedgerEntryType.NfTokenPage, -1);
    }

    /// <summary>
    /// Flags 0 marks a buy offer in XRPL terms, so its owner receives the token: the owner gains
    /// one and any other account loses one. With flags set, it is a sell offer, and the owner gives
    /// the token up.
    /// </summary>
    async Task OnNFTokenAcceptOffer(NFTokenAcceptOfferValue response)
    {
        if (response.Offer.Flags == 0)
        {
            if (response.Offer.Owner == _currentWalletDto.Address)
            {
                UpdateEntryCount(LedgerEntryType.NfTokenPage, 1);
            }
            else
            {
                UpdateEntryCount(LedgerEntryType.NfTokenPage, -1);
            }
        }
        else
        {
            if (response.Offer.Owner == _currentWalletDto.Address)
            {
                UpdateEntryCount(LedgerEntryType.NfTokenPage, -1);
            }
            else
            {
                UpdateEntryCount(LedgerEntryType.NfTokenPage, 1);
            }
        }
    }

    /// <summary>
    /// Every removed trust line lowers the count, whichever side holds its reserve, unlike the
    /// refresh, which counts only lines this account reserves.
    /// </summary>
    async Task OnTrustDelete(LORippleState response)
    {
        UpdateEntryCount(LedgerEntryType.RippleState, -1);
    }

    async Task OnAddNewTrustLine(LORippleState response)
    {
        UpdateEntryCount(LedgerEntryType.RippleState, 1);
    }

    async Task OnAccountRootChanged(LOAccountRoot account)
    {
        // An account funded while it is shown is activated as on start.
        if (!_currentWalletDto!.IsActive)
        {
            await UpdateCurrentWalletAsync();
            return;
        }

        await SetBalance(account);
    }

    /// <summary>
    /// LockedAmount is the base reserve plus one owner reserve per owned object, and Amount is the
    /// balance minus that. This is the same formula as GetAccountXrpBalanceAsync, but the result is
    /// stored on the DTO.
    /// </summary>
    private async Task SetBalance(LOAccountRoot account)
    {
        if (_xrplService.LineReserveFee is null || _xrplService.AccReserveFee is null)
            await _xrplService.InitFeeInfo();

        _currentWalletDto.LockedAmount = _xrplService.LineReserveFee!.ValueAsXrp!.Value *
                                         account.OwnerCount + _xrplService.AccReserveFee!.ValueAsXrp!.Value;
        _currentWalletDto.Amount = account.Balance.ValueAsXrp!.Value - _currentWalletDto!.LockedAmount;
    }

    /// <summary>
    /// Each offer event moves the Offer count by one: creation adds one, while a fill or either
    /// kind of cancel removes one.
    /// </summary>
    async Task OnOfferCreateResponse(LOOffer offer)
    {
        UpdateEntryCount(LedgerEntryType.Offer, 1);
    }

    async Task OnOfferFilledResponse(LOOffer offer)
    {
        UpdateEntryCount(LedgerEntryType.Offer, -1);
    }

    async Task OnOfferCancelInCreateResponse(LOOffer response)
    {
        UpdateEntryCount(LedgerEntryType.Offer, -1);
    }

    async Task OnOfferCancelResponse(OfferCancelResponse response)
    {
        UpdateEntryCount(LedgerEntryType.Offer, -1);
    }

    /// <summary>
    /// Messages are only logged to the console, and the DTO is told it has changed; no counts or
    /// amounts move.
    /// </summary>
    async Task OnMessageReceived(string message)
    {
        Console.WriteLine("MESSAGE: " + message);

        await _currentWalletDto.HasChangedAsync();
    }

    /// <summary>
    /// One TicketCreate adds every ticket it made at once, e.g. TicketCount 5 adds 5, while each
    /// used ticket removes one.
    /// </summary>
    async Task OnTicketCreate(TicketCreateResponse response)
    {
        UpdateEntryCount(LedgerEntryType.Ticket, (int)response.TicketCount);
    }

    async Task OnTicketRemove(uint ticket)
    {
        UpdateEntryCount(LedgerEntryType.Ticket, -1);
    }

    /// <summary>
    /// Id -1 and "Unknown" stand for wallets with no matching folder. items is a deferred query, so
    /// it is enumerated twice, once for the list and once for the active check.
    /// </summary>
    static WalletFolderWithWalletDto ToTreeDto(WalletFolder? folder, List<Wallet> wallets, int activeWalletId)
    {
        var items = wallets
            .Select(x => ToDto(x, x.Id == activeWalletId));
        return new WalletFolderWithWalletDto
        {
            Id = folder?.Id ?? -1,
            Name = folder?.Name ?? "Unknown",
            Wallets = items.ToList()!,
            ContainActiveWallet = items.Any(x => x.IsActive)
        };
    }

    /// <summary>
    /// Color carries the wallet's generated image string, and IsReadOnly means blank key text.
    /// </summary>
    static WalletDto ToDto(Wallet wallet, bool isActive)
    {
        return new WalletDto
        {
            Id = wallet.Id,
            FolderId = wallet.FolderId,
            Name = wallet.Description,
            Address = wallet.ClassicAddress,
            Color = wallet.Image,
            IsActive = isActive,
            IsReadOnly = string.IsNullOrWhiteSpace(wallet.KeyValue)
        };
    }

    /// <summary>
    /// Icons are keyed "issuer-currency", the same form as the names requested in GetTrustlineData;
    /// a token without an icon gets an avatar generated from the issuer address. Balance is shown
    /// as an absolute value, so a negative trust-line balance appears positive.
    /// </summary>
    private XrpCurrencyDto ToDto(TrustLine trustline, Dictionary<string, IconDto> icons)
    {
        return new XrpCurrencyDto
        {
            Balance = Math.Abs(trustline.BalanceAsNumber),
            Icon = icons.TryGetValue(trustline.Account + "-" + trustline.Currency, out var icon)
                ? icon.Base64
                : _imageService.GeneratePixelatedCircleBase64String(trustline.Account),
            Issuer = trustline.Account,
            Name = trustline.CurrencyValidName,
            CurrencyCode = trustline.Currency,
        };
    }

    /// <summary>
    /// Fetches all trust lines and, only if there are any, asks the icon service for icons by
    /// "issuer-currency" names. A failing icon call, or a duplicate name that makes ToDictionary
    /// throw, is written to the console and leaves icons empty, so the token list still loads with
    /// generated avatars.
    /// </summary>
    private async Task<(List<TrustLine> Lines, Dictionary<string, IconDto> Icons)> GetTrustlineData(string account)
    {
        var lines = await _xrplService.AllAccountLines(account);
        if (lines.Count == 0)
            return (lines, new());

        Dictionary<string, IconDto> icons = new();

        try
        {
            var iconsDataRequest = new GetCoinIconsRequest
            {
                Names = lines.Select(x => x.Account + "-" + x.Currency).ToArray(),
            };

            var iconData = await _tokenIconApiService.GetByNames(iconsDataRequest, CancellationToken.None);

            icons = iconData.ToDictionary(x => x.Name);
        }
        catch (Exception e)
        {
            Console.WriteLine("EXCEPTION: " + e.Message);
        }

        return (lines, icons);
    }
}
