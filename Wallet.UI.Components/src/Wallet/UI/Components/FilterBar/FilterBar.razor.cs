/*
 * Builds a horizontal strip of toggle items that report check changes through one callback.
 * FilterBar renders a div and cascades itself to its child content, and each FilterBarItem
 * registers itself under its Key on initialization. User clicks and the public SetCheckByKey,
 * CheckByKey and UncheckByKey methods all end in RaiseCheckEvent. That method passes the changed
 * item together with the keys of every registered item currently checked, so consumers get the
 * full selection on each change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Wallet.UI.Components.FilterBar
{
    public sealed class CheckChangeEventArgs
    {
        public CheckChangeEventArgs(string key, bool value, FilterBarItem item, List<string> checkedKeys)
        {
            Key = key;
            Value = value;
            Item = item;
            CheckedKeys = checkedKeys;
        }

        public string Key { get; set; }

        public bool Value { get; set; }

        public FilterBarItem Item { get; set; }

        public List<string> CheckedKeys { get; set; }
    }

    public class FilterBar : ComponentBase
    {
        /// <summary>
        /// Registered items by Key, filled only by RegisterItem, so a lookup by key finds nothing
        /// until that item has initialized.
        /// </summary>
        private Dictionary<string, FilterBarItem> _items = new();

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public EventCallback<CheckChangeEventArgs> CheckChanged { get; set; }

        protected override async Task OnInitializedAsync()
        {
            if (string.IsNullOrWhiteSpace(Id))
                Id = $"id_{Guid.NewGuid()}";
        }

        public async Task SetCheckByKey(string key, bool value)
        {
            // An unknown key is ignored: no flag changes and no event is raised.
            if (_items.TryGetValue(key, out var filterItem))
            {
                filterItem.IsChecked = value;

                await RaiseCheckEvent(filterItem);
            }
        }

        public async Task CheckByKey(string key)
        {
            if (_items.TryGetValue(key, out var filterItem))
            {
                filterItem.IsChecked = true;

                await RaiseCheckEvent(filterItem);
            }
        }

        public async Task UncheckByKey(string key)
        {
            if (_items.TryGetValue(key, out var filterItem))
            {
                filterItem.IsChecked = false;

                await RaiseCheckEvent(filterItem);
            }
        }

        internal void RegisterItem(FilterBarItem itm)
        {
            // Dictionary.Add throws if two items share a Key, so keys must be unique within one
            // bar.
            _items.Add(itm.Key, itm);
        }

        internal async Task RaiseCheckEvent(FilterBarItem checkedItem)
        {
            // With no subscriber the checked-key list is never built.
            if (CheckChanged.HasDelegate)
            {
                // Collected from all registered items, not just the changed one. For example,
                // items A, B and C with A and C checked give [A, C].
                var checkedKeys = _items.Values.Where(x => x.IsChecked).Select(x => x.Key).ToList();
                var args = new CheckChangeEventArgs(checkedItem.Key, checkedItem.IsChecked, checkedItem, checkedKeys);

                await CheckChanged.InvokeAsync(args);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "class", "scrollmenu " + Class);
            builder.AddAttribute(3, "style", Style);

            // The cascaded FilterBar is what each FilterBarItem receives as its container.
            builder.OpenComponent<CascadingValue<FilterBar>>(4);
            builder.AddAttribute(5, "Value", this);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(7, ChildContent)));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
