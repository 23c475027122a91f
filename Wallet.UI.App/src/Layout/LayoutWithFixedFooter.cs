/*
 * Arranges each page in three regions: a "header" section outlet, then a flex-column-16 div
 * holding the page Body followed by a "sub_page_content" outlet, then a "footer" outlet outside
 * that div, so pages can push content into those named slots.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Sections;

namespace Wallet.UI.App.Layout
{
    public class LayoutWithFixedFooter: LayoutComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<SectionOutlet>(0);
            builder.AddComponentParameter(1, "SectionName", "header");
            builder.CloseComponent();

            builder.AddMarkupContent(2, "\r\n<div class=\"flex-column-16\">\r\n    ");
            builder.AddContent(3, Body);
            builder.AddMarkupContent(4, "\r\n    ");
            builder.OpenComponent<SectionOutlet>(5);
            builder.AddComponentParameter(6, "SectionName", "sub_page_content");
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\r\n</div>\r\n");
            // Placed after the closing div, so footer content sits outside the column that holds
            // the page body.
            builder.OpenComponent<SectionOutlet>(8);
            builder.AddComponentParameter(9, "SectionName", "footer");
            builder.CloseComponent();
        }
    }
}
