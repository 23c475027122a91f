/*
 * Provides a text input for a numeric TValue that accepts both comma and dot as the decimal
 * separator and exposes the parsed number through two-way binding. The typed text lives in _value,
 * with commas turned into dots. The Value property parses that text with the invariant culture on
 * read; on write it stores the number's text and raises ValueChanged. Each keystroke goes through
 * the BoundValue setter, which filters the text before it reaches Value. TryParseInvariant and
 * CanContainDot decide per numeric type what is accepted. An optional label, start and end addons
 * and a copy-to-clipboard button surround the input.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Wallet.UI.Core.Services;

namespace Wallet.UI.Components.NumberBox
{
    public class NumberBox<TValue> : ComponentBase
    {
        [Inject]
        private IJSRuntime _js { get; set; }

        [Inject]
        private IClipboardService _clipboard { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string InputClass { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public TValue Value
        {
            get
            {
                // Text that does not parse, such as an empty box or a value out of range for
                // TValue, reads as default(TValue).
                if (!TryParseInvariant(_value, out var result))
                    return default;

                return result;
            }
            set
            {
                // The number's ToString follows the current culture, so a comma separator is
                // normalized: 1.5 written as "1,5" is stored as "1.5". Null becomes an empty
                // string.
                var newValue = value?.ToString()?.Replace(',', '.');
                if (newValue == null)
                    newValue = string.Empty;
                // ValueChanged fires only when the stored text actually changes, and its task is
                // not awaited.
                if (newValue != _value)
                {
                    _value = newValue;
                    if (ValueChanged.HasDelegate)
                        _ = ValueChanged.InvokeAsync(value);
                }
            }
        }
        private string _value;

        /// <summary>
        /// Text shown in the input; the setter is the filter every keystroke passes through.
        /// </summary>
        private string BoundValue
        {
            get => _value?.Replace(',', '.');
            set
            {
                // Clearing the box writes default(TValue). A nullable TValue leaves the box empty,
                // while a non-nullable one stores its default, e.g. "0" for int.
                if (string.IsNullOrWhiteSpace(value))
                {
                    Value = default;
                    return;
                }

                var newValue = value.Replace(',', '.');

                // Integer types reject any text with a separator; the keystroke is dropped and the
                // stored text stays as it was.
                if (!CanContainDot() && newValue.Contains('.'))
                    return;

                // A leading separator gets a zero, so ".5" becomes "0.5".
                if (newValue.StartsWith("."))
                    newValue = "0" + newValue;

                // Counts separators by splitting. For example, "1.2." splits into three parts,
                // meaning two separators, so it is rejected.
                if (newValue.Split('.').Length - 1 > 1 && newValue.EndsWith("."))
                    return;

                // A single trailing separator, e.g. "12.", is kept as raw text without parsing or
                // raising ValueChanged, so the user can go on typing decimals.
                if (newValue.EndsWith("."))
                {
                    _value = newValue;
                    return;
                }

                // A successful parse goes through Value, which stores the number's own text, e.g.
                // int input "007" becomes "7". Text that fails to parse, such as "1.2.3" or
                // letters, is dropped.
                if (TryParseInvariant(newValue, out var result))
                    Value = result;
            }
        }

        [Parameter]
        public TValue Min { get; set; }

        [Parameter]
        public TValue Max { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public RenderFragment StartAddon { get; set; }

        [Parameter]
        public RenderFragment EndAddon { get; set; }

        [Parameter]
        public bool ShowCopyToClipboardButton { get; set; }

        [Parameter]
        public bool ShowStartAddon { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }


        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public bool IsValid { get; set; } = true;

        private async Task OnCopyToClipboardClick()
        {
            await _clipboard.CopyToAsync(Value.ToString());
        }

        private void OnValueChange(TValue value)
        {

        }

        /// <summary>
        /// True only for float, double and decimal or their nullable forms; all integer types and
        /// any other type disallow a separator.
        /// </summary>
        private bool CanContainDot()
        {
            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

            if (type == typeof(short))
                return false;

            if (type == typeof(ushort))
                return false;

            if (type == typeof(int))
                return false;

            if (type == typeof(uint))
                return false;

            if (type == typeof(long))
                return false;

            if (type == typeof(ulong))
                return false;

            if (type == typeof(float))
                return true;

            if (type == typeof(double))
                return true;

            if (type == typeof(decimal))
                return true;

            return false;
        }

        /// <summary>
        /// Parses with NumberStyles.Any and the invariant culture, so once commas are replaced a
        /// dot is the decimal separator. A parse failure or an unsupported type yields false and
        /// default.
        /// </summary>
        private bool TryParseInvariant(string input, out TValue result)
        {
            input = input?.Replace(',', '.');
            result = default;

            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

            object value = type switch
            {
                var t when t == typeof(short) =>
                    short.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var shortVal) ? shortVal : null,
                var t when t == typeof(ushort) =>
                    ushort.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var ushortVal) ? ushortVal : null,
                var t when t == typeof(int) =>
                    int.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var intVal) ? intVal : null,
                var t when t == typeof(uint) =>
                    uint.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var uintVal) ? uintVal : null,
                var t when t == typeof(long) =>
                    long.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var longVal) ? longVal : null,
                var t when t == typeof(ulong) =>
                    ulong.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var ulongVal) ? ulongVal : null,
                var t when t == typeof(float) =>
                    float.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var floatVal) ? floatVal : null,
                var t when t == typeof(double) =>
                    double.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var doubleVal) ? doubleVal : null,
                var t when t == typeof(decimal) =>
                    decimal.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var decimalVal) ? decimalVal : null,
                _ => null
            };

            if (value != null)
            {
                // The boxed value has the underlying type, which unboxes directly to TValue even
                // when TValue is its nullable form.
                result = (TValue)value;
                return true;
            }

            return false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // An invisible box renders nothing at all.
            if (!Visible)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class);
            builder.AddAttribute(2, "style", Style);

            // The label is linked to the input through Id, so the link only works when Id is set.
            if (!string.IsNullOrWhiteSpace(Label))
            {
                builder.OpenElement(3, "label");
                builder.AddAttribute(4, "class", "form-label text-secondary font-12");
                builder.AddAttribute(5, "for", Id);
                builder.AddContent(6, Label);
                builder.CloseElement();
            }

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "input-group input-group-lg");

            if (ShowStartAddon)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "input-group-text");
                builder.AddContent(11, StartAddon);
                builder.CloseElement();
            }

            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "id", Id);
            builder.AddAttribute(14, "type", "text");
            // inputmode decimal requests a numeric keypad on touch devices, while type text keeps
            // the raw text, separators included, under this component's control.
            builder.AddAttribute(15, "inputmode", "decimal");
            builder.AddAttribute(16, "min", Min);
            builder.AddAttribute(17, "max", Max);
            builder.AddAttribute(18, "class", "form-control font-14 " + InputClass + " " + (IsValid ? string.Empty : "invalid"));
            builder.AddAttribute(19, "placeholder", Placeholder);
            builder.AddAttribute(20, "disabled", Disabled);
            builder.AddAttribute(21, "readonly", ReadOnly);
            builder.AddAttribute(22, "value", BindConverter.FormatValue(BoundValue));
            // Bound on oninput rather than onchange, so every keystroke passes through the
            // BoundValue setter.
            builder.AddAttribute(23, "oninput", EventCallback.Factory.CreateBinder(this, (string newValue) => BoundValue = newValue, BoundValue));
            // Tells the renderer that the binder updates the value attribute, so diffing stays
            // aligned with what the browser shows.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.AddMarkupContent(24, "\r\n            ");
            builder.AddContent(25, EndAddon);

            // Copies the text of the parsed Value rather than the raw input text.
            if (ShowCopyToClipboardButton)
            {
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "class", "input-group-text");
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCopyToClipboardClick));
                builder.AddMarkupContent(29, "<i class=\" icon-24 icon-copy\"></i>");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
