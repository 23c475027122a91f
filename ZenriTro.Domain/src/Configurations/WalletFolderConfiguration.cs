/*
 * Tells the generic repository how to keep WalletFolder records: unencrypted, in a store named
 * "repo_WalletFolder", with integer keys handed out in sequence.
 */
using System;
using ZenriTro.Domain.Entities;
using Wallet.Storage.Repository;

namespace ZenriTro.Domain.Configurations
{
   public class WalletFolderConfiguration : IGenericRepositoryConfiguration<WalletFolder>
    {
        public bool Encrypt()
        {
            return false;
        }

        public object GetId(WalletFolder item)
        {
            return item.Id;
        }

        public string GetRepoName()
        {
            return "repo_" + typeof(WalletFolder).Name;
        }

        /// <summary>
        /// The first key is 1; after that the previous key goes through Convert.ToInt32, so a
        /// stored string "7" also yields 8.
        /// </summary>
        public object NextKeyValue(object prevKeyValue)
        {
            if (prevKeyValue == null)
                return 1;

            return Convert.ToInt32(prevKeyValue) + 1;
        }

        /// <summary>
        /// Unboxing needs id to be a boxed int.
        /// </summary>
        public void SetId(WalletFolder item, object id)
        {
            item.Id = (int)id;
        }
    }
}
