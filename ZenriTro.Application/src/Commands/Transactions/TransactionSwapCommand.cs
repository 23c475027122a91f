/*
 * Declares a swap command type that has no members.
 */
namespace ZenriTro.Application.Commands.Transactions
{
    public sealed class TransactionSwapCommand
    {
    }
}
