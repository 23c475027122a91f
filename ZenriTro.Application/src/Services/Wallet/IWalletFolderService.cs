/*
 * Manages wallet folders: DTO queries, creation by name that returns the entity, renaming by id,
 * deletion, and RefreshData.
 */
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Domain.Entities;

namespace ZenriTro.Application.Services.Wallet
{
    public interface IWalletFolderService
    {
        Task<List<WalletFolderDto>> GetAllAsync();

        Task<WalletFolderDto> GetByIdAsync(int id);

        Task<WalletFolder> AddAsync(string name);

        Task UpdateAsync(int id, string name);

        Task DeleteAsync(int id);

        Task RefreshData();
    }
}
