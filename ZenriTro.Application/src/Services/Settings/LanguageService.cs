/*
 * Lists the languages from the static Data table and reads or writes the chosen language code as
 * plain text under the "Language" storage key; GetAll copies Data into a new list on each call, so
 * callers may change it freely.
 */
using System.Linq;
using Wallet.Storage.Storage;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Language;

namespace ZenriTro.Application.Services.Settings;

internal class LanguageService : ILanguageService
{
    private ILocalStorageService _storage;

    private const string StorageKey = "Language";

    public LanguageService(ILocalStorageService storage)
    {
        _storage = storage;
    }
    public List<LanguageDto> GetAll()
    {
        return Data.Languages.ToList();
    }

    public async Task<string> GetCurrent()
    {
        return await _storage.GetAsync(LanguageService.StorageKey);
    }

    public async Task SetAsync(string code)
    {
        await _storage.SetAsync(LanguageService.StorageKey, code);
    }
}
