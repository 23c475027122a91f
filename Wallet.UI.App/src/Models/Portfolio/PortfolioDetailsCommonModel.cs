/*
 * Holds the header values of a portfolio item (icon, name, address, issuer); Update overwrites all
 * four from a PortfolioItemDto.
 */
using ZenriTro.Application.Dtos.Portfolio;

namespace Wallet.UI.App.Models.Portfolio;

public sealed class PortfolioDetailsCommonModel
{
    #region Public and private properties

    public string? Icon { get; private set; }

    public string? Name { get; private set; }

    public string? Address { get; private set; }

    public string? Issuer { get; private set; }

    #endregion

    #region Public and private methods

    public void Update(PortfolioItemDto data)
    {
        Icon = data.Icon;
        Name = data.Name;
        Issuer = data.Issuer;
        // Address is filled from the item's Token value.
        Address = data.Token;
    }

    #endregion
}
