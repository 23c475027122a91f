/*
 * Renders one connection session as a row with its icon, name and account, plus a delete link. The
 * link hands the click to the parent through OnDeleteClick. While the parent's handler is awaited,
 * showLoader swaps the link for a spinner and a semi-transparent overlay, then restores it after
 * the handler completes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenriTro.Application.Dtos.WalletConnect;
using Wallet.UI.Components.SeparatedText;

namespace Wallet.UI.App.Pages.Settings.Security.Components;

public class WalletConnectListItem : ComponentBase
{
	private bool showLoader = false;

	[Parameter]
	public WalletConnectSessionDto Session { get; set; }

	[Parameter]
	public EventCallback OnDeleteClick { get; set; }


	/// <summary>
	/// showLoader is set before the await, so the render Blazor performs when the handler first
	/// yields shows the spinner. Clearing it is picked up by the render that follows completion.
	/// </summary>
	private async Task DeleteClick()
	{
		showLoader = true;
		// With no delegate bound, the flag is set and cleared without an await in between, so the
		// row shows no change.
		if (OnDeleteClick.HasDelegate)
		{
			await OnDeleteClick.InvokeAsync();
		}
		showLoader = false;
	}


	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "box flex-12 p-round-12 align-items-center");
		builder.AddAttribute(2, "style", "position: relative;");

		builder.OpenElement(3, "img");
		// Session must be supplied before rendering; its Icon, Name and Account are read directly.
		builder.AddAttribute(4, "src", Session.Icon);
		builder.AddAttribute(5, "class", "icon-28 icon-rounded");
		builder.CloseElement();

		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "flex-grow-1 flex-column-2  overflow-hidden");
		builder.OpenComponent<SeparatedText>(9);
		builder.AddComponentParameter(10, "Value", Session.Name);
		builder.AddComponentParameter(11, "Class", "font-16");
		builder.CloseComponent();
		builder.OpenComponent<SeparatedText>(13);
		builder.AddComponentParameter(14, "Value", Session.Account);
		builder.AddComponentParameter(15, "Class", "font-14 text-secondary");
		builder.CloseComponent();
		builder.CloseElement();

		// The spinner and overlay replace the delete link, so a second click cannot start while
		// the first is pending.
		if (showLoader)
		{
			builder.AddMarkupContent(16, "<div style=\"min-width: 32px; padding: 4px; text-align: center;\"><div class=\"spinner-border\" style=\"color: #FFF; width: 20px; height: 20px; font-size: 8px;\" role=\"status\"></div></div>\r\n\t\t<div class=\"layer-overlay\" style=\"display: block; opacity: .45;\"></div>");
		}
		else
		{
			builder.OpenElement(17, "div");
			builder.OpenElement(18, "a");
			builder.AddAttribute(19, "class", "d-block p-3 icon-32 bg-center icon-delete");
			builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteClick));
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.CloseElement();
	}
}
