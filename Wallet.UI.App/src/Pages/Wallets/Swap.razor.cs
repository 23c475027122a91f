/*
 * Renders the swap page as fixed markup: a page header, two amount sections with a row of
 * percentage buttons between them, a rate and fee summary, and a Swap button placed in the
 * layout's footer section. No state is read, and no input or button has a handler, so the page
 * shows the same content on every render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.PageHeader;

namespace Wallet.UI.App.Pages.Wallets;

[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/wallets/swap")]
public class Swap  :PageBase<object>
{
    /// <summary>
    /// Nothing is loaded before rendering.
    /// </summary>
    protected override async ValueTask OnPageInitializedAsync()
    {
        
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Swap");
        builder.AddComponentParameter(2, "Header", "Swap");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.AddComponentParameter(4, "ShowSearchButton", false);
        builder.AddComponentParameter(5, "ShowAddButton", false);
        builder.CloseComponent();

        builder.AddMarkupContent(6, AmountSection(string.Empty, "From"));
        builder.AddMarkupContent(7,
            "<div class=\"d-flex justify-content-between pt-2\">" +
            "<button class=\"btn box p-3 w-100 mr-3\">10%</button>\n" +
            "<button class=\"btn box p-3 w-100 mr-3\">10%</button>\n" +
            "<button class=\"btn box p-3 w-100 mr-3\">10%</button>\n" +
            "<button class=\"btn box p-3 w-100 mr-3\">10%</button>\n" +
            "<button class=\"btn box p-3 w-100\">10%</button></div>\n");
        builder.AddMarkupContent(8, AmountSection(" class=\"pt-4\"", "To"));
        builder.AddMarkupContent(9,
            "<div class=\"box mt-4 p-3\">" +
            "<div class=\"d-flex justify-content-between\"><div class=\"text-secondary\">1 RTL</div>\n" +
            "<div class=\"text-right\">0.00025667 XRP</div></div>\n" +
            "<div class=\"d-flex justify-content-between pt-2\"><div class=\"text-secondary\">Fee</div>\n" +
            "<div class=\"text-right\">0.00025667 XRP</div></div>\n" +
            "<div class=\"text-danger text-center pt-4\">\n" +
            "By clicking send and after confirmation, you will not be able to cancel this transaction\n" +
            "</div></div>\n");

        // SectionContent hands its child content to the SectionOutlet with the same section name,
        // so the Swap button renders there instead of in the page body.
        builder.OpenComponent<SectionContent>(10);
        builder.AddComponentParameter(11, "SectionName", "footer");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(footer =>
            footer.AddMarkupContent(13,
                "<div class=\"container-fluid\"><button class=\"btn btn-success w-100 btn-ex mt-2\">Swap</button></div>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one labelled section with two inputs side by side. containerAttributes is inserted
    /// raw into the opening div, so the empty string gives a bare div and the "To" call adds a
    /// class attribute.
    /// </summary>
    private static string AmountSection(string containerAttributes, string label) =>
        $"<div{containerAttributes}><label class=\"text-secondary small\" for=\"exampleInputEmail1\">{label}</label>\n" +
        "<div class=\"d-flex\"><div class=\"flex-fill pr-1\"><input class=\"form-control\" style=\"height: 79px;\"></div>\n" +
        "<div class=\"flex-fill  pl-1\"><input class=\"form-control\" style=\"height: 79px;\"></div></div></div>\n";
}
