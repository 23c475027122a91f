/*
 * Loads the wallet folder tree once when the page starts and renders it as an accordion with one
 * item per folder, each listing its wallets as links to their edit pages. Model stays null until
 * GetTreeAsync returns, and the accordion is skipped while Model or its Data is null, so the
 * header, the add-folder link and the footer render before the folders do. The "Add new wallet"
 * button is sent to the layout's "footer" section rather than drawn inline. BuildRenderTree reads
 * only Model, so a new tree shows only after Model is replaced and the page rerenders.
 */
#pragma warning disable 1591

namespace Wallet.UI.App.Pages.Settings.Account
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.JSInterop;
    using Microsoft.AspNetCore.Authorization;
    using Wallet.UI.App.Layout;
    using DRAROVIO.Blazor.Components;
    using System.Security.Claims;
    using Wallet.UI.App;
    using Wallet.UI.Components;
    using Wallet.UI.Components.Accordion;
    using Wallet.UI.Components.Label;
    using Wallet.UI.Components.PageHeader;
    using Wallet.UI.Components.SeparatedText;
    using Microsoft.AspNetCore.Components.Sections;
    using Microsoft.AspNetCore.Components.Authorization;
    using System.ComponentModel.DataAnnotations;
    using Wallet.UI.App.Models.Settings;
    using ZenriTro.Application.Dtos.Wallet;

    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(LayoutWithFixedFooter))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/settings/account/")]
    [Microsoft.AspNetCore.Components.RouteAttribute("/settings/account/index")]
    public partial class Index : PageBase<SettingsAccountListModel>
    {
        #pragma warning disable 1998
        protected override async ValueTask OnPageInitializedAsync()
        {
            // Model is assigned only after the await completes, so any render before that sees a
            // null Model and shows no folders.
            Model = new SettingsAccountListModel
            {
                Data = await _walletService.GetTreeAsync(true)
            };
        }
        #pragma warning restore 1998

        /// <summary>
        /// Sequence numbers are fixed constants, and the ones inside the loops repeat on every
        /// pass, so the renderer matches each folder or wallet row against the one at the same
        /// position in the previous render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageHeader>(0);
            builder.AddComponentParameter(1, "Title", "Wallets");
            builder.AddComponentParameter(2, "Header", "Wallets");
            builder.AddComponentParameter(3, "ShowBackButton", true);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n\r\n");
            // This class is applied to the wallet links below so their text keeps a light color
            // instead of the default link styling.
            builder.AddMarkupContent(5, "<style>\r\n    .settings-account-header {\r\n        color: #F9F9F9;\r\n    }\r\n</style>\r\n\r\n");

            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "href", "./settings/account/folder");
            builder.AddAttribute(8, "class", "btn btn-dark btn-ex w-100 icon icon-add font-16");
            builder.AddAttribute(9, "style", "background-position-y: center; background-position-x: 10px; padding-left: 40px; height: 56px; background-color: #1B1B1B; justify-content: start;");
            builder.AddMarkupContent(10, "\r\n    Add new folder\r\n");
            builder.CloseElement();

            // An empty Data list still passes this check and renders an accordion with no items,
            // because there is no separate empty-state template.
            if (Model != null && Model.Data != null)
            {
                builder.OpenComponent<Accordion>(11);
                builder.AddComponentParameter(12, "Id", "wallet");
                builder.AddComponentParameter(13, "Class", "pt-16");
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(accordionBuilder =>
                {
                    // The ChildContent fragment reads Model.Data when the accordion renders it,
                    // not when the fragment is created.
                    foreach (WalletFolderWithWalletDto folder in Model.Data)
                    {
                        accordionBuilder.OpenComponent<AccordionItem>(15);
                        // A folder starts expanded only when ContainActiveWallet is true, so the
                        // folder that holds the active wallet opens by default.
                        accordionBuilder.AddComponentParameter(16, "Expanded", folder.ContainActiveWallet);
                        accordionBuilder.AddAttribute(17, "Header", (RenderFragment)(headerBuilder =>
                        {
                            headerBuilder.AddContent(18, folder.Name);
                            // The non-breaking space keeps the wallet count on the same line as
                            // the folder name.
                            headerBuilder.AddContent(19, "\u00A0");
                            headerBuilder.OpenElement(20, "sup");
                            headerBuilder.AddAttribute(21, "class", "text-secondary");
                            headerBuilder.AddAttribute(22, "style", "padding-left: 1px; font-size: 13px;");
                            headerBuilder.AddContent(23, "(");
                            // The count goes inside parentheses in a superscript, so a folder
                            // named "Main" with three wallets shows "Main (3)". Wallets is read
                            // here and enumerated in the body, so every folder must carry a
                            // non-null list.
                            headerBuilder.AddContent(24, folder.Wallets.Count);
                            headerBuilder.AddContent(25, ")");
                            headerBuilder.CloseElement();
                        }));
                        accordionBuilder.AddAttribute(26, "Body", (RenderFragment)(bodyBuilder =>
                        {
                            foreach (WalletDto wallet in folder.Wallets)
                            {
                                bodyBuilder.OpenElement(27, "a");
                                // Each row links to the edit page by wallet Id, so Id 5 gives
                                // "./settings/account/edit/5".
                                bodyBuilder.AddAttribute(28, "href", $"./settings/account/edit/{wallet.Id}");
                                bodyBuilder.AddAttribute(29, "class", "d-flex align-items-center settings-account-header");
                                bodyBuilder.AddAttribute(30, "style", "gap: 12px; padding: 12px 0px;");

                                bodyBuilder.OpenElement(31, "img");
                                // Color is placed straight after the PNG data URI header, so it
                                // must hold raw base64 image data with no prefix of its own.
                                bodyBuilder.AddAttribute(32, "src", "data:image/png;base64," + wallet.Color);
                                bodyBuilder.AddAttribute(33, "style", "width: 28px; height: 28px; border-radius: 14px;");
                                bodyBuilder.CloseElement();
                                bodyBuilder.AddMarkupContent(34, "\r\n                            ");

                                bodyBuilder.OpenElement(35, "div");
                                bodyBuilder.AddAttribute(36, "class", "flex-grow-1 overflow-hidden d-flex flex-column");

                                bodyBuilder.OpenComponent<SeparatedText>(37);
                                bodyBuilder.AddComponentParameter(38, "Value", wallet.Address);
                                bodyBuilder.AddComponentParameter(39, "Class", "font-16");
                                bodyBuilder.CloseComponent();
                                bodyBuilder.AddMarkupContent(40, "\r\n                                ");

                                bodyBuilder.OpenComponent<SeparatedText>(41);
                                bodyBuilder.AddComponentParameter(42, "Value", wallet.Name);
                                bodyBuilder.AddComponentParameter(43, "Class", "text-secondary font-14");
                                bodyBuilder.CloseComponent();
                                bodyBuilder.AddMarkupContent(44, "\r\n                                ");

                                bodyBuilder.OpenElement(45, "div");
                                bodyBuilder.AddAttribute(46, "style", "padding-top: 8px; height: 32px;");
                                bodyBuilder.OpenComponent<Label>(47);
                                // IsReadOnly drives both the text and the label style together:
                                // true gives "read only" with Warning, false gives "full access"
                                // with Success.
                                bodyBuilder.AddComponentParameter(48, "Text", wallet.IsReadOnly ? "read only" : "full access");
                                bodyBuilder.AddComponentParameter(49, "Type", wallet.IsReadOnly ? LabelTypes.Warning : LabelTypes.Success);
                                bodyBuilder.AddComponentParameter(50, "Class", "font-12");
                                bodyBuilder.CloseComponent();
                                bodyBuilder.CloseElement();

                                bodyBuilder.CloseElement();
                                // The edit icon is written inside the anchor before it closes on
                                // the next line, so clicking the icon follows the same edit link.
                                bodyBuilder.AddMarkupContent(51, "\r\n                            <div class=\"icon icon-24 icon-edit\"></div>");
                                bodyBuilder.CloseElement();
                            }

                            // Folders whose Id is -1 get no "Edit folder" button. Every other
                            // folder links to its own folder page, for example Id 2 gives
                            // "./settings/account/folder/2".
                            if (folder.Id != -1)
                            {
                                bodyBuilder.OpenElement(52, "div");
                                bodyBuilder.AddAttribute(53, "style", "border-top: solid 1px #272727; padding-top: 12px; width: 100%; text-align: center;");
                                bodyBuilder.OpenElement(54, "a");
                                bodyBuilder.AddAttribute(55, "href", $"./settings/account/folder/{folder.Id}");
                                bodyBuilder.AddAttribute(56, "class", "btn btn-sm w-50");
                                bodyBuilder.AddAttribute(57, "style", "background: #2D2D2D;");
                                bodyBuilder.AddContent(58, "Edit folder");
                                bodyBuilder.CloseElement();
                                bodyBuilder.CloseElement();
                            }
                        }));
                        accordionBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            // SectionContent hands this markup to the layout's "footer" section, so the button
            // appears wherever the layout places that section and not at this point in the page.
            builder.OpenComponent<SectionContent>(59);
            builder.AddComponentParameter(60, "SectionName", "footer");
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(footerBuilder =>
            {
                footerBuilder.OpenElement(62, "div");
                footerBuilder.AddAttribute(63, "class", "container-fluid");
                footerBuilder.OpenElement(64, "a");
                footerBuilder.AddAttribute(65, "href", "./settings/wallets/new");
                footerBuilder.AddAttribute(66, "class", "btn btn-success w-100 btn-ex mt-2");
                footerBuilder.AddContent(67, "Add new wallet");
                footerBuilder.CloseElement();
                footerBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The framework fills this property before initialization runs, and OnPageInitializedAsync
        /// relies on it to load the folder tree.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ZenriTro.Application.Services.Wallet.IWalletsService _walletService { get; set; } = default!;
    }
}
#pragma warning restore 1591
