/*
 * Builds the Back and Next footer by hand with a RenderTreeBuilder: an outer flex row holding two
 * half-width cells, each with one button wired to OnBackClick or OnNextClickAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Wallet.UI.App.Pages.Settings.Wallets;

public partial class Add
{
    /// <summary>
    /// Footer with Back and Next, rendered into the layout's "footer" section.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder footer)
    {
        // Sequence numbers are fixed constants, one per call in source order, so the renderer can
        // match frames across renders; they must stay unique within this method.
        footer.OpenElement(0, "div");
        footer.AddAttribute(1, "class", "d-flex p-round-16 btn-block");

        footer.OpenElement(2, "div");
        footer.AddAttribute(3, "class", "w-50");
        footer.OpenElement(4, "button");
        footer.AddAttribute(5, "class", "btn btn-dark btn-ex w-100 font-16");
        footer.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClick));
        footer.AddContent(7, "Back");
        // Closes the button and then its cell; each OpenElement needs its own CloseElement.
        footer.CloseElement();
        footer.CloseElement();

        footer.OpenElement(8, "div");
        footer.AddAttribute(9, "class", "w-50");
        footer.OpenElement(10, "button");
        footer.AddAttribute(11, "class", "btn btn-success btn-ex w-100 font-16");
        footer.AddAttribute(12, "style", "font-weight: bold;");
        footer.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextClickAsync));
        footer.AddContent(14, "Next");
        footer.CloseElement();
        footer.CloseElement();

        footer.CloseElement();
    }
}
