using System.Collections.Generic;
using ZenriTro.Application.Dtos.Trustline;

namespace Wallet.UI.App.Models.Trustline;

/// <summary>
/// Items stays null until assigned, because nothing creates the list; the page assigns the
/// service's live collection, or a search result.
/// </summary>
public sealed class TrustlineModel
{
	public IReadOnlyList<TrustlineItemDto> Items { get; set; }
}
