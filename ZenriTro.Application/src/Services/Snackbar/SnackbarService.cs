/*
 * Keeps an in-memory list of snackbar messages and raises events as it changes: OnAdded after a
 * message is appended, with that message, and OnRemoved after one is removed. Messages carry their
 * header and body as Blazor RenderFragments, and the string overloads wrap text with rfText before
 * handing it to the RenderFragment overload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZenriTro.Application.Services.Snackbar;

public class SnackbarService
{
	public event Action OnChanged;
	public event Action<SnackMessage> OnAdded;
	public event Action OnRemoved;

	/// <summary>
	/// Inserts the string as raw markup rather than encoded text, and null renders as empty.
	/// </summary>
	private RenderFragment<string> rfText => text => builder => builder.AddMarkupContent(0, text ?? "");

	public void AddMessage(SnackMessageType type, RenderFragment headerText, RenderFragment text = null)
	{
		var message = new SnackMessage(type, headerText, text);
		this.Messages.Add(message);

		this.OnAdded?.Invoke(message);
	}

	public void AddMessage(SnackMessageType type, string headerText, string text = null)
	{
		// Null or whitespace-only body text gives a message with no body fragment.
		AddMessage(type, rfText(headerText), string.IsNullOrWhiteSpace(text) ? null : rfText(text));
	}

	public void AddMessage(SnackMessageType type, string headerText, RenderFragment text = null)
	{
		AddMessage(type, rfText(headerText), text);
	}

	internal void RemoveMessage(SnackMessage message)
	{
		this.Messages.Remove(message);
		this.OnRemoved?.Invoke();
	}

	public List<SnackMessage> Messages { get; set; } = new List<SnackMessage>();
}

public class SnackMessage
{
	public SnackMessage(SnackMessageType type, RenderFragment header, RenderFragment text)
	{
		this.Type = type;
		this.HeaderText = header;
		this.Text = text;
	}
	public RenderFragment Text { get; set; }
	public RenderFragment HeaderText { get; set; }
	public SnackMessageType Type { get; set; }
}
