/*
 * Shows an authorized page that asks how a wallet should be added. It renders a page header with a
 * back button, followed by fixed HTML with three links: create an account, import an account, or
 * open the wizard in read-only mode through its `readonly=true` query.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.PageHeader;

namespace Wallet.UI.App.Pages.Settings.Wallets;

[Authorize]
[Layout(typeof(LayoutSimple))]
[Route("/settings/wallets/new")]
public class New : PageBase<object>
{
    /// <summary>
    /// The read-only link sets the `readonly` query value, which `Wizard` binds to
    /// `_isReadonlyAccount`.
    /// </summary>
    private const string ChoiceMarkup =
        "<div class=\"d-flex justify-content-center align-items-center page-container\" style=\"height: calc(100vh - 120px);\">" +
        "<div class=\"text-center my-auto\"><h1 class=\"font-18\">How are you going to add new wallet?</h1>\r\n\r\n        " +
        "<div class=\"mt-24\"><a href=\"settings/wallets/add\" class=\"btn btn-ex btn-success w-100\"><span>Create an account</span></a></div>\r\n        " +
        "<div class=\"mt-20\"><a href=\"settings/wallets/import\" class=\"btn btn-ex btn-dark w-100\">Import account</a></div>\r\n        " +
        "<h2 class=\"font-14 divider-text\" style=\"margin-top: 50px; max-width: 120px; margin: 120px auto 21px auto;\">or add</h2>\r\n        " +
        "<div><a href=\"settings/wallets/wizard?readonly=true\" class=\"btn btn-ex btn-dark w-100\">Read only account</a></div></div></div>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The header sits in its own padded div so the padding does not apply to the choice markup
        // that follows.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "padding: 0 16px;");
        builder.OpenComponent<PageHeader>(2);
        builder.AddComponentParameter(3, "Title", "Add wallet");
        builder.AddComponentParameter(4, "Header", "Add wallet");
        builder.AddComponentParameter(5, "ShowBackButton", true);
        builder.AddComponentParameter(6, "Class", "page-container");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(7, "\r\n\r\n");
        // The whole block is emitted as one raw markup frame, so its anchors are plain links with
        // relative hrefs and have no component event handlers.
        builder.AddMarkupContent(8, ChoiceMarkup);
    }
}
