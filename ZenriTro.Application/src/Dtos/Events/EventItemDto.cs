/*
 * Holds one transaction event prepared for display in a list. It carries a header, the transaction
 * type and result, and up to two values, each with its own style string and icon. A preformatted
 * Time string is kept next to the Date.
 */
using System;
using System.Collections.Generic;
using Wallet.Ex.XRPL.Models.Utils;

namespace ZenriTro.Application.Dtos.Events
{
    public class EventItemDto
    {
        public string Hash { get; set; }
        public string Header { get; set; }
        public string TxType { get; set; }
        public DateTime Date { get; set; }
        public string TxResult { get; set; }
        public string ValueFirst { get; set; }
        public string ValueFirstStyle { get; set; }
        public string ValueSecond { get; set; }
        public string ValueSecondStyle { get; set; }
        public string FirstIcon { get; set; }
        public string SecondIcon { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// The balance changes recorded for the event's accounts. This list has no initializer, so
        /// it is null until it is assigned.
        /// </summary>
        public List<AccountBalanceChangesCurrency> AccountBalanceChanges { get; set; }

        public string Account { get; set; }
        public bool IsSuccess { get; set; }
    }
}
