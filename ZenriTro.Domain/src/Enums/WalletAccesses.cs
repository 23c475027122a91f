/*
 * Access levels spaced apart; the zero default matches no member.
 */
namespace ZenriTro.Domain.Enums{

    public enum WalletAccesses{
        None = -1,
        ReadOnly = 1,
        Full = 10
    }

}
