/*
 * Renders one toggle of a FilterBar as a checkbox input paired with a label, and forwards its
 * changes to the enclosing bar. On initialization it registers itself with the cascaded FilterBar.
 * Each change event stores the new checked state before asking the bar to raise its CheckChanged
 * callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.FilterBar
{
    public class FilterBarItem : ComponentBase
    {
        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Ключ итема
        /// </summary>
        [Parameter]
        public string Key { get; set; }

        /// <summary>
        /// Текст итема
        /// </summary>
        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public bool IsChecked { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Supplied by the CascadingValue that FilterBar renders. Without that ancestor it stays
        /// null, and OnInitializedAsync fails at RegisterItem.
        /// </summary>
        [CascadingParameter]
        private FilterBar FilterBarContainer { get; set; }

        protected override async Task OnInitializedAsync()
        {
            if (string.IsNullOrWhiteSpace(Id))
                Id = $"id_{Guid.NewGuid()}";

            FilterBarContainer.RegisterItem(this);
        }

        protected async Task CheckClick(ChangeEventArgs args)
        {
            // For a checkbox the change event carries a bool, which is stored here before the bar
            // reads IsChecked to build its event.
            IsChecked = (bool)args.Value;

            await FilterBarContainer.RaiseCheckEvent(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class);
            builder.AddAttribute(2, "style", Style);

            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "checkbox");
            builder.AddAttribute(5, "class", "btn-check btn-filter");
            builder.AddAttribute(6, "id", Id);
            builder.AddAttribute(7, "autocomplete", "off");
            builder.AddAttribute(8, "checked", IsChecked);
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, CheckClick));
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n    ");

            builder.OpenElement(11, "label");
            builder.AddAttribute(12, "class", "btn btn-filter");
            // Pointing the label at the input's Id makes a click on the label toggle the checkbox.
            builder.AddAttribute(13, "for", Id);

            // ChildContent takes precedence over Text. The two branches use separate sequence
            // numbers so the diff treats them as different content.
            if (ChildContent != null)
                builder.AddContent(14, ChildContent);
            else
                builder.AddContent(15, Text);

            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
