/*
 * Debug page that lists the app's log messages and offers buttons to clear them or copy them. On
 * initialization it copies the log service's entries, newest first, into a local list, which a
 * Virtualize component renders a row at a time. The Clear button empties both the service and that
 * local list. Copy all reads the service again with GetAll instead of the list, so its order
 * follows GetAll and it can include entries logged after the page opened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using AlvaRia.Logging;
using AlvaRia.Logging.Services;
using Wallet.UI.App.Layout;
using Wallet.UI.Core.Services;

namespace Wallet.UI.App.Pages.Settings.Debugging;

[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/debug/logs")]
public class Logs : PageBase<object>
{
    [Inject] private ILogService logService { get; set; }
    [Inject] private IClipboardService clipboardService { get; set; }

    /// <summary>
    /// Snapshot shown by the page; it starts as an empty list so Virtualize has non-null Items even
    /// before initialization finishes.
    /// </summary>
    private List<AppLogMessage> data = new();

    protected override Task OnInitializedAsync()
    {
        // ToList materializes a separate list, so entries logged later appear only after the page
        // initializes again.
        data = logService.GetAllNewestFirst().ToList();
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// The service is cleared first, then the local list is cleared in place; the same list
    /// instance is still Virtualize's Items. The event callback re-renders the component after the
    /// handler returns, so the rows disappear.
    /// </summary>
    private async Task ClearAsync()
    {
        logService.Clear();
        data.Clear();
    }

    /// <summary>
    /// Each entry becomes a "date / level" line, then location, message and exception stack trace
    /// lines, then a blank line. For an entry with no exception, Exception?.StackTrace is null and
    /// AppendLine(null) writes only a newline, so the block ends in two empty lines. Only the stack
    /// trace is copied, not the exception's string form that the list shows.
    /// </summary>
    private async Task CopyAllAsync()
    {
        var text = new StringBuilder();

        foreach (var message in logService.GetAll())
        {
            text.AppendLine($"{message.Date} / {message.LogLevel}");
            text.AppendLine(message.Location);
            text.AppendLine(message.Message);
            text.AppendLine(message.Exception?.StackTrace);
            text.AppendLine();
        }

        await clipboardService.CopyToAsync(text.ToString());
    }

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
		__builder.AddComponentParameter(1, "Header", "Logs");
		__builder.AddComponentParameter(2, "Title", "Logs");
		__builder.AddComponentParameter(3, "ShowBackButton", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
		__builder.CloseComponent();
		__builder.AddMarkupContent(4, "\r\n\r\n");
		__builder.OpenElement(5, "div");
		__builder.AddAttribute(6, "class", "w-100");
		// The outer div scrolls horizontally, because these rows have no wrapping style.
		__builder.AddAttribute(7, "style", "overflow-x: auto;");
		// Row template for one message, with the same fields as LogMessageItem but a 12-point
		// label and no overflow-wrap style.
		Microsoft.AspNetCore.Components.RenderFragment<AlvaRia.Logging.AppLogMessage> itemContent = ((msg) => new Microsoft.AspNetCore.Components.RenderFragment((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => 
        {
            __builder2.OpenElement(11, "div");
            __builder2.AddAttribute(12, "class", "mb-24 flex-colomn-4");
            __builder2.OpenElement(13, "label");
            __builder2.AddAttribute(14, "class", "font-12 strong");
            __builder2.AddContent(15, msg.Date);
            __builder2.AddContent(16, " / ");
            __builder2.AddContent(17, msg.LogLevel.ToString());
            __builder2.CloseElement();
            __builder2.AddMarkupContent(18,  "\r\n            ");
            __builder2.OpenElement(19, "div");
            __builder2.AddAttribute(20, "class", "font-12");
            __builder2.AddContent(21, msg.Location);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(22,  "\r\n            ");
            __builder2.OpenElement(23, "div");
            __builder2.AddAttribute(24, "class", "font-12 text-secondary");
            __builder2.AddContent(25, msg.Message);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(26,  "\r\n            ");
            __builder2.OpenElement(27, "div");
            __builder2.AddAttribute(28, "class", "font-12 text-secondary");
            __builder2.AddContent(29, msg.Exception);
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));

        // Virtualize builds rows only for items near the viewport, so a long log stays cheap to
        // display; Items is the in-memory list, so no item provider is involved.
        __builder.OpenComponent<Virtualize<AppLogMessage>>(8);
        __builder.AddComponentParameter(9, "Items", data);
        __builder.AddComponentParameter(10, "ItemContent", itemContent);
        __builder.CloseComponent();

		__builder.CloseElement();
		__builder.AddMarkupContent(30, "\r\n\r\n");
		// The buttons are content for the section named "footer"; they appear wherever a
		// SectionOutlet with that name is rendered.
		__builder.OpenComponent<Microsoft.AspNetCore.Components.Sections.SectionContent>(31);
		__builder.AddComponentParameter(32, "SectionName", "footer");
		__builder.AddAttribute(33, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment) ((__builder2) => {
			__builder2.OpenElement(34, "div");
			__builder2.AddAttribute(35, "class", "container-fluid flex-16");
			__builder2.OpenElement(36, "button");
			__builder2.AddAttribute(37, "class", "btn btn-danger w-100 btn-ex");
			__builder2.AddAttribute(38, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(ClearAsync)));
			__builder2.AddContent(39, "Clear");
			__builder2.CloseElement();
			__builder2.AddMarkupContent(40, "\r\n        ");
			__builder2.OpenElement(41, "button");
			__builder2.AddAttribute(42, "class", "btn btn-success w-100 btn-ex");
			__builder2.AddAttribute(43, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(CopyAllAsync)));
			__builder2.AddContent(44, "Copy all");
			__builder2.CloseElement();
			__builder2.CloseElement();
		}));
		__builder.CloseComponent();
	}
}
