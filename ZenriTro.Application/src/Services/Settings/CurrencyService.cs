/*
 * Lists the currencies from the static Data table and reads or writes the chosen currency code as
 * plain text under the "Currency" storage key; GetAll returns a new list on each call, so callers
 * can change it without touching Data.
 */
using System.Linq;
using Wallet.Storage.Storage;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Currency;

namespace ZenriTro.Application.Services.Settings;

internal sealed class CurrencyService : ICurrencyService
{
    private readonly ILocalStorageService _storage;

    private const string StorageKey = "Currency";

    public CurrencyService(ILocalStorageService storage)
    {
        _storage = storage;
    }

    public List<CurrencyDto> GetAll()
    {
        return Data.Currencies.ToList();
    }

    public async Task<string> GetCurrent()
    {
        return await _storage.GetAsync(CurrencyService.StorageKey);
    }

    public async Task SetAsync(string code)
    {
        await _storage.SetAsync(CurrencyService.StorageKey, code);
    }
}
