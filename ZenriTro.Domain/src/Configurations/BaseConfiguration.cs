/*
 * Declares an empty internal class with only a parameterless constructor.
 */
using ZenriTro.Domain.Entities;
using Wallet.Storage.Repository;

namespace ZenriTro.Domain.Configurations
{
    class BaseConfiguration 
    {
        public BaseConfiguration()
        {
        }
        
    }
}
