using ZenriTro.Application.Dtos.Portfolio;

namespace Wallet.UI.App.Models.Portfolio;

/// <summary>
/// Holds the list of portfolio items (the service's live collection, or a search result); it
/// stays null until it is assigned.
/// </summary>
public sealed class PortfolioAllModel
{
    public IReadOnlyList<PortfolioItemDto>? PortfolioItems { get; set; }

    public PortfolioAllModel()
    {
    }
}
