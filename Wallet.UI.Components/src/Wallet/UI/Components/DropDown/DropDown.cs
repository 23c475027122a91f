/*
 * Data shapes for the dropdown: DropDownItem wraps a source item with its derived key, text,
 * value, list position and flags. The two argument classes carry the new selection, or the chosen
 * item, to handlers.
 */
namespace Wallet.UI.Components.DropDown;

public class DropDownItem<T> {
	public bool IsSynthetic { get; set; }
	public int Index { get; set; }
	public object Key { get; set; }
	public string Text { get; set; }
	public object Value { get; set; }
	public bool IsSelected { get; set; }
	public T Item { get; set; }
}


public sealed class DropDownChangeEventArgs<T>
{
	public int Index { get; set; }
	public object Key { get; set; }
	public object Value { get; set; }
	public T Item { get; set; }
}

public class DropDownValueChangedArgs<T>
{
	public DropDownValueChangedArgs(T value)
	{
		this.Value = value;
	}

	public T Value { get; private set; }
}
