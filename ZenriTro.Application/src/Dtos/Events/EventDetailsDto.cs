/*
 * Holds the full details of one transaction event: its hash, success flag, result, date and
 * description, the wallets involved as short wallet info, the transaction details, and the
 * list-item summary of the event.
 */
using System;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Dtos.Wallet;

namespace ZenriTro.Application.Dtos.Events
{
    public class EventDetailsDto
    {
        public string Hash { get; set; }

        public bool IsSuccess { get; set; }
        public WalletShortInfoDto Account { get; set; }
        public WalletShortInfoDto Destination { get; set; }
        public WalletShortInfoDto Through { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public TransactionDetailsDto TxDetails { get; set; }
        public EventItemDto EventInfo { get; set; }
        public string Result { get; set; }
    }
}
