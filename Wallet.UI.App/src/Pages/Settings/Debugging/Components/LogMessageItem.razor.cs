/*
 * Renders one log entry as a block: a bold label joining the date and the log level with " / ",
 * then the location, the message text and the exception, each in its own div. The caller must set
 * Message before the first render, since it defaults to null! and every field is read from it.
 */
using Microsoft.AspNetCore.Components;
using AlvaRia.Logging;

namespace Wallet.UI.App.Pages.Settings.Debugging.Components;

public class LogMessageItem : ComponentBase
{
    [Parameter] public AppLogMessage Message { get; set; } = null!;

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", "mb-24 flex-colomn-4");
		__builder.AddAttribute(2, "style", "overflow-wrap: break-word;");
		__builder.OpenElement(3, "label");
		__builder.AddAttribute(4, "class", "font-14 strong");
		__builder.AddContent(5, Message.Date);
		__builder.AddContent(6, " / ");
		__builder.AddContent(7, Message.LogLevel.ToString());
		__builder.CloseElement();
		__builder.AddMarkupContent(8, "\r\n    ");
		__builder.OpenElement(9, "div");
		__builder.AddAttribute(10, "class", "font-12");
		__builder.AddContent(11, Message.Location);
		__builder.CloseElement();
		__builder.AddMarkupContent(12, "\r\n    ");
		__builder.OpenElement(13, "div");
		__builder.AddAttribute(14, "class", "font-12 text-secondary");
		__builder.AddContent(15, Message.Message);
		__builder.CloseElement();
		__builder.AddMarkupContent(16, "\r\n    ");
		__builder.OpenElement(17, "div");
		__builder.AddAttribute(18, "class", "font-12 text-secondary");
		// The exception object goes in as content, so it shows as its string form; a null
		// exception adds no text.
		__builder.AddContent(19, Message.Exception);
		__builder.CloseElement();
		__builder.CloseElement();
	}
}
