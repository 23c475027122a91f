/*
 * Display data for one WalletConnect session: its topic, icon, name and account.
 */
namespace ZenriTro.Application.Dtos.WalletConnect
{
    public sealed class WalletConnectSessionDto
    {
        public string Topic { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Account { get; set; }
    }
}
