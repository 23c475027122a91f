/*
 * Holds a token's capitalization, token count, holder count and trustline count as text, plus a
 * KYC flag, all with private setters.
 */
namespace Wallet.UI.App.Models.Token;

public sealed class TokenDetailsModel
{
    #region Public and private properties

    public string? Capitalization { get; private set; }

    public string? NumbersOfTokens { get; private set; }

    public string? Holders { get; private set; }

    public string? Trustlines { get; private set; }

    public bool Kyc { get; private set; }

    #endregion

    #region CTOR

    #endregion

    #region Public and private methods

    #endregion
}
