using ZenriTro.Application.Dtos.Events;
using Wallet.Ex.XRPL.Models.Utils;

namespace ZenriTro.Application.Services.Events
{
    /// <summary>
    /// Transaction history for the current wallet; GetNext continues the paged list started by
    /// GetAll.
    /// </summary>
    public interface IEventsService
    {
        /// <summary>
        /// Возвращает все доступные транзакции 
        /// </summary>
        Task<IEnumerable<EventItemDto>> GetAll();

        /// <summary>
        /// Возвращает следующие строки
        /// </summary>
        Task<IEnumerable<EventItemDto>> GetNext();

        /// <summary>
        /// Информация по транзакции
        /// </summary>
        Task<EventDetailsDto> GetTransactionInfo(string txHash, string classicAddress);

        /// <summary>
        /// Событие срабатывает после получения новой транзакции для текущего кошелька 
        /// </summary>
        event OnNewTxReceived OnNewTransaction;

        /// <summary>
        /// Вычисление изменений баланса по транзации
        /// </summary>
        Task<List<AccountBalanceChangesCurrency>> GetAccountBalanceChanges(
            string walletClassicAddress, 
            global::Wallet.Ex.XRPL.Models.Methods.IAccountTransaction txData);
    }

    /// <summary>
    /// Async handler; subscribers return a Task.
    /// </summary>
    public delegate Task OnNewTxReceived(EventItemDto tx);
}
