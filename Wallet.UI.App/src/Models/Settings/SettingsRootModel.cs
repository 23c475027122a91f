/*
 * Holds a single setting flag: whether balances are hidden.
 */
namespace Wallet.UI.App.Models.Settings;

public sealed class SettingsRootModel
{
    #region Public and private properties

    public bool HideBalance { get; set; }

    #endregion

    #region CTOR

    #endregion

    #region Public and private methods

    #endregion
}
