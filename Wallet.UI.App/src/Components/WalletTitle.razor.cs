/*
 * Draws a one-line wallet header: an icon, the address above the issuer, and, when ShowCopyButton
 * is true, a copy icon that puts the address on the clipboard. The icon parameter is raw base64
 * PNG data, and both texts are rendered through SeparatedText.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;
using Wallet.UI.Components.SeparatedText;
using Wallet.UI.Core.Services;

namespace Wallet.UI.App.Components
{
    public class WalletTitle : ComponentBase
    {
        [Parameter] public string Icon { get; set; }
        [Parameter] public string Issuer { get; set; }
        [Parameter] public string Address { get; set; }
        [Parameter] public bool ShowCopyButton { get; set; }

        [Inject] private IClipboardService _clipboard { get; set; }

        protected async Task CopyClick()
        {
            await _clipboard.CopyToAsync(Address);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-12 align-items-center overflow-hidden");

            builder.OpenElement(2, "img");
            // Icon must come without a data-URL prefix. The fixed prefix turns it into a PNG data
            // URL, so a value that already carries a prefix would not display.
            builder.AddAttribute(3, "src", "data:image/png;base64," + Icon);
            builder.AddAttribute(4, "class", "icon-28 icon-rounded");
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "flex-grow-1 flex-column-2 text-start overflow-hidden");
            builder.OpenComponent<SeparatedText>(7);
            builder.AddAttribute(8, "Value", Address);
            builder.AddAttribute(9, "Class", "font-16");
            builder.CloseComponent();
            builder.OpenComponent<SeparatedText>(10);
            builder.AddAttribute(11, "Value", Issuer);
            builder.AddAttribute(12, "Class", "font-14 text-secondary");
            builder.CloseComponent();
            builder.CloseElement();

            if (ShowCopyButton)
            {
                builder.OpenElement(13, "a");
                builder.AddAttribute(14, "href", "javascript: void;");
                builder.AddAttribute(15, "class", "icon icon-32 icon-copy bg-center");
                // CopyClick reads Address when the click happens, so a parameter change made after
                // the render is still honoured.
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyClick));
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
