/*
 * Manages the list of network servers kept in the server repository, and which one is current,
 * whose id is stored as text under a local storage key. Reads turn Server entities into ServerDto
 * values, and IsActive is set by comparing each id to the stored one. Choosing a server stores its
 * id, drops the cached wallet data and can ask the XRPL client to reconnect to that server's host,
 * so the stored id, the cache and the live connection change together.
 */
using Wallet.Storage.Storage;
using ZenriTro.Application.Commands.Servers;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.Repositories;
using ZenriTro.Application.Services.Xrpl;

namespace ZenriTro.Application.Services.Servers;

public sealed class ServersService : IServersService
{
    private readonly ILocalStorageService _storage;
    private readonly IServerRepository _serverRepo;
    private readonly IXrplClientService _xrplService;

    public ServersService(
        ILocalStorageService storageService,
        IServerRepository serverRepo,
        IXrplClientService xrplService
        )
    {
        this._storage = storageService;
        this._serverRepo = serverRepo;
        this._xrplService = xrplService;
    }

    /// <summary>
    /// Returns null rather than throwing when no server has the id, and the DTO built here leaves
    /// IsActive at its default.
    /// </summary>
    public async Task<ServerDto> GetByIdAsync(int id)
    {
        Server? server = await _serverRepo.FirstOrDefaultAsync(x => x.Id == id);
        if (server == null)
            return null!;

        return new ServerDto
        {
            Id = server.Id,
            Host = server.Host
        };
    }

    public async Task<List<ServerDto>> GetAllAsync()
    {
        IEnumerable<Server> servers = await _serverRepo.GetAllAsync();
        string activeServerIdStr = await _storage.GetAsync(LocalStorageKeys.ServerId);
        // With no stored id, -1 is compared against every server; a stored "3" marks only the
        // server with Id 3 as active.
        int activeServerId = string.IsNullOrWhiteSpace(activeServerIdStr) ? -1 : Convert.ToInt32(activeServerIdStr);

        return servers.Select(x => ToDto(x, x.Id == activeServerId)).ToList();
    }

    public async Task<Server> AddAsync(AddServerCommand cmd)
    {
        var server = new Server { Host = cmd.Host };
        await _serverRepo.AddAsync(server, true);

        return server;
    }

    public async Task SetCurrentServerIdAsync(int currentServerId, bool reconnect)
    {
        // The wallet cache is deleted right after the new id is stored, so data cached while the
        // previous server was current is not reused for the new one.
        await _storage.SetAsync(LocalStorageKeys.ServerId, currentServerId);
        await _storage.DelAsync(LocalStorageKeys.WalletCache);

        var server = await _serverRepo.FirstOrDefaultAsync(x => x.Id == currentServerId);

        // With reconnect false only storage changes, and the live connection keeps its current
        // host.
        if (reconnect)
        {
            await _xrplService.ReconnectAsync(server.Host);
        }
    }

    public async Task UpdateAsync(int id, string host)
    {
        var server = await _serverRepo.FindByIdAsync(id);
        server.Host = host;

        await _serverRepo.UpdateAsync(server, true);
    }

    public async Task DeleteAsync(int id)
    {
        var server = await _serverRepo.FindByIdAsync(id);
        if (server == null)
            throw new Exception($"Server not found with id: {id}");

        await _serverRepo.RemoveAsync(server, true);
    }

    public async Task<ServerDto> GetCurrentServerAsync()
    {
        string serverIdStr = await _storage.GetAsync(LocalStorageKeys.ServerId);
        if (string.IsNullOrWhiteSpace(serverIdStr))
            return null;

        Server server = await _serverRepo.FirstOrDefaultAsync(x => x.Id == Convert.ToInt32(serverIdStr));

        return server == null ? null : ToDto(server, true);
    }

    private static ServerDto ToDto(Server server, bool isActive)
    {
        return new ServerDto
        {
            Id = server.Id,
            Host = server.Host,
            IsActive = isActive
        };
    }
}
