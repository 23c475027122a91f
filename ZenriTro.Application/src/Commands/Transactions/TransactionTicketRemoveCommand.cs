/*
 * Identifies one ticket, by its number, for TicketRemoveAsync.
 */
namespace ZenriTro.Application.Commands.Transactions
{
    public class TransactionTicketRemoveCommand
    {
        public uint TicketNumber { get; set; }
    }
}
