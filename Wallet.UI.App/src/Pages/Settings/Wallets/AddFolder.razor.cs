/*
 * Page for creating a wallet folder and returning to whichever page sent the user here. A text box
 * writes the typed name into the name property. Saving adds the folder through the folder service,
 * reads a callback URL from session storage and navigates to it with "&folderId=" and the new
 * folder's id appended. The earlier page must have stored that URL, and the URL must already have
 * a query string, because the id is joined with '&'.
 */
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings.Wallets
{
    [Authorize]
    [Layout(typeof(LayoutWithFixedFooter))]
    [Route("/settings/wallets/add-folder")]
    public class AddFolder : PageBase<object>
    {
        [Inject] private ISessionStorageService _sessionStorageService { get; set; }
        [Inject] private IWalletFolderService _walletFolderService { get; set; }

        /// <summary>
        /// Null until the user types into the text box; it is passed to AddAsync as it is.
        /// </summary>
        private string name { get; set; }

        private async Task OnCreateClick()
        {
            var folder = await _walletFolderService.AddAsync(name);
            // Example: a stored callback of "settings/wallets/edit?x=1" and a new folder with id 7
            // lead to "settings/wallets/edit?x=1&folderId=7". If no URL is stored, a null callback
            // interpolates as an empty string, giving "&folderId=7".
            var callback = await _sessionStorageService.GetAsync(ZenriTro.Application.Constants.SessionStorageKeys.CallbackUrl);

            appNavigation.GoTo($"{callback}&folderId={folder.Id}");
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
            __builder.AddComponentParameter(1, "Title", "New folder");
            __builder.AddComponentParameter(2, "Header", "New folder");
            __builder.AddComponentParameter(3, "ShowBackButton", true);
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\r\n\r\n");

            __builder.OpenComponent<Wallet.UI.Components.TextBox.TextBox>(5);
            __builder.AddComponentParameter(6, "Label", "Folder");
            __builder.AddComponentParameter(7, "Value", name);
            // ValueChanged stores each new value in name; because the callback targets this
            // component, it re-renders afterwards.
            __builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => name = value));
            __builder.CloseComponent();
            __builder.AddMarkupContent(9, "\r\n\r\n");

            __builder.OpenComponent<SectionContent>(10);
            __builder.AddComponentParameter(11, "SectionName", "footer");
            // The footer holds one full-width Save button, added to the section named "footer".
            __builder.AddAttribute(12, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(13, "div");
                footer.AddAttribute(14, "class", "d-flex p-round-16 btn-block");
                footer.OpenElement(15, "div");
                footer.AddAttribute(16, "class", "w-100");
                footer.OpenElement(17, "button");
                footer.AddAttribute(18, "class", "btn btn-success btn-ex w-100");
                // OnCreateClick returns a Task, which the event callback awaits before
                // re-rendering.
                footer.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateClick));
                footer.AddContent(20, "Save and add folder");
                footer.CloseElement();
                footer.CloseElement();
                footer.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }
}
