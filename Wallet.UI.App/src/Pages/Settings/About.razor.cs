/*
 * Serves a fixed disclaimer page at /settings/about to signed-in users, inside the padded simple
 * layout. Initialization does no work, so nothing has to load before the page can render.
 * Rendering puts a page header with a back button on top, then writes the disclaimer headings,
 * paragraphs and lists as literal HTML blocks in a single pass.
 */
using Wallet.UI.App.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
namespace Wallet.UI.App.Pages.Settings;

/// <summary>
/// The authorization attribute keeps anonymous users off this route, and the layout attribute wraps
/// the output in LayoutSimpleWithPadding instead of the default layout.
/// </summary>
[Authorize]
[Layout(typeof(LayoutSimpleWithPadding))]
[Route("/settings/about")]
public class About : PageBase<object>
{
    /// <summary>
    /// The override completes at once because the page text is constant and needs no data, which is
    /// also why the model type is plain object.
    /// </summary>
    protected override ValueTask OnPageInitializedAsync()
    {
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Each frame carries a fixed, increasing sequence number from 0 to 24, and the renderer
    /// compares successive renders by these numbers, so reordering or reusing them would break
    /// change detection. Every value here is constant, so a re-render produces no DOM changes.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The header gets the same string for Title and Header, and ShowBackButton is forced to a
        // typed true so the page shows a back control.
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        __builder.AddComponentParameter(1, "Title", "About");
        __builder.AddComponentParameter(2, "Header", "About");
        __builder.AddComponentParameter(3, "ShowBackButton", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.CloseComponent();
        // Markup frames are inserted as raw HTML without encoding, so the tags in these strings
        // render as formatting and the embedded line breaks only add whitespace.
        __builder.AddMarkupContent(4, "\r\n\r\n");
        __builder.AddMarkupContent(5, "<h1>Disclaimer — ZenvaVia</h1>\r\n");
        __builder.AddMarkupContent(6, "<p class=\"font-14\"><strong>Effective Date:</strong> [Insert publication date]\r\n</p>\r\n");
        __builder.AddMarkupContent(7, "<p class=\"font-14\">\r\n    Please read this End User License Agreement (\"Agreement\") carefully before using the ZenvaVia application (\"Application\"). \r\n    By installing or using the Application, you agree to be bound by the terms of this Agreement.\r\n</p>\r\n");
        __builder.AddMarkupContent(8, "<p class=\"font-14\">\r\n    If you do not agree to any of the terms, do not install or use the Application.\r\n</p>\r\n");
        __builder.AddMarkupContent(9, "<h2>General Information</h2>\r\n");
        __builder.AddMarkupContent(10, "<p class=\"font-14\">\r\n    ZenvaVia is a decentralized application (dApp) that provides users with tools for storing, exchanging, and interacting with digital assets across \r\n    various blockchains. <strong>We are not a financial institution</strong> and do not offer investment, legal, or other professional advice. \r\n    No information provided through the application should be interpreted as a recommendation or guidance.\r\n</p>\r\n");
        __builder.AddMarkupContent(11, "<p class=\"font-14\">\r\n    ZenvaVia reserves the right to make changes to the functionality of the application <strong>without prior notice</strong>. \r\n    We do not guarantee any profits and are not responsible for missed rewards, regardless of the cause.\r\n</p>\r\n\r\n\r\n");
        __builder.AddMarkupContent(12, "<h2>Usage Risks</h2>\r\n");
        __builder.AddMarkupContent(13, "<p class=\"font-14\">\r\n    Using ZenvaVia and interacting with decentralized protocols involves <strong>significant risks</strong>, including but not limited to:\r\n</p>\r\n");
        // Each list is one markup frame, so changing a single item means editing this whole
        // string. The font-14 class on lists and paragraphs keeps the disclaimer at one text size.
        __builder.AddMarkupContent(14, "<ul class=\"font-14\"><li>Loss of access to funds due to user errors (e.g., losing a seed phrase);</li>\r\n    <li>Price volatility of digital assets;</li>\r\n    <li>Smart contract vulnerabilities;</li>\r\n    <li>Failed transactions or network outages;</li>\r\n    <li>Interaction with malicious dApps or tokens.</li></ul>\r\n");
        __builder.AddMarkupContent(15, "<p class=\"font-14\">\r\n    We <strong>do not control</strong> the blockchains or smart contracts you interact with via ZenvaVia. \r\n    All decisions regarding liquidity provision, signing transactions, and other actions are made <strong>at your own risk</strong>.\r\n</p>\r\n");
        __builder.AddMarkupContent(16, "<h2>Limitation of Liability</h2>\r\n");
        __builder.AddMarkupContent(17, "<p class=\"font-14\">\r\n    ZenvaVia is provided <strong>\"as is\"</strong> and <strong>\"as available\"</strong>, with no warranties of any kind, either express or implied. \r\n    We are <strong>not liable</strong> for:\r\n</p>\r\n");
        __builder.AddMarkupContent(18, "<ul class=\"font-14\"><li>Direct or indirect losses;</li>\r\n    <li>Loss of digital assets;</li>\r\n    <li>Missed profits;</li>\r\n    <li>Consequences of interactions with other users, projects, or protocols;</li>\r\n    <li>Security breaches caused by third-party software, malicious dApps, or unexpected vulnerabilities.</li></ul>\r\n");
        __builder.AddMarkupContent(19, "<p class=\"font-14\">\r\n    You are solely responsible for complying with applicable laws and regulations when using the application.\r\n</p>\r\n\r\n\r\n");
        __builder.AddMarkupContent(20, "<h2>Content Ownership and Use</h2>\r\n");
        __builder.AddMarkupContent(21, "<p class=\"font-14\">\r\n    All interface elements of ZenvaVia, including but not limited to text, logos, visuals, and tools, are the property of the project or its partners. \r\n    <strong>Unauthorized copying, reproduction, or distribution</strong> of any materials from the application is strictly prohibited.\r\n</p>\r\n");
        __builder.AddMarkupContent(22, "<h2>Acceptance of Terms</h2>\r\n");
        __builder.AddMarkupContent(23, "<p class=\"font-14\">\r\n    By installing and using ZenvaVia, you acknowledge that:\r\n</p>\r\n");
        // This final list has no trailing line breaks and ends the page; a section added after it
        // would take the next sequence number, 25.
        __builder.AddMarkupContent(24, "<ul class=\"font-14\"><li>You have read and understood this disclaimer;</li>\r\n    <li>You are aware of and accept all associated risks;</li>\r\n    <li>ZenvaVia is not responsible for any consequences resulting from your use of the application.</li></ul>");
    }
}
