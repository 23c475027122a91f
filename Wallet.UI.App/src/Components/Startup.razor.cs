/*
 * Shows the startup screen while the app initializes: a logo, a progress bar and the latest
 * progress message, or, on failure, a screen with the collected log and buttons to copy it or send
 * it to support. The progress object from the initializer service drives all of this through three
 * callbacks bound in OnParametersSet. Each change re-renders, completion routes to sign-in or to
 * the rules page, and an error switches the component into its error state. Initialization itself
 * starts from the first render, after those callbacks exist.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DRAROVIO.Application.Core.Classes;
using DRAROVIO.Application.Core.Services;
using DRAROVIO.Blazor.Components.ProgressBar;
using AlvaRia.Logging.Services;
using Wallet.UI.Core.Services;
using ZenriTro.Application.Services.Settings;
using Microsoft.JSInterop;
using ZenriTro.Application.Services.AppNavigation;

namespace Wallet.UI.App.Components;

public class StartUp : ComponentBase
{
    /// <summary>
    /// Replaced in OnParametersSet, which runs before the first render; this initial instance only
    /// keeps BuildRenderTree from reading null.
    /// </summary>
    private StartUpProgress progress = new();
    [Inject] private IAppInitializerService appInitializerService { get; set; }
    [Inject] private IClipboardService clipboard { get; set; }
    [Inject] protected IBrowserService browserService { get; set; }
    [Inject] protected NavigationManager navigationManager { get; set; }
    [Inject] protected IAuthService authService { get; set; }
    [Inject] protected IJSRuntime jsRuntime { get; set; }

    /// <summary>
    /// Snapshot of the log taken when the error callback fires. The copy and send actions rebuild
    /// the log, so they also include later entries.
    /// </summary>
    private string log;
    /// <summary>
    /// Selects which of the two screens BuildRenderTree draws. It is only ever set to true, so the
    /// error screen stays once shown.
    /// </summary>
    private bool hasErrors;

    [Inject] private ILogService logService { get; set; }

    protected override void OnParametersSet()
    {
        progress = appInitializerService.PrepareProgress();
        progress
            .SetChangeCallback(c => StateHasChanged())
            .SetCompleteCallback(async () =>
            {
                // When IsRegisteredAsync reports a password, navigation goes to sign-in with the
                // current address as returnUrl; otherwise it goes to the relative rules page. The
                // two false arguments make it a client-side navigation with no forced reload,
                // adding a history entry rather than replacing the current one.
                var hasPassword = await authService.IsRegisteredAsync();
                // navigationManager.Uri is escaped, so query characters inside it stay in the
                // returnUrl value.
                navigationManager.NavigateTo(hasPassword ? $"sign-in?returnUrl={Uri.EscapeDataString(navigationManager.Uri)}" :  $"./rules", false, false);
            })
            .SetErrorCallback(ex =>
            {
                // The error text comes from the log service's entries, not from the exception
                // passed in.
                log = BuildLog();
                hasErrors = true;
                // Forces a re-render so the error screen replaces the progress screen.
                StateHasChanged();
                // The work is synchronous, so an already completed ValueTask satisfies the
                // callback's return type.
                return ValueTask.CompletedTask;
            });
    }

    /// <summary>
    /// Initialization starts only after the first render so the progress screen is visible while it
    /// runs, and it starts only once. By then the progress callbacks are bound: an app initialized
    /// before (a sign-out) completes at once.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The JavaScript function loaderTransition is awaited first, so initialization begins
            // only after that browser call returns.
            await jsRuntime.InvokeVoidAsync("loaderTransition");
            await appInitializerService.InitializeAsync();
        }
    }

    protected Task CopyLogToClipboardAsync()
    {
        // Builds the log afresh, so the copy includes entries written after the error screen
        // appeared.
        return clipboard.CopyToAsync(BuildLog());
    }

    protected Task SendToEmailAsync()
    {
        // Composes a mailto link whose body is the full log. Uri.EscapeDataString percent-escapes
        // newlines, ampersands and other reserved characters, so the log cannot end the body
        // parameter early or start a new one.
        var link = new StringBuilder();
        link.Append("mailto:");
        link.Append("support@wallet-support.example");
        link.Append("?subject=Request from wallet");
        link.Append("&body=");
        link.Append(Uri.EscapeDataString(BuildLog()));
        return browserService.OpenExternalAsync(link.ToString());
    }

    protected Task SendToTgAsync()
    {
        // Opens a fixed Telegram support chat through the browser service. No log is attached,
        // which is why the on-screen text asks the user to copy it first.
        return browserService.OpenExternalAsync("https://t.me/example_support_chat/3");
    }

    private string BuildLog()
    {
        var stringBuilder = new StringBuilder();

        // Each entry becomes a block of lines: date and level, location, message, exception
        // message and stack trace, then two blank lines as a separator. When an entry has no
        // exception, the null-conditional yields null and AppendLine(null) writes only a line
        // break, so every block keeps the same layout. With no entries the result is an empty
        // string.
        foreach (var logEntry in logService.GetAll())
        {
            stringBuilder.AppendLine($"{logEntry.Date} / {logEntry.LogLevel}");
            stringBuilder.AppendLine(logEntry.Location);
            stringBuilder.AppendLine(logEntry.Message);
            stringBuilder.AppendLine(logEntry.Exception?.Message);
            stringBuilder.AppendLine(logEntry.Exception?.StackTrace);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
        }

        return stringBuilder.ToString();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The two screens are mutually exclusive, and the error branch returns early so no
        // progress markup is emitted with it. Sequence numbers are constant literals that stay
        // distinct across both branches (0 to 32 and 33 to 47); Blazor's diffing uses them to
        // match frames between renders.
        if (hasErrors)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-container h-100  flex-column-8 align-items-center justify-content-center");
            builder.AddMarkupContent(2,
                "<div><svg width=\"49\" height=\"48\" viewBox=\"0 0 49 48\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">" +
                "<circle cx=\"24.5\" cy=\"24\" r=\"23\" fill=\"#733430\"></circle>" +
                "<path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M15.9549 13.7576C15.4863 13.2889 14.7265 13.2888 14.2578 13.7574C13.7891 14.2259 13.789 14.9857 14.2576 15.4544L23.0859 24.2853L14.2576 33.1162C13.789 33.5849 13.7891 34.3447 14.2578 34.8132C14.7265 35.2818 15.4863 35.2817 15.9549 34.813L24.7827 25.9826L33.6104 34.813C34.079 35.2817 34.8388 35.2818 35.3075 34.8132C35.7762 34.3447 35.7763 33.5849 35.3077 33.1162L26.4795 24.2853L35.3077 15.4544C35.7763 14.9857 35.7762 14.2259 35.3075 13.7574C34.8388 13.2888 34.079 13.2889 33.6104 13.7576L24.7827 22.588L15.9549 13.7576Z\" fill=\"#F9AEA9\"></path>" +
                "</svg></div>");
            builder.AddMarkupContent(3, "<div class=\"font-24 pt-16\">The update failed</div>");
            builder.AddMarkupContent(4, "<div class=\"font-14 text-secondary text-center\">Please, copy the log and send it to developers directly via Telegram or by e-mail</div>");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mt-4 p-round-16 box flex-column-8 font-12");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text-secondary");
            builder.AddAttribute(9, "style", "height: 100px; max-height: 100px; overflow-y: auto;");
            // AddContent renders the log as text, so markup characters in log messages are encoded
            // rather than interpreted. The fixed-height box scrolls when the log is long.
            builder.AddContent(10, log);
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "text-center");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "btn btn-sm w-50");
            builder.AddAttribute(15, "style", "background: #2D2D2D;");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyLogToClipboardAsync));
            builder.AddContent(17, "Copy log");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "w-100");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "mt-20");
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "class", "btn btn-ex btn-success w-100");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendToTgAsync));
            builder.AddContent(25, "Send via Telegram");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(26, "<h2 class=\"font-14 divider-text\" style=\"max-width: 110px; margin: 16px auto 16px auto;\">or</h2>");
            builder.OpenElement(27, "div");
            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "class", "btn btn-ex btn-dark w-100");
            builder.AddAttribute(30, "style", "background: #202222;");
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendToEmailAsync));
            builder.AddContent(32, "Send by e-mail");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "text-center");
        builder.AddAttribute(35, "style", "position: absolute; top: 50%; width: 100%;");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "initialization-container-inner");
        builder.AddMarkupContent(38, "<img src=\"images/wallet-logo-big.png\">");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "w-100");
        builder.OpenComponent<ProgressBar>(41);
        // Read on each render, so new Progress and LastMessage values appear when the change
        // callback calls StateHasChanged.
        builder.AddAttribute(42, "Value", progress.Progress);
        builder.AddAttribute(43, "CssClass", "progress");
        builder.CloseComponent();
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "w-100 font-10 text-secondary text-start");
        builder.AddAttribute(46, "style", "margin-top: 4px;");
        builder.AddContent(47, progress.LastMessage);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
