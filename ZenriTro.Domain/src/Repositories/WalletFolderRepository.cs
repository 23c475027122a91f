/*
 * Stores WalletFolder records through the generic repository with WalletFolderConfiguration; the
 * class is internal, so other assemblies use IWalletFolderRepository.
 */
using Wallet.Storage.Repository;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.Configurations;
using Wallet.Storage.Storage;
using ZenriTro.Application.Repository;

namespace ZenriTro.Domain.Repositories{

    /// <summary>
    /// filing cabinet that lives inside a safe
    /// </summary>
    class WalletFolderRepository : GenericRepository<WalletFolder, WalletFolderConfiguration>, IWalletFolderRepository{
        
        /// <summary>
        /// Storage is passed straight to the base class.
        /// </summary>
        public WalletFolderRepository(ILocalStorageService storage) : base(storage){}
    }  
}
