/*
 * Splits a code of Length digits over one input box per character and keeps the characters in
 * _values by box index. OnInput stores a digit and moves focus to the next box. When the last box
 * is filled, or a non-digit is typed, it checks whether the code is complete, runs Validation to
 * set the CSS class, and raises ValueComplete. OnKeyUp handles deletion and moves back one box.
 * OnFocus sends focus back to the first box after the last filled one. The inputTriggered flag
 * links the input event to the keyup that follows it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Wallet.UI.Components.CodeInput;

public partial class CodeInput : ComponentBase {
	ElementReference[] _elements;
	private char[] _values;
	private int _focusedIndex;

	[Parameter] public string Value {
		get { return new string(_values); }
		set {
			UpdateCharacters(value);
		}
	}

	[Parameter] public int Index { get; set; }
	private string validationClass { get; set; }
	[Parameter] public EventCallback<String> ValueChanged { get; set; }

	[Parameter] public EventCallback<string> ValueComplete { get; set; }
	[Parameter] public Func<string, bool> Validation { get; set; }

	protected override async Task OnInitializedAsync() {
		// Both arrays are allocated only here, so Length must be set before initialization.
		_elements = new ElementReference[Length];
		_values = new char[Length];
	}

	protected override async Task OnAfterRenderAsync(bool firstRender) {
		base.OnAfterRender(firstRender);
	}

	[Parameter]
	public int Length { get; set; } = 6;

	/// <summary>
	/// OnInput sets this flag and OnKeyUp clears it, so a keyup can tell whether an input event
	/// came just before it.
	/// </summary>
	bool inputTriggered;

	private async Task OnKeyUp(int index, KeyboardEventArgs e) {
		// A keyup that follows an input event, or of a named key such as Tab, an arrow or Shift,
		// only clears the flag. Backspace always proceeds, and so does an unnamed key with no input
		// before it (a phone keyboard's delete).
		if (e.Key != "Backspace" && (inputTriggered || e.Key != "Unidentified")) {
			inputTriggered = false;
			return;
		}
		// Deleting in a box that is already empty clears the box before it and moves focus there.
		// Otherwise only the current box is cleared.
		if (_values[index] == default && index > 0) {
			_values[index - 1] = default;
			await _elements[index - 1].FocusAsync();
		}
		else {
			_values[index] = default;
			inputTriggered = false;
		}
	}


	private async Task OnInput(int index, ChangeEventArgs args) {
		inputTriggered = true;
		// A letter or symbol is not stored, so the box counts as empty.
		if (!IsDigit(args.Value?.ToString(), out char c))
			c = default;
		_values[index] = c;
		if (c != default && index < Length - 1) {
			await _elements[index + 1].FocusAsync();
		}
		else {
			// Trim removes unset characters at both ends, so an empty first or last box keeps the
			// length below Length.
			var result = new string(_values).Trim(new char[] { ' ', default });
			if (result.Length == Length) {
				// A null Validation leaves the previous class unchanged.
				if (Validation != null)
					validationClass = Validation(result) ? string.Empty : "invalid";
				if (ValueComplete.HasDelegate && result.Length == _values.Length) {
					await ValueComplete.InvokeAsync(result);
				}
			}
		}
		StateHasChanged();
	}

	private async Task OnFocus(int index, FocusEventArgs e) {
		if (index == 0)
			return;

		// Walks back to the box after the nearest filled one. For example, with boxes 0 and 1
		// filled, focusing box 4 checks boxes 3 and 2, stops at box 1, and moves focus to box 2.
		int i = index;
		for (; i > 0; i--) {
			if (_values[i - 1] != ' ' && _values[i - 1] != default) {
				break;
			}
		}

		if (i == index)
			return;
		_focusedIndex = i;
		await _elements[_focusedIndex].FocusAsync();
	}

	private bool IsDigit(string value, out char result) {
		if (value.Length == 0) {
			result = default;
			return false;
		}
		result = value[0];
		// Only the first character is checked, and it passes only if it is '0' to '9' (codes 48 to
		// 57).
		if (result <= 47 || result >= 58)
			return false;
		return true;
	}

	private async Task UpdateCharacters(string value) {
		var temp = value.Trim().ToCharArray().Take(6);
	}
}
