/*
 * Loads one wallet by the route Id, plus all folders, into the page model. It renders a read-only
 * account box with a copy button, an editable name box, a folder drop-down and a footer delete
 * button. The header back button saves first: SaveAsync checks that the drop-down has an active
 * item, sends Model.EditCommand to the wallets service, and only then navigates back. The
 * drop-down reference is captured while rendering, so SaveAsync depends on a render having
 * happened. Deleting asks for confirmation and, when no wallets remain, goes to the new-wallet
 * page and then calls Clear on the navigation service.
 */
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Settings;
using Wallet.UI.Components.DropDown;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.TextBox;
using Wallet.UI.Core.Services;

namespace Wallet.UI.App.Pages.Settings.Account;

[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/account/edit/{Id:int}")]
public class Edit : PageBase<SettingsAccountEditModel>
{
	/// <summary>
	/// SaveAsync sets this, and each render passes it to the drop-down's IsValid parameter, so a
	/// failed save marks the folder field invalid. It starts true so the field is not flagged
	/// before any save.
	/// </summary>
	private bool IsFolderValid = true;

	/// <summary>
	/// Assigned by the component reference capture in BuildRenderTree, so it is null until the
	/// first render completes; SaveAsync reads its ActiveItem.
	/// </summary>
	private DropDown<WalletFolderDto> foldersDropDown;

	[Inject]
	private ISessionStorageService _sessionStorageService { get; set; }

	[Inject]
	private IWalletFolderService _walletFolderService { get; set; }

	[Inject]
	private IWalletsService _walletsService { get; set; }

	[Inject]
	private INotificationService _notificationService { get; set; }

	[Parameter]
	public int? Id { get; set; }

	protected override async ValueTask OnPageInitializedAsync()
	{
		// The model is built only when Id is set; the wallet lookup and the folder list are
		// awaited one after the other.
		if (Id != null)
		{
			var wallet = await _walletsService.GetByIdAsync(Id.Value);

			// The wallet's Name goes into the command's Description, so the "Wallet name" box
			// edits Description. Address is kept apart in Account for display only.
			Model = new SettingsAccountEditModel()
			{
				Folders = await _walletFolderService.GetAllAsync(),

				Account = wallet.Address,
				EditCommand = new EditWalletCommand()
				{
					Id = wallet.Id,
					FolderId = wallet.FolderId,
					Description = wallet.Name,
				}
			};
		}
	}


	/// <summary>
	/// Returns -1 when no folder is active, otherwise the Id of the wallet returned by UpdateAsync;
	/// callers read -1 as "stay on this page".
	/// </summary>
	private async ValueTask<int> SaveAsync()
	{
		// Validity comes from the drop-down's ActiveItem, not from Model.EditCommand.FolderId.
		IsFolderValid = foldersDropDown.ActiveItem != null;
		if (!IsFolderValid)
			return -1;

		var wallet = await _walletsService.UpdateAsync(Model.EditCommand);

		return wallet.Id;
	}


	/// <summary>
	/// Every back press saves; if the folder check fails the user stays here and the next render
	/// shows the folder field as invalid.
	/// </summary>
	private async Task BackButtonClick()
	{
		var walletId = await SaveAsync();
		if (walletId == -1)
			return;

		appNavigation.Back();
	}


	private async Task DeleteClick()
	{
		var confirm = await _notificationService.Confirm("Delete wallet?",
			$"Are you sure you want to delete wallet?", "Delete", "Cancel");

		if (confirm)
		{
			// Deletes by the route Id rather than EditCommand.Id; both were taken from the same
			// wallet during initialization.
			await _walletsService.DeleteAsync(Id.Value);

			var count = await _walletsService.CountAsync();
			// The remaining count picks the destination: deleting the only wallet gives 0, so the
			// user is sent to the new-wallet page instead of back.
			if (count == 0)
			{
				appNavigation.GoTo("./settings/wallets/new");
				appNavigation.Clear();
			}
			else
			{
				appNavigation.Back();
			}
		}
	}


	protected async Task FolderChanged(DropDownChangeEventArgs<WalletFolderDto> args)
	{
		// Keeps the command's FolderId in step with the selection; args.Item is read without a
		// null check.
		Model.EditCommand.FolderId = args.Item.Id;
	}


	/// <summary>
	/// Sequence numbers are fixed per source position, as RenderTreeBuilder diffing expects; gaps
	/// are allowed, but reusing or reordering them would mismatch frames between renders.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PageHeader>(0);
		builder.AddComponentParameter(1, "Title", "Edit wallet");
		builder.AddComponentParameter(2, "Header", "Edit wallet");
		builder.AddComponentParameter(3, "ShowBackButton", true);
		builder.AddComponentParameter(4, "OnBackButtonClick", EventCallback.Factory.Create(this, BackButtonClick));
		builder.CloseComponent();

		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "d-flex flex-column");
		builder.AddAttribute(8, "style", "gap: 16px;");

		builder.OpenComponent<TextBox>(9);
		builder.AddComponentParameter(10, "Label", "Account");
		builder.AddComponentParameter(11, "Class", "w-100");
		builder.AddComponentParameter(12, "ReadOnly", true);
		builder.AddComponentParameter(13, "ShowCopyToClipboardButton", true);
		builder.AddComponentParameter(14, "Value", Model.Account);
		// The box is read-only, yet this callback still writes any value back to Model.Account.
		builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.Account = value; }));
		builder.CloseComponent();

		builder.OpenComponent<TextBox>(17);
		builder.AddComponentParameter(18, "Label", "Wallet name");
		builder.AddComponentParameter(19, "Class", "w-100");
		builder.AddComponentParameter(20, "Value", Model.EditCommand.Description);
		builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.EditCommand.Description = value; }));
		builder.CloseComponent();

		builder.OpenComponent<DropDown<WalletFolderDto>>(23);
		builder.AddComponentParameter(24, "Label", "Folder");
		builder.AddComponentParameter(25, "PopupHeaderText", "Select folder");
		// KeyField supplies each folder's Id as its key, which pairs with ActiveItemKeyValue
		// below; ValueField supplies Name as the shown text.
		builder.AddComponentParameter(26, "KeyField", new Func<WalletFolderDto, object>(folder => folder.Id));
		builder.AddComponentParameter(27, "ValueField", new Func<WalletFolderDto, object>(folder => folder.Name));
		builder.AddComponentParameter(28, "Items", Model.Folders);
		builder.AddComponentParameter(29, "ActiveItemKeyValue", Model.EditCommand.FolderId);
		builder.AddComponentParameter(30, "OnSelectionChanged", EventCallback.Factory.Create<DropDownChangeEventArgs<WalletFolderDto>>(this, FolderChanged));
		builder.AddComponentParameter(31, "IsValid", IsFolderValid);
		builder.AddComponentParameter(32, "Class", "w-100");
		// The active template guards both item and item.Item with ?., so an empty selection
		// renders no text; the item template guards only Item.
		builder.AddAttribute(33, "ActiveTemplate", new RenderFragment<DropDownItem<WalletFolderDto>>(item => templateBuilder =>
		{
			templateBuilder.AddContent(34, item?.Item?.Name);
		}));
		builder.AddAttribute(35, "ItemTemplate", new RenderFragment<DropDownItem<WalletFolderDto>>(item => templateBuilder =>
		{
			templateBuilder.AddContent(36, item.Item?.Name);
		}));
		builder.AddComponentReferenceCapture(37, value => foldersDropDown = (DropDown<WalletFolderDto>)value);
		builder.CloseComponent();

		builder.CloseElement();

		// SectionContent named "footer" places the Remove button in that named section rather than
		// inline with the form.
		builder.OpenComponent<SectionContent>(39);
		builder.AddComponentParameter(40, "SectionName", "footer");
		builder.AddAttribute(41, "ChildContent", new RenderFragment(footerBuilder =>
		{
			footerBuilder.OpenElement(42, "div");
			footerBuilder.AddAttribute(43, "class", "d-flex p-round-16 btn-block");
			footerBuilder.AddAttribute(44, "style", "padding-top: 0;");
			footerBuilder.OpenElement(45, "div");
			footerBuilder.AddAttribute(46, "class", "w-100");
			footerBuilder.OpenElement(47, "button");
			footerBuilder.AddAttribute(48, "class", "btn btn-danger btn-ex w-100");
			footerBuilder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteClick));
			footerBuilder.AddContent(50, "Remove wallet");
			footerBuilder.CloseElement();
			footerBuilder.CloseElement();
			footerBuilder.CloseElement();
		}));
		builder.CloseComponent();
	}
}
