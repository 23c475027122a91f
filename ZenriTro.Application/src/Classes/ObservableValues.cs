/*
 * Holds shared observable UI state; its one flag records whether the wallet is activated.
 */
using ZenriTro.Application.Dtos;

namespace ZenriTro.Application.Classes
{
    public sealed class ObservableValues : ObservableModel<ObservableValues>
    {
        public bool IsWalletActivated { get; set; }
    }
}
