/*
 * Models a ticket ledger object, which carries only the sequence number it holds.
 */
namespace Wallet.Ex.XRPL.Models.Ledger;

public class LOTicket : BaseLedgerEntry
{
    public uint TicketSequence { get; set; }
}
