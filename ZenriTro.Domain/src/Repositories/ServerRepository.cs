/*
 * Stores Server records through the generic repository with ServerConfiguration; the class is
 * internal, so callers reach it through IServerRepository.
 */
using Wallet.Storage.Repository;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.Configurations;
using Wallet.Storage.Storage;

namespace ZenriTro.Domain.Repositories{

    public interface IServerRepository : IGenericRepository<Server, ServerConfiguration>{}
    class ServerRepository : GenericRepository<Server, ServerConfiguration>, IServerRepository{

        public ServerRepository(ILocalStorageService storage) : base(storage){}
    }  

}
