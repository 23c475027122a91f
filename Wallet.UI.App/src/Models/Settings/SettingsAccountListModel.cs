/*
 * Holds the folders with their wallets for the account list; Data stays null until it is assigned.
 */
using ZenriTro.Application.Dtos.Wallet;

namespace Wallet.UI.App.Models.Settings;

public sealed class SettingsAccountListModel
{
    #region Public and private properties

    public List<WalletFolderWithWalletDto>? Data { get; set; }

    #endregion

    #region CTOR

    #endregion

    #region Public and private methods

    #endregion
}
