using ZenriTro.Application.Dtos.Portfolio;

namespace Wallet.UI.App.Models.Portfolio;

/// <summary>
/// Holds the list of portfolio items; it stays null until it is assigned.
/// </summary>
public sealed class PortfolioAllModel
{
    public List<PortfolioItemDto>? PortfolioItems { get; set; }

    public PortfolioAllModel()
    {
    }
}
