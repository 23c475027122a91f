using Wallet.Storage.Repository;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.Configurations;
using Wallet.Storage.Storage;

namespace ZenriTro.Domain.Repositories{

    /// <summary>
    /// Wallets share one generic store keyed by the int Id set through WalletConfiguration.
    /// </summary>
    public interface IWalletRepository : IGenericRepository<Entities.Wallet, WalletConfiguration>{}
    /// <summary>
    /// a safe
    /// </summary>
    public sealed class WalletRepository : GenericRepository<Entities.Wallet, WalletConfiguration>, IWalletRepository{
        
        /// <summary>
        /// Wallet records are saved unencrypted, as WalletConfiguration.Encrypt returns false; their
        /// key text is encrypted by the wallets service under the key opened at sign-in.
        /// </summary>
        public WalletRepository(ILocalStorageService storage) : base(storage){}
    }  
}
