/*
 * Tells the generic repository how to keep Server records: unencrypted, in a store named
 * "repo_Server", with integer ids counting up from 1.
 */
using System;
using ZenriTro.Domain.Entities;
using Wallet.Storage.Repository;

namespace ZenriTro.Domain.Configurations
{
   public class ServerConfiguration : IGenericRepositoryConfiguration<Server>
    {
        public bool Encrypt()
        {
            return false;
        }

        public object GetId(Server item)
        {
            return item.Id;
        }

        public string GetRepoName()
        {
            return "repo_" + typeof(Server).Name;
        }

        /// <summary>
        /// A null previous key gives 1; otherwise the key is converted to int and incremented, so 4
        /// gives 5.
        /// </summary>
        public object NextKeyValue(object prevKeyValue)
        {
            if (prevKeyValue == null)
                return 1;

            return Convert.ToInt32(prevKeyValue) + 1;
        }

        /// <summary>
        /// Unboxing needs id to be a boxed int; any other boxed type throws.
        /// </summary>
        public void SetId(Server item, object id)
        {
            item.Id = (int)id;
        }
    }
}
