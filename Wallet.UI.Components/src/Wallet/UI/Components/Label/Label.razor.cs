/*
 * Renders a span whose CSS class and default text come from the lower-cased name of the LabelTypes
 * value, with optional extra classes and text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.Label
{
    public class Label : ComponentBase
    {
        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public LabelTypes Type { get; set; }

        [Parameter]
        public string Class { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var typeName = Type.ToString().ToLower();

            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "label-" + typeName + " " + (string.IsNullOrWhiteSpace(Class) ? string.Empty : Class));
            // Explicit Text is lower-cased too; when it is blank, the type name itself is shown.
            builder.AddContent(2, string.IsNullOrWhiteSpace(Text) ? typeName : Text.ToLower());
            builder.CloseElement();
        }
    }
}
