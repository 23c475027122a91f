/*
 * Fills display fields for a token's details from a TokenInfoDto, copying the text values and the
 * KYC flag and shortening the counts with ToShortValueString.
 */
using ZenriTro.Application.Dtos.Tokens;
using ZenriTro.Application.Helpers;
using XRPL_Helper.Extensions;

namespace Wallet.UI.App.Models.Portfolio;

public sealed class PortfolioTokenInfoModel
{
    #region Public and private properties

    public string? Icon { get; private set; }

    public string? Issuer { get; private set; }

    public string? Name { get; private set; }

    public string? Currency { get; private set; }

    public string? Capitalization { get; private set; }

    public string? NumberOfTokens { get; private set; }

    public string? Holders { get; private set; }

    public string? Trustlines { get; private set; }

    public bool? Kyc { get; private set; }

    #endregion

    #region Public and private methods

    public void Update(TokenInfoDto? data)
    {
        // The data argument is dereferenced directly, so callers pass a non-null value, as
        // UpdateTokenInfo does.
        Icon = data.Icon;
        Issuer = data.Issuer;
        Name = data.Name;
        // Currency is derived from the token name, not from a separate currency field.
        Currency = data.Name.XrplCurrencyValidCode();

        NumberOfTokens = data.NumberOfTokens.ToShortValueString();
        Holders = data.Holders.ToShortValueString();
        Trustlines = data.Trustlines.ToShortValueString();
        Kyc = data.Kyc;
    }

    #endregion
}
