using Microsoft.AspNetCore.Components;
using Wallet.UI.Components.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Wallet.UI.Components.DropDown;

public partial class DropDown<TItem> : ComponentBase {
	[Inject] NavigationManager _navigationManager { get; set; }

	public const string DefaultPlaceHolderText = "Search or paste wallet";

	object _activeItemKey;
	string _searchQuery;
	IReadOnlyList<TItem> source; // originals items
	List<DropDownItem<TItem>> data; // process data
	DropDownItem<TItem> _activeItem;
	Popup.Popup _popup;
	[Parameter] public string PlaceHolderText { get; set; }


	[Parameter] public string Id { get; set; }
	[Parameter] public string Class { get; set; }
	[Parameter] public string Style { get; set; }

	[Parameter] public string ComponentClass { get; set; }
	[Parameter] public string ButtonClass { get; set; }
	[Parameter] public string ComponentStyle { get; set; }
	[Parameter] public string PopupHeaderText { get; set; }

	/// <summary>
	/// Dropdown label
	/// </summary>
	[Parameter] public string Label { get; set; }

	[Parameter] public bool Expanded { get; set; }

	/// <summary>
	/// When it is true, the search text is offered as an item.
	/// </summary>
	[Parameter] public bool AllowInputText { get; set; }

	/// <summary>
	/// When it is true, will be showed scan button and navigate into scan custom component.
	/// </summary>
	[Parameter] public bool AllowScanText { get; set; }

	[Parameter] public string ScanCallbackUrl { get; set; }

	[Parameter] public object Value { get; set; }

	/// <summary>
	/// When it is true, component is disabled dropdown box and you can not change the value.
	/// </summary>
	[Parameter] public bool Disabled { get; set; }

	/// <summary>
	/// When it is true, DropDown use input text box to search items.
	/// </summary>
	[Parameter] public bool AllowSearching { get; set; }

	/// <summary>
	/// Search text value 
	/// </summary>
	[Parameter]
	public string SearchText {
		get => _searchQuery;
		set {
			// Only a changed query resets the selection and rebuilds the list. Re-sending the same
			// text keeps the current choice.
			if (_searchQuery != value) {
				_activeItemIndex = -1;
				_activeItem = null;
				_searchQuery = value;
				PrepareDataSource();
			}
		}
	}

	[Parameter, EditorRequired] public RenderFragment<DropDownItem<TItem>> ActiveTemplate { get; set; }
	[Parameter, EditorRequired] public RenderFragment<DropDownItem<TItem>> ItemTemplate { get; set; }

	/// <summary>
	/// Item key filed expression
	/// </summary>
	[Parameter] public Func<TItem, object> KeyField { get; set; }

	/// <summary>
	///  Item text filed expression
	/// </summary>
	[Parameter] public Func<TItem, string> TextField { get; set; }

	/// <summary>
	///  Item value filed expression
	/// </summary>
	[Parameter] public Func<TItem, object> ValueField { get; set; }

	[Parameter] public RenderFragment DropDownContentHeader { get; set; }
	[Parameter] public RenderFragment DropDownFooter { get; set; }

	[Parameter] public EventCallback<DropDownChangeEventArgs<TItem>> OnSelectionChanged { get; set; }
	private int? _activeItemIndex = -1;


	/// <summary>
	/// When it is true, DropDown close after an item selection. 
	/// </summary>
	[Parameter] public bool AutoCloseAfterSelection { get; set; } = true;

	/// <summary>
	/// When it is false, the dropdown is marked as invalid.
	/// </summary>
	[Parameter] public bool IsValid { get; set; } = true;

	/// <summary>
	/// When it is false, the dropdown is hidden.
	/// </summary>
	[Parameter] public bool Visible { get; set; } = true;

	[Parameter] public int? ActiveItemIndex {
		get => _activeItem?.Index;
		set => SelectValueByIndex(value);
	}

	/// <summary>
	/// Items Source
	/// </summary>
	[Parameter]
	public IReadOnlyList<TItem> Items {
		get => source;
		set => ChangeDataSource(value);
	}

	/// <summary>
	/// Active item 
	/// </summary>
	public TItem ActiveItem {
		get {
			if (_activeItem != null && _activeItem.Item != null) {
				return _activeItem.Item;
			}
			return default(TItem);

		}
	}


	[Parameter] public EventCallback<DropDownValueChangedArgs<TItem>> OnValueChanged { get; set; }

	[Parameter]
	public object ActiveItemKeyValue {
		get => _activeItem?.Key;
		set {
			// Object keys are compared by reference here, so a newly boxed equal key still
			// triggers a re-selection.
			if (_activeItemKey == value)
				return;
			_activeItemKey = value;
			SelectValueByKey(value);
		}
	}

	protected string GetPlaceHolderText() {
		if (string.IsNullOrEmpty(this.PlaceHolderText)) {
			return DefaultPlaceHolderText;
		}
		return this.PlaceHolderText;
	}

	/// <summary>
	/// Select specified value item; 
	/// </summary>
	/// <param name="itm"></param>
	public void SelectValue(DropDownItem<TItem> itm) {
		// DropDownItem does not override Equals, so only the exact instance taken from data is
		// found.
		var select = data.Select((x, i) => new { Item = x, Index = i }).FirstOrDefault(x => x.Item.Equals(itm));
		SelectValueByIndex(select.Index);
	}

