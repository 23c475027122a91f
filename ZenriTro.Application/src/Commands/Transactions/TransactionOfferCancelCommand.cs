/*
 * Identifies the ledger offer that OfferCancelAsync cancels, by its offer sequence number.
 */
using ZenriTro.Application.Dtos.Offers;

namespace ZenriTro.Application.Commands.Transactions
{
    public class TransactionOfferCancelCommand
    {
        public uint OfferSequence { get; set; }
    }
}
