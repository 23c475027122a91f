/*
 * Create, read, update and delete operations for saved servers, plus selection of the current
 * server. AddAsync returns the Server entity, while the queries return ServerDto.
 * SetCurrentServerIdAsync also takes a flag that says whether to reconnect.
 */
using ZenriTro.Application.Commands.Servers;
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Domain.Entities;

namespace ZenriTro.Application.Services.Servers
{
    public interface IServersService
    {
        Task<ServerDto> GetByIdAsync(int id);

        Task<List<ServerDto>> GetAllAsync();

        Task<Server> AddAsync(AddServerCommand cmd);

        Task UpdateAsync(int id, string host);

        Task DeleteAsync(int id);

        Task<ServerDto> GetCurrentServerAsync();

        Task SetCurrentServerIdAsync(int currentServerId, bool reconnect);
    }
}
