/*
 * Wraps an already-built XRPL transaction for SignAsync, with Autofill on by default and an
 * optional explicit fee amount.
 */
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;

namespace ZenriTro.Application.Commands.Transactions
{
    public sealed class TransactionSignCommand
    {
        public ITransactionCommon Tx { get; set; }

        public bool Autofill { get; set; } = true;

        public decimal? FeeAmount { get; set; }
    }
}
