/*
 * Plain data holder for one server: an id, a host string and an active flag.
 */
namespace ZenriTro.Application.Dtos.Settings
{
    public class ServerDto
    {
        public int Id { get; set; }
        public string Host { get; set; }
        public bool IsActive { get; set; }
    }
}
