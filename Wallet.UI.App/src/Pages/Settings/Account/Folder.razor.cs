/*
 * Serves both adding and editing a wallet folder. With a route Id it loads that folder's name and
 * shows "Edit folder" with a Remove button; without one it shows "Add new folder" with a save
 * button. The text box writes into the private name field, and SaveAsync checks it is not blank,
 * then updates the folder or adds a new one and returns its Id, or -1 on failed validation. After
 * creating, a callback URL from session storage, if present, receives the new Id as a folderId
 * argument; otherwise the page goes back.
 */
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using System;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Settings;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.TextBox;
using Wallet.UI.Core.Services;

namespace Wallet.UI.App.Pages.Settings.Account;

[Route("/settings/account/folder")]
[Route("/settings/account/folder/{Id:int?}")]
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
public class Folder : PageBase<SettingsAccountListModel>
{
	/// <summary>
	/// Passed to the text box's IsValid on each render; only Validate changes it.
	/// </summary>
	private bool isValid = true;

	private string name;
	/// <summary>
	/// Set once during initialization from whether Id is present, and used for both the title and
	/// the header.
	/// </summary>
	private string headerText;

	[Inject]
	private ISessionStorageService _sessionStorageService { get; set; }

	[Inject]
	private IWalletFolderService _walletFolderService { get; set; }

	[Inject]
	private INotificationService _notificationService { get; set; }

	[Parameter]
	public int? Id { get; set; }


	protected override async ValueTask OnPageInitializedAsync()
	{
		if (Id != null)
		{
			var folder = await _walletFolderService.GetByIdAsync(Id.Value);
			// An unknown Id throws instead of falling back to add mode.
			if (folder == null)
				throw new Exception($"Folder with id {Id} not found");

			name = folder.Name;

			headerText = "Edit folder";
		}
		else
		{
			headerText = "Add new folder";
		}
	}

	/// <summary>
	/// Both stores the result for rendering and returns it; null, empty or whitespace-only names
	/// such as "  " are rejected.
	/// </summary>
	private bool Validate()
	{
		isValid = !string.IsNullOrWhiteSpace(name);

		return isValid;
	}


	private async Task<int> SaveAsync()
	{
		if (!Validate())
			return -1;

		// Editing returns the route Id itself; adding returns the Id of the DTO the service
		// creates.
		if (Id != null)
		{
			await _walletFolderService.UpdateAsync(Id.Value, name);
			return Id.Value;
		}

		var folderDto = await _walletFolderService.AddAsync(name);
		return folderDto.Id;
	}


	private async Task BackButtonClick()
	{
		// An untouched add form leads to navigating back, and nothing is created.
		if (Id == null && string.IsNullOrWhiteSpace(name))
			appNavigation.Back();

		var folderId = await SaveAsync();
		if (folderId == -1)
			return;

		appNavigation.Back();
	}


	private async Task DeleteFolderClick()
	{
		var confirm = await _notificationService.Confirm("Delete folder?",
			"Are you sure you want to delete folder", "Delete", "Cancel");

		if (confirm)
		{
			// The Remove button is rendered only when Id is set, so Id has a value whenever this
			// runs.
			await _walletFolderService.DeleteAsync(Id!.Value);

			appNavigation.Back();
		}
	}


	private async Task OnCreateClick()
	{
		var folderId = await SaveAsync();
		if (folderId == -1)
			return;

		// Runs only after a successful save, so folderId is a real Id and never -1.
		var callbackUrl = await _sessionStorageService.GetAsync(SessionStorageKeys.CallbackUrl);
		// The Id is joined with "&" and no "?" is added: a callback of "/wallets/new?step=2" with
		// folder 7 gives "/wallets/new?step=2&folderId=7".
		if (string.IsNullOrWhiteSpace(callbackUrl))
			appNavigation.Back();
		else
			appNavigation.GoTo($"{callbackUrl}&folderId={folderId}");
	}


	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PageHeader>(0);
		builder.AddComponentParameter(1, "Title", headerText);
		builder.AddComponentParameter(2, "Header", headerText);
		builder.AddComponentParameter(3, "ShowBackButton", true);
		builder.AddComponentParameter(4, "OnBackButtonClick", EventCallback.Factory.Create(this, BackButtonClick));
		builder.CloseComponent();

		builder.OpenComponent<TextBox>(6);
		builder.AddComponentParameter(7, "Label", "Folder");
		builder.AddComponentParameter(8, "Placeholder", "Folder name");
		builder.AddComponentParameter(9, "IsValid", isValid);
		builder.AddComponentParameter(10, "Value", name);
		builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { name = value; }));
		builder.CloseComponent();

		builder.OpenComponent<SectionContent>(13);
		builder.AddComponentParameter(14, "SectionName", "footer");
		builder.AddAttribute(15, "ChildContent", new RenderFragment(footerBuilder =>
		{
			footerBuilder.OpenElement(16, "div");
			footerBuilder.AddAttribute(17, "class", "d-flex p-round-16 btn-block");
			footerBuilder.OpenElement(18, "div");
			footerBuilder.AddAttribute(19, "class", "w-100");
			// The two branches use distinct sequence numbers (20–23 and 24–27), so the diff treats
			// the Remove and save buttons as different frames.
			if (Id != null)
			{
				footerBuilder.OpenElement(20, "button");
				footerBuilder.AddAttribute(21, "class", "btn btn-danger btn-ex mt-2 w-100");
				footerBuilder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteFolderClick));
				footerBuilder.AddContent(23, "Remove folder");
				footerBuilder.CloseElement();
			}
			else
			{
				footerBuilder.OpenElement(24, "button");
				footerBuilder.AddAttribute(25, "class", "btn btn-success btn-ex mt-2 w-100");
				footerBuilder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateClick));
				footerBuilder.AddContent(27, "Save and add folder");
				footerBuilder.CloseElement();
			}
			footerBuilder.CloseElement();
			footerBuilder.CloseElement();
		}));
		builder.CloseComponent();
	}
}
