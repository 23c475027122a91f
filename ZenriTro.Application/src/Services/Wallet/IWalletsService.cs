/*
 * Central wallet contract: create, read, update and delete for stored wallets, a folder tree
 * listing, and selection of the current wallet. It also covers key generation, the algorithm list,
 * and ledger lookups such as transfer info, XRP balance and tokens. As an IAsyncDisposable, it
 * must be disposed by its owner with await.
 */
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Domain.Entities;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Dtos.Algorithm;
using ZenriTro.Application.Dtos.Currency;
using Wallet.Ex.XRPL.Models;

namespace ZenriTro.Application.Services.Wallet
{
    public interface IWalletsService : IAsyncDisposable
    {
        Task<WalletDto> GetByIdAsync(int id);
        Task<WalletDto> GetByClassicAddressAsync(string classicAddress);
        Task<List<WalletDto>> GetAllAsync();
        /// <summary>
        /// includeEmptyFolders is passed through to choose whether folders without wallets appear
        /// in the tree.
        /// </summary>
        Task<List<WalletFolderWithWalletDto>> GetTreeAsync(bool includeEmptyFolders);
        Task<Domain.Entities.Wallet> AddAsync(AddWalletCommand cmd);
        Task<Domain.Entities.Wallet> UpdateAsync(EditWalletCommand cmd);
        Task DeleteAsync(int id);
        Task<int> CountAsync();
        Task SetCurrentWalletIdAsync(int currentWalletId);
        /// <summary>
        /// The current wallet id is nullable, so callers must handle a missing value.
        /// </summary>
        Task<int?> GetCurrentWalletIdAsync();
        Task<string> GetCurrentWalletClassicAddress();
        Task<CurrentWalletDto> GetCurrentWalletAsync();

        Task<XrplWallet> Generate();

        List<AlgorithmDto> GetAlgorithms();

        Task<XrplWallet> GetWalletByClassicAddress(string walletClassicAddress);

        Task<WalletTransferInfoDto> GetTransferInfoAsync(string address);

        /// <summary>
        /// The transfer rate by address is a nullable uint, like GetTransferRate on
        /// ITransactionService.
        /// </summary>
        Task<uint?> GetTransferRateAsync(string address);

        Task<int> GetTotalWalletCount();
        Task<decimal> GetAccountXrpBalanceAsync(string walletClassicAddress);
        Task<List<XrpCurrencyDto>> GetAccountTokens(string address);
    }
}
