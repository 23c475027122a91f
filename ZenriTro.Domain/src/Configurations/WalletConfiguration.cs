using System;
using ZenriTro.Domain.Entities;
using Wallet.Storage.Repository;

namespace ZenriTro.Domain.Configurations
{
   public class WalletConfiguration : IGenericRepositoryConfiguration<Entities.Wallet>
    {
        public bool Encrypt()
        {
            // Start-up reads the wallets before sign-in, so the record stays plain; its key text is
            // encrypted by the wallets service under the key opened with the passcode.
            return false;
        }

        public object GetId(Entities.Wallet item)
        {
            return item.Id;
        }

        public string GetRepoName()
        {
            // Built from the type name, "repo_Wallet"; renaming Wallet loses access to saved
            // wallets.
            return "repo_" + typeof(Entities.Wallet).Name;
        }

        public object NextKeyValue(object prevKeyValue)
        {
            // Null means an empty store, so numbering starts at 1.
            if (prevKeyValue == null)
                return 1;

            // Convert.ToInt32 also takes a stored string such as "3", giving 4.
            return Convert.ToInt32(prevKeyValue) + 1;
        }

        public void SetId(Entities.Wallet item, object id)
        {
            // Unboxing requires an int; a long or string id throws here.
            item.Id = (int)id;
        }
    }
}
