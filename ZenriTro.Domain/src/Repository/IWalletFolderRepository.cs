/*
 * Repository contract for WalletFolder entities, adding nothing beyond the generic repository's
 * members.
 */
using Wallet.Storage.Repository;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.Configurations;

namespace ZenriTro.Application.Repository{

    public interface IWalletFolderRepository : IGenericRepository<WalletFolder, WalletFolderConfiguration>{}
}
