/*
 * Asks for a number of new tickets; ushort caps the count at 65535.
 */
namespace ZenriTro.Application.Commands.Transactions
{
    public class TransactionTicketCreateCommand
    {
        public ushort TicketsCount { get; set; }
    }
}