	public void SelectValueByKey(object key) {
		if (key == null || KeyField == null || data == null)
			return;
		// Keys are matched with Equals, so boxed value keys match by value.
		var select = data.FirstOrDefault(x => key.Equals(x.Key));
		if (select != null) {
			// The item's place in the listed data, which a search or the typed-text entry can
			// shift from its Index.
			SelectValueByIndex(data.IndexOf(select));
		}
	}

	public void SelectValueByIndex(int? index, bool raiseSelectionChangedEvent = true) {
		if (data != null && index != null) {
			// Re-selecting the current index neither raises OnSelectionChanged nor re-renders.
			if (index == _activeItemIndex) {
				return;
			}
			this._activeItem = data[(int)index];
			this._activeItemIndex = index;
			if (raiseSelectionChangedEvent) {
				if (OnSelectionChanged.HasDelegate) {
					OnSelectionChanged.InvokeAsync(ToDropDownChangeEventArgs(_activeItem, (int)index));
				}
			}
			StateHasChanged();
		}
	}

	private void ChangeDataSource(IReadOnlyCollection<TItem> value) {
		// A list that is mutated in place under the same reference is not re-read.
		if (ReferenceEquals(source, value))
			return;

		// An empty or null source also drops any pending key, so nothing is selected later. Typed
		// text (a synthetic item) is not from the source and stays selected.
		if ((value == null || value.Count == 0) && _activeItem?.IsSynthetic != true) {
			_activeItem = null;
			_activeItemIndex = -1;
			_activeItemKey = null;
		}
		source = (IReadOnlyList<TItem>)value;
		PrepareDataSource();
	}

	private void PrepareDataSource() {
		// When the typed text will be inserted at slot 0, source items are numbered from 1 so the
		// synthetic item keeps Index 0. For example, three items with search "ab" get indexes 1,
		// 2, 3.
		var upperIndex = (AllowInputText && !string.IsNullOrWhiteSpace(this.SearchText) ? 1 : 0);
		if (source != null && source.Count > 0)
		{
			var items = source.Select((x, i) => ToDropDownItem(x, i + upperIndex)).ToList();
			// Filtering applies only with AllowSearching and a non-blank query. Otherwise every
			// item is listed.
			data = !AllowSearching || string.IsNullOrWhiteSpace(SearchText)
				? items
				: items.Where(
				x => Filter(x, SearchText)).ToList();
		}
		else
		{
			data = new List<DropDownItem<TItem>>();
		}

		if (AllowInputText && !string.IsNullOrWhiteSpace(SearchText)) {
			data.Insert(0, new DropDownItem<TItem>() { Index = 0, Key = SearchText, Value = SearchText, Text = SearchText, IsSynthetic = true });
		}
	}

	private bool Filter(DropDownItem<TItem> item, string query) {
		// Matches on the text or on the value's string form, ignoring case. An item with neither
		// is hidden.
		if (!string.IsNullOrWhiteSpace(item.Text) && item.Text.Contains(SearchText, StringComparison.OrdinalIgnoreCase)) {
			return true;
		}
		if (item.Value != null && item.Value.ToString().Contains(SearchText, StringComparison.OrdinalIgnoreCase))
			return true;
		return false;
	}

	protected override async Task OnInitializedAsync() {
		if (string.IsNullOrWhiteSpace(Id)) {
			// The Id names the radio group and prefixes the input ids, so each instance needs a
			// distinct one.
			Id = $"id-{Guid.NewGuid()}";
		}
	}

	protected override void OnAfterRender(bool firstRender) {
		if (firstRender) {
			ChangeDataSource(source);
			// A key set before the first render wins over an index set then.
			if (_activeItemKey != null) {
				SelectValueByKey(_activeItemKey);
				_activeItemKey = null;
			}else if(_activeItemIndex > -1) {
				SelectValueByIndex(_activeItemIndex);
			}
			_activeItemKey = null;
			// Pending values are cleared so that later parameter updates select directly.
			_activeItemIndex = null;
		}
		base.OnAfterRender(firstRender);
	}

	private void OnDropDownClick() {
		if (Disabled) {
			return;
		}
		_popup.Show();
	}

	private async Task ChangeSelect(DropDownItem<TItem> itm) {
		this.SelectValue(itm);
		// The popup closes before OnValueChanged is awaited.
		if (AutoCloseAfterSelection) {
			_popup.Hide();
		}
		if (OnValueChanged.HasDelegate)
		{
			// For the typed-text entry, Item is default(TItem).
			await OnValueChanged.InvokeAsync(new DropDownValueChangedArgs<TItem>(itm.Item));
		}
	}

	private Task ScanClick() {
		// Without ScanCallbackUrl, the scan page is given the current page URI to return to.
		var callback = string.IsNullOrWhiteSpace(ScanCallbackUrl) ? _navigationManager.Uri : ScanCallbackUrl;
		_navigationManager.NavigateTo("./scan?callback=" + Uri.EscapeDataString(callback));
		return Task.CompletedTask;
	}

	private DropDownItem<TItem> ToDropDownItem(TItem item, int index) {
		return new DropDownItem<TItem>() {
			Index = index,
			Item = item,
			Key = (KeyField == null ? null : KeyField(item)),
			Text = (TextField == null ? null : TextField(item)),
			Value = (ValueField == null ? null : ValueField(item))
		};
	}
	private DropDownChangeEventArgs<TItem> ToDropDownChangeEventArgs(DropDownItem<TItem> item, int index) {
		return new DropDownChangeEventArgs<TItem>() {
			Index = index,
			Key = item.Key,
			Value = item.Value,
			Item = item.Item
		};
	}
}
