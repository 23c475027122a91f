/*
 * Lists trust lines for the current account as an ObservableCollection and for any account as a
 * list, and searches importable ones by query, paged by skip and take.
 */
using ZenriTro.Application.Dtos.Trustline;
using System.Collections.ObjectModel;

namespace ZenriTro.Application.Services.Trustlines
{
    public interface ITrustlineService
    {
        Task<ObservableCollection<TrustlineItemDto>> GetAllForCurrentAccountAsync();

        Task<List<TrustlineItemDto>> GetAllByAccountAsync(string account);

        Task<List<TrustlineImportItemDto>> GetAllAsync(string query, int skip, int take);
    }
}
