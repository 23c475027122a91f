/*
 * Carries the host that IServersService.AddAsync creates a new server entry from.
 */
namespace ZenriTro.Application.Commands.Servers
{
    public class AddServerCommand
    {
        public string Host { get; set; }
    }
}
