/*
 * Backs an offers view. A shared offer list and trustline list feed an offer wizard form, and
 * callbacks on both lists call ModelChanged. Selecting an offer stores it and passes it to the
 * form with fee values. Building a cancel command then needs the form in edit mode and reads the
 * stored offer's sequence.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Dtos.Trustline;

namespace Wallet.UI.App.Models.Offers;

public sealed class OfferAllModel : BaseModel
{
    #region Public and private properties

    public OfferWizardFormModel Form { get; private set; }

    public OfferListDto<OfferItemModel> Offers { get; private set; }

    public TrustlineListDto<XrpCurrencyDto> Trustlines { get; private set; }

    #endregion

    private OfferItemModel _selectedOffer;

    #region CTOR

    public OfferAllModel()
    {
        Offers = new OfferListDto<OfferItemModel>();
        Trustlines = new TrustlineListDto<XrpCurrencyDto>();
        // Trustlines must be created first, because the form receives this same list instance and
        // both then see one set of trustlines.
        Form = new OfferWizardFormModel(Trustlines);

        Offers.Attach(async x => ModelChanged());
        Trustlines.Attach(async x => ModelChanged());
    }

    #endregion

    #region Public and private methods

    public TransactionOfferCancelCommand BuildCancelOfferCommand()
    {
        if (Form.IsEditMode == false)
        {
            throw new InvalidOperationException();
        }

        return new TransactionOfferCancelCommand
        {
            OfferSequence = _selectedOffer.Sequence
        };
    }

    public void SelectOffer(OfferItemModel? item, uint? volumeFee, uint? totalFee)
    {
        _selectedOffer = item;
        Form.SelectOffer(item, volumeFee, totalFee);
    }

    #endregion
}
