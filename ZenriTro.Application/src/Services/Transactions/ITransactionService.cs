/*
 * Turns command objects for payments, trust lines, tickets and offers into XRPL transactions, each
 * returning a TransactionDetailsDto, while SignAsync signs a prepared transaction and returns a
 * TransactionResultDto. The service also lists fee levels and gets or sets the default one.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Enums;
using Wallet.Ex.XRPL.Models.Transactions;

namespace ZenriTro.Application.Services.Transactions
{
    public interface ITransactionService
    {
        /// <summary>
        /// The fee levels come back synchronously, as an array.
        /// </summary>
        TransactionFeeDto[] GetFeeTypes();

        Task<TransactionFeeTypes> GetDefaultFeeAsync();

        Task SetDefaultFeeTypeAsync(TransactionFeeTypes type);

        Task<TransactionDetailsDto> PaymentAsync(TransactionPaymentCommand command);

        Task<TransactionResultDto> SignAsync(TransactionSignCommand command);

        Task<TransactionDetailsDto> SetTrustlineAsync(TransactionSetTrustlineCommand command);

        Task<TransactionDetailsDto> EditTrustlineAsync(TransactionSetTrustlineCommand command);

        Task<TransactionDetailsDto> DeleteTrustlineAsync(TransactionDelTrustlineCommand command);

        /// <summary>
        /// The transfer rate is a nullable uint, so callers must handle a missing value.
        /// </summary>
        Task<uint?> GetTransferRate(string account);

        Task<TransactionDetailsDto> TicketCreateAsync(TransactionTicketCreateCommand command);

        Task<TransactionDetailsDto> TicketRemoveAsync(TransactionTicketRemoveCommand command);

        Task<TransactionDetailsDto> OfferSetAsync(TransactionOfferSetCommand command);

        Task<TransactionDetailsDto> OfferCancelAsync(TransactionOfferCancelCommand command);

        /// <summary>
        /// GetTransactionDetails is synchronous and works from an ITransactionCommon already in
        /// hand.
        /// </summary>
        TransactionDetailsDto GetTransactionDetails(ITransactionCommon tx);
    }
}
