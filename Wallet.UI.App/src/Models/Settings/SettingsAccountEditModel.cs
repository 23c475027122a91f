/*
 * Holds an account being edited, the folders it may be placed in, and the edit command; the
 * constructor makes the list and the command non-null.
 */
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Dtos.Wallet;

namespace Wallet.UI.App.Models.Settings;

public sealed class SettingsAccountEditModel
{
    public string? Account { get; set; }

    public List<WalletFolderDto>? Folders { get; set; }

    public EditWalletCommand? EditCommand { get; set; }

    public SettingsAccountEditModel()
    {
        Folders = new List<WalletFolderDto>();
        EditCommand = new EditWalletCommand();
    }
}
