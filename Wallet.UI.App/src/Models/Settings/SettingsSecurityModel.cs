/*
 * Holds two security setting flags, one for biometric authentication and one for erasing data.
 */
namespace Wallet.UI.App.Models.Settings;

public sealed class SettingsSecurityModel
{
    #region Public and private properties

    public bool BiometricAuthentication { get; set; }

    public bool EraseData { get; set; }

    #endregion

    #region CTOR

    #endregion

    #region Public and private methods

    #endregion
}
