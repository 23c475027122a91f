/*
 * Renders a fixed loading skeleton for an offer list entry: grey placeholder bars inside a glowing
 * box, plus one Label component reading "Buy". It reads no parameters or state, so every render
 * produces the same tree.
 */
using Microsoft.AspNetCore.Components;
using Wallet.UI.Components.Label;

namespace Wallet.UI.App.Pages.Offers.Components;

public class OfferListItemLoadingTemplate : ComponentBase
{
    protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The sequence numbers 0 to 16 are constants that the renderer uses to match frames
        // between renders. They must stay unique and in source order, so any added node needs its
        // own new number.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "flex-column-12");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "box p-round-12 flex-column-8 placeholder-glow");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "flex-12");
        __builder.AddMarkupContent(6, "<div class=\"flex-grow-1 flex-column-4\"><span class=\"placeholder col-4\"></span>\r\n                <div class=\"flex-column-6\"><span class=\"placeholder col-6\"></span>\r\n                    <span class=\"placeholder col-6\"></span></div></div>\r\n            ");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "text-end flex-column-2");
        __builder.OpenElement(9, "div");
        __builder.OpenComponent<Label>(10);
        __builder.AddComponentParameter(11, "Text", "Buy");
        // TypeCheck only makes the compiler confirm the argument's type, and the value passed is
        // LabelTypes.Basic.
        __builder.AddComponentParameter(12, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(LabelTypes.Basic));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n                <span class=\"placeholder col-12\"></span>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\r\n        ");
        __builder.AddMarkupContent(15, "<div class=\"flex-12\"><div class=\"flex-grow-1\"><span class=\"placeholder col-4\"></span></div>\r\n            <div class=\"placeholder col-3\"></div></div>\r\n        ");
        __builder.AddMarkupContent(16, "<div class=\"row justify-content-center\"><div class=\"col-5\"><span class=\"placeholder w-100\"></span></div>\r\n            <div class=\"col-5\"><span class=\"placeholder w-100\"></span></div></div>");
        // These two calls close the box and the outer column. Each OpenElement must be matched by
        // a CloseElement.
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
