using System.Collections.Generic;
using ZenriTro.Application.Dtos.Trustline;

namespace Wallet.UI.App.Models.Trustline;

/// <summary>
/// Items stays null until assigned, because nothing creates the list.
/// </summary>
public sealed class TrustlineModel
{
	public List<TrustlineItemDto> Items { get; set; }
}
