/*
 * Lists active connection sessions and lets the user drop one or erase all stored data. The list
 * comes from walletConnectService.GetAllActiveSessions and is handed to the model by UpdateData.
 * UpdateData runs at initialization and again after each drop or erase prompt, whether or not the
 * user confirmed. Each row is a WalletConnectListItem whose delete callback closes over that row's
 * session Topic. Service calls run inside ExecuteAsync from the page base, and only the drop path
 * catches errors here, reporting them as an error snackbar message.
 */
using ZenriTro.Application.Dtos.WalletConnect;
using ZenriTro.Application.Services.WalletConnect;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Wallet.UI.App.Components.Common;
using Wallet.UI.App.Components.LoadingTemplates;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.WalletConnect;
using Wallet.UI.App.Pages.Settings.Security.Components;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.RepeatableContent;
using Wallet.UI.Core.Services;


namespace Wallet.UI.App.Pages.Settings.Security;

[Route("/settings/security/wallet-connect")]
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
public class WalletConnect : PageBase<WalletConnectSessionAllModel>
{
	[Inject]
	private INotificationService notificationService { get; set; }

	[Inject]
	private IWalletConnectService walletConnectService { get; set; }


	/// <summary>
	/// UpdateData is synchronous, so initialization completes without awaiting anything.
	/// </summary>
	protected override async ValueTask OnPageInitializedAsync()
	{
		UpdateData();
	}


	/// <summary>
	/// The topic picks which session the service drops; it comes from the row that raised the
	/// delete.
	/// </summary>
	protected async Task DeleteSession(string topic)
	{
		var confirm = await notificationService.Confirm("Drop session",
			"Are you sure you want to drop session?", "Yes, I'm sure", "Cancel");

		if (confirm)
		{
			await ExecuteAsync(async () =>
				{
					try
					{
						// Any exception from dropping is caught and reported here, so the list
						// below is still reloaded.
						await walletConnectService.DropSessionAsync(topic);
					}
					catch (Exception ex)
					{
						snackbarService.AddMessage(ZenriTro.Application.Services.Snackbar.SnackMessageType.Error, "Error", ex.Message);
					}
				}
			);
		}
		// Runs even when the prompt was cancelled, reloading the list from the service each time.
		UpdateData();
	}


	/// <summary>
	/// Bound to the footer "Drop all" button; ClearAsync runs only after confirmation, and the list
	/// is reloaded afterwards either way.
	/// </summary>
	protected async Task EraseDAppDataClickAsync()
	{
		var confirm = await notificationService.Confirm("Erase all WC data",
			"Are you sure you want to erase all WC data?", "Yes, I'm sure", "Cancel");

		if (confirm)
		{
			await ExecuteAsync(async () =>
			{
				await walletConnectService.ClearAsync();
			});
		}
		UpdateData();
	}


	/// <summary>
	/// The sessions are fetched synchronously and passed through SetSessions; Model.Sessions and
	/// Model.IsLoaded feed the list component on the next render.
	/// </summary>
	private void UpdateData()
	{
		Model.SetSessions(walletConnectService.GetAllActiveSessions());
	}


	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PageHeader>(0);
		builder.AddComponentParameter(1, "Title", "Wallet connect");
		builder.AddComponentParameter(2, "Header", "Wallet connect");
		builder.AddComponentParameter(3, "ShowBackButton", true);
		builder.CloseComponent();

		builder.AddMarkupContent(5, "<style>\r\n    .settings-security-label-wihout-padding {\r\n        padding-left: 0!important;\r\n        padding-right: 0!important;\r\n    }\r\n</style>\r\n\r\n");

		// RepeatableContent gets three templates: one per session row, an empty-state
		// NoDataTemplate, and a loading placeholder. Sessions and IsLoaded are its inputs for
		// choosing among them.
		builder.OpenComponent<RepeatableContent<WalletConnectSessionDto>>(6);
		builder.AddComponentParameter(7, "Source", Model.Sessions);
		builder.AddComponentParameter(8, "IsLoaded", Model.IsLoaded);
		builder.AddComponentParameter(9, "Class", "flex-column-12");
		builder.AddAttribute(10, "ItemTemplate", new RenderFragment<WalletConnectSessionDto>(session => itemBuilder =>
		{
			itemBuilder.OpenComponent<WalletConnectListItem>(11);
			itemBuilder.AddComponentParameter(12, "Session", session);
			// The lambda captures each row's own session, so every row's callback drops its own
			// topic rather than the last one rendered.
			itemBuilder.AddComponentParameter(13, "OnDeleteClick", EventCallback.Factory.Create(this, () => DeleteSession(session.Topic)));
			itemBuilder.CloseComponent();
		}));
		builder.AddAttribute(14, "NoContentTemplate", new RenderFragment(templateBuilder =>
		{
			templateBuilder.OpenComponent<NoDataTemplate>(15);
			templateBuilder.AddComponentParameter(16, "IconClass", "icon-no-information");
			templateBuilder.AddComponentParameter(17, "Text", "No connections");
			templateBuilder.AddComponentParameter(18, "Description", "Use all the features of the application!");
			templateBuilder.CloseComponent();
		}));
		builder.AddAttribute(19, "LoadingContentTemplate", new RenderFragment(templateBuilder =>
		{
			templateBuilder.OpenComponent<LoadingTemplateListItem>(20);
			templateBuilder.CloseComponent();
		}));
		builder.CloseComponent();

		// Like the other settings pages, the action button goes into the section named "footer"
		// rather than inline after the list.
		builder.OpenComponent<SectionContent>(22);
		builder.AddComponentParameter(23, "SectionName", "footer");
		builder.AddAttribute(24, "ChildContent", new RenderFragment(footerBuilder =>
		{
			footerBuilder.OpenElement(25, "div");
			footerBuilder.AddAttribute(26, "class", "container-fluid flex-16");
			footerBuilder.OpenElement(27, "button");
			footerBuilder.AddAttribute(28, "class", "btn btn-ex btn-danger w-100 btn-lg");
			footerBuilder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EraseDAppDataClickAsync));
			footerBuilder.AddContent(30, "Drop all");
			footerBuilder.CloseElement();
			footerBuilder.CloseElement();
		}));
		builder.CloseComponent();
	}
}
