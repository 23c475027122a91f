/*
 * Renders a clickable button around its child content and calls the parent's OnClick callback only
 * when one is bound; the after-render override just calls the synchronous base method.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Wallet.UI.Components.Button;

public partial class Button : ComponentBase {
	[Parameter] public RenderFragment ChildContent { get; set; }
	[Parameter] public EventCallback OnClick { get; set; }


	protected override async Task OnAfterRenderAsync(bool firstRender) {
		base.OnAfterRender(firstRender);
	}

	private async Task Click() {
		if (OnClick.HasDelegate) {
			await OnClick.InvokeAsync();
		}
	}
}
