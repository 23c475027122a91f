/*
 * Shows a bottom-anchored popup with a header, a body, and Ok and Cancel buttons, and renders
 * nothing while hidden. Visibility is held in IsVisible, which the parent changes through Show and
 * Hide rather than through a parameter. Each of the three controls (Ok, Cancel and the close icon)
 * awaits its own optional callback and then hides the popup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Wallet.UI.Components.Modal
{
    public class Modal : ComponentBase
    {
        [Parameter]
        public RenderFragment Header { get; set; }

        [Parameter]
        public RenderFragment Body { get; set; }

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public string MinHeight { get; set; }

        /// <summary>
        /// Not a parameter, so a parent re-render never resets it; only Show and Hide change it.
        /// </summary>
        public bool IsVisible { get; private set; }

        [Parameter]
        public string OkText { get; set; }

        [Parameter]
        public string CancelText { get; set; }

        [Parameter]
        public EventCallback OnOk { get; set; }

        [Parameter]
        public EventCallback OnCancel { get; set; }

        [Parameter]
        public EventCallback OnClosed { get; set; }


        /// <summary>
        /// Defaults are applied when the component first initializes, so a blank OkText or
        /// CancelText shows as Ok and Cancel.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            OkText = string.IsNullOrWhiteSpace(OkText) ? "Ok" : OkText;
            CancelText = string.IsNullOrWhiteSpace(CancelText) ? "Cancel" : CancelText;
        }

        public void Show()
        {
            // Show calls StateHasChanged itself, so the popup appears at once even when called
            // outside an event handler.
            IsVisible = true;
            StateHasChanged();
        }

        public void Hide()
        {
            // Hide only clears the flag, and the popup disappears at the next render of this
            // component. For the button handlers, that render follows the click handling.
            IsVisible = false;
        }

        private async Task OnOkClick()
        {
            // The callback is awaited before Hide, so the popup stays visible while it runs, and a
            // throwing callback leaves it open.
            if (OnOk.HasDelegate)
                await OnOk.InvokeAsync();

            Hide();
        }

        private async Task OnCancelClick()
        {
            if (OnCancel.HasDelegate)
                await OnCancel.InvokeAsync();

            Hide();
        }

        private async Task OnCloseClick()
        {
            if (OnClosed.HasDelegate)
                await OnClosed.InvokeAsync();

            Hide();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A hidden modal contributes no markup at all, so Header and Body are not rendered
            // while it is closed.
            if (!IsVisible)
                return;

            // Height defaults to 30% of the frame. min-height is written only when MinHeight is
            // given, e.g. MinHeight "200px" adds "min-height: 200px;".
            var height = string.IsNullOrEmpty(Height) ? "30%" : Height;
            var minHeight = string.IsNullOrEmpty(MinHeight) ? string.Empty : "min-height: " + MinHeight + ";";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "popup-frame");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "position: absolute; width: 100%; bottom: 0; \r\n            height: " + height + ";\r\n            " + minHeight);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "popup");
            builder.AddAttribute(6, "style", "white-space: normal;");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "popup-header d-flex p-round-16 sticky-top");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "flex-fill");
            builder.AddContent(11, Header);
            builder.CloseElement();

            builder.AddMarkupContent(12, "\r\n                    ");

            builder.OpenElement(13, "div");
            builder.OpenElement(14, "a");
            // The close icon raises OnClosed, separate from OnCancel, so a parent can tell the two
            // apart.
            builder.AddAttribute(15, "onclick", new Func<Task>(OnCloseClick));
            builder.AddMarkupContent(16, "<i class=\"d-block icon icon-32 icon-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(17, "\r\n                ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "p-round-16");
            builder.AddContent(20, Body);
            builder.AddMarkupContent(21, "\r\n                    ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row justify-content-center pt-16");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-5");
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "class", "btn btn-success w-100");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOkClick));
            builder.AddContent(29, OkText);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(30, "\r\n                        ");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-5");
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "btn btn-danger w-100");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
            builder.AddContent(36, CancelText);
            builder.CloseElement();
            builder.CloseElement();

            // Closes, in order, the button row, the body, the popup, the positioned wrapper and
            // the popup-frame.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
