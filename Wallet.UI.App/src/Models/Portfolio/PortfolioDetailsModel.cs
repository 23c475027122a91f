/*
 * Gathers what a portfolio item's details view shows: header data, balance overview, token info,
 * stats, offers, and an offer form that shares the trustline list. SetCurrency parses the id into
 * issuer and currency. The update methods fill the sub-models and raise loaded flags the view can
 * check, and token info also records whether it was found.
 */
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Dtos.Portfolio;
using ZenriTro.Application.Dtos.Tokens;
using ZenriTro.Application.Dtos.Trustline;
using Wallet.UI.App.Models.Offers;

namespace Wallet.UI.App.Models.Portfolio;

public sealed class PortfolioDetailsModel
{
    #region CTOR

    public PortfolioDetailsModel()
    {
        Common = new();
        Overview = new();
        Stat = new();
        Offers = new();
        TokenInfo = new();
        Trustlines = new();
        // Trustlines is built before the form so that the form gets this same list instance rather
        // than null.
        OfferForm = new(Trustlines);
    }

    #endregion

    #region Public and private properties

    public string? Id { get; private set; }

    public string? Issuer { get; private set; }

    public string? Currency { get; private set; }

    public TrustlineListDto<XrpCurrencyDto> Trustlines { get; private set; }

    public PortfolioDetailsCommonModel Common { get; private set; }

    public PortfolioDetailsOverviewModel Overview { get; private set; }

    public OfferListDto<OfferItemModel> Offers { get; private set; }

    public PortfolioTokenInfoModel? TokenInfo { get; private set; }

    public PortfolioDetailsStatModel? Stat { get; private set; }

    public OfferWizardFormModel OfferForm { get; private set; }

    public bool CommonLoaded { get; private set; }

    public bool OverviewLoaded { get; private set; }

    public bool TokenInfoLoaded { get; private set; }

    public bool TokenInfoNotFound { get; private set; }

    public bool StatLoaded { get; private set; }

    #endregion

    #region Public and private methods

    public void SetCurrency(string id)
    {
        Id = id;

        // Case is ignored, so "xrp" also takes this branch; Currency keeps the caller's casing and
        // Issuer keeps its earlier value.
        if (string.Compare(id, "XRP", StringComparison.InvariantCultureIgnoreCase) == 0)
        {
            Currency = id;
            return;
        }

        // Other ids are read as issuer-dash-currency, so "rAbc-USD" gives Issuer "rAbc" and
        // Currency "USD"; parts past the second are ignored.
        var parts = id.Split('-');

        Issuer = parts[0];
        Currency = parts[1];
    }

    public void UpdateOverview(PortfolioItemDto overview)
    {
        Common.Update(overview);
        // Only the balance is known here. The null USD, locked and rate values leave BalanceInUsd
        // null and the other two as empty strings.
        Overview.Update(Convert.ToDouble(overview.Balance), null, null, null);

        CommonLoaded = true;
        OverviewLoaded = true;
    }

    public void UpdateTokenInfo(TokenInfoDto? info)
    {
        if (info != null)
        {
            TokenInfo?.Update(info);
        }

        TokenInfoLoaded = true;
        TokenInfoNotFound = info == null;
    }

    public void SetTokenInfoNotFound()
    {
        TokenInfoLoaded = true;
        TokenInfoNotFound = true;
    }

    public void UpdateStat()
    {
    }

    public void SelectOffer(OfferItemModel? item, uint? volumeFee, uint? totalFee)
    {
        OfferForm.SelectOffer(item, volumeFee, totalFee);
    }

    public void SelectOffer(OfferItemModel? item)
    {
        OfferForm.SelectOffer(item, null, null);
    }

    #endregion
}
