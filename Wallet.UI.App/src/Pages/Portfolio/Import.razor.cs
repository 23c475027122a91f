/*
 * Renders a fixed import page: a header with a back button and an accordion of two items whose
 * header and body are literal markup, with no model data and nothing loaded at initialization.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Portfolio;

[Authorize]
[Route("/portfolio/import")]
[Layout(typeof(LayoutWithFooter))]
public class Import : PageBase<object>
{
    /// <summary>
    /// No data is fetched, so the page has nothing to wait on before its first render; its model
    /// type is plain object.
    /// </summary>
    protected override async ValueTask OnPageInitializedAsync() {}


    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        __builder.AddComponentParameter(1, "Title", "Import");
        __builder.AddComponentParameter(2, "Header", "Import");
        __builder.AddComponentParameter(3, "ShowBackButton", true);
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n\r\n");
        __builder.OpenComponent<Wallet.UI.Components.Accordion.Accordion>(5);
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)((__builder2) =>
        {
            // The two items differ only in Id and in Expanded: this one is set to open, while the
            // second does not pass Expanded at all.
            __builder2.OpenComponent<Wallet.UI.Components.Accordion.AccordionItem>(7);
            __builder2.AddComponentParameter(8, "Id", "a2");
            __builder2.AddComponentParameter(9, "Class", "w-100");
            __builder2.AddComponentParameter(10, "Expanded", true);
            __builder2.AddAttribute(11, "Header", (RenderFragment)((__builder3) =>
            {
                // Header and body are added as raw markup strings, so their text is bound to no
                // field and changes only by editing these strings.
                __builder3.AddMarkupContent(12, "<div class=\"d-flex\"><div></div>\r\n                <div class=\"flex-grow-1\"><span class=\"font-16\">RTL</span><br>\r\n                    <span class=\"font-14\">gdfasdfasdfasfsasdf</span></div></div>");
            }));
            __builder2.AddAttribute(13, "Body", (RenderFragment)((__builder3) =>
            {
                __builder3.AddMarkupContent(14, "<div class=\"separated-detail-box\" style=\"padding: 0;\"><div><div class=\"flex-grow-1\">Issuer</div>\r\n                    <div>Wallert34895398452-08</div></div></div>");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(15, "\r\n    ");
            // Same header and body markup as the first item, under Id a1 and without the Expanded
            // parameter.
            __builder2.OpenComponent<Wallet.UI.Components.Accordion.AccordionItem>(16);
            __builder2.AddComponentParameter(17, "Id", "a1");
            __builder2.AddComponentParameter(18, "Class", "w-100");
            __builder2.AddAttribute(19, "Header", (RenderFragment)((__builder3) =>
            {
                __builder3.AddMarkupContent(20, "<div class=\"d-flex\"><div></div>\r\n                <div class=\"flex-grow-1\"><span class=\"font-16\">RTL</span><br>\r\n                    <span class=\"font-14\">gdfasdfasdfasfsasdf</span></div></div>");
            }));
            __builder2.AddAttribute(21, "Body", (RenderFragment)((__builder3) =>
            {
                __builder3.AddMarkupContent(22, "<div class=\"separated-detail-box\" style=\"padding: 0;\"><div><div class=\"flex-grow-1\">Issuer</div>\r\n                    <div>Wallert34895398452-08</div></div></div>");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
