/*
 * Describes one offer row for display: token texts, prices, expiration, the offer's sequence, its
 * two currency amounts and its quality, with tag text and label style derived from the sell flag.
 */
using ZenriTro.Application.Dtos.Currency;
using Wallet.UI.Components.Label;

namespace Wallet.UI.App.Models.Offers;

public sealed class OfferItemModel
{
    #region Public and private properties

    public string PrimaryTokenInfo { get; set; } = null!;

    public string SecondaryTokenInfo { get; set; } = null!;

    public string PriceForOnePayCurrency { get; set; } = null!;

    public string? PriceForOneGetCurrency { get; set; }

    public DateTime? Expiration { get; set; }

    /// <summary>
    /// The "U" pattern prints the universal full date and time, converted to UTC; a null Expiration
    /// gives null.
    /// </summary>
    public string? ExpirationStr => Expiration?.ToString("U");

    public bool IsSellOffer { get; set; }

    public uint Sequence { get; set; }

    public XrpCurrencyDto TakerGets { get; set; } = null!;

    public XrpCurrencyDto TakerPays { get; set; } = null!;

    public decimal Quality { get; set; }

    public string? Tag
    {
        get
        {
            if (IsSellOffer == false)
            {
                return "Buy";
            }

            return "Sell";
        }
    }

    /// <summary>
    /// Buy offers get the Success style and sell offers get Error, matching the Buy and Sell text
    /// of Tag.
    /// </summary>
    public LabelTypes TagType
    {
        get
        {
            if (IsSellOffer == false)
            {
                return LabelTypes.Success;
            }

            return LabelTypes.Error;
        }
    }

    #endregion

    #region Public and private methods

    #endregion
}
