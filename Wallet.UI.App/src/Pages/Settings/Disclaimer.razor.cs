/*
 * Static page showing the app's legal disclaimer under a page header with a back button. It has no
 * state, parameters or injected services, so every render produces the same output. The body is a
 * sequence of fixed HTML strings in reading order: a title, then sections on general information,
 * usage risks, limitation of liability, content ownership and acceptance of terms. Changing the
 * wording means editing those strings directly, keeping them valid HTML.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings;

/// <summary>
/// Uses the simple padded layout and is reachable only at /settings/disclaimer.
/// </summary>
[Layout(typeof(LayoutSimpleWithPadding))]
[Route("/settings/disclaimer")]
public class Disclaimer : PageBase<object>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Title and Header both get the same text, and the back button is shown.
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        __builder.AddComponentParameter(1, "Title", "Disclaimer");
        __builder.AddComponentParameter(2, "Header", "Disclaimer");
        // TypeCheck returns its argument unchanged; it only pins the value's type to bool.
        __builder.AddComponentParameter(3, "ShowBackButton", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n\r\n");
        // AddMarkupContent inserts the string as raw HTML without encoding, so the tags in each
        // string become real elements and any text added here must be escaped by hand.
        __builder.AddMarkupContent(5, "<h1>Disclaimer — ZenvaVia</h1>\r\n");
        __builder.AddMarkupContent(6, "<h2>General Information</h2>\r\n");
        // Each block takes the next fixed sequence number; a new paragraph needs its own constant
        // number, placed so the numbers keep increasing in source order.
        __builder.AddMarkupContent(7, "<p class=\"font-14\">\r\n    ZenvaVia is a decentralized application (dApp) that provides users with tools for storing, \r\n    exchanging, and interacting with digital assets on the XRP Ledger and potentially other supported blockchains.\r\n</p>\r\n");
        __builder.AddMarkupContent(8, "<p class=\"font-14\">\r\n    We are not a financial institution and do not offer investment, legal, or any other professional advice.\r\n</p>\r\n");
        __builder.AddMarkupContent(9, "<p class=\"font-14\">\r\n    No information provided through the application should be interpreted as financial recommendations or professional guidance.\r\n</p>\r\n");
        __builder.AddMarkupContent(10, "<p class=\"font-14\">\r\n    ZenvaVia reserves the right to make changes to the functionality of the application without prior notice.\r\n</p>\r\n");
        __builder.AddMarkupContent(11, "<p class=\"font-14\">\r\n    We do not guarantee any profits and are not responsible for any missed rewards, regardless of the cause.\r\n</p>\r\n");
        __builder.AddMarkupContent(12, "<h2>Usage Risks</h2>\r\n");
        __builder.AddMarkupContent(13, "<p class=\"font-14\">\r\n    Using ZenvaVia and interacting with decentralized protocols involves significant risks, including but not limited to:\r\n</p>\r\n");
        // The list is one markup block, so adding or removing an item means editing the tags
        // inside this string.
        __builder.AddMarkupContent(14, "<ul class=\"font-14\"><li>\r\n        Loss of access to funds due to user errors (e.g., losing a seed phrase);\r\n    </li>\r\n    <li>\r\n        Price volatility of digital assets;\r\n    </li>\r\n    <li>\r\n        Protocol vulnerabilities and network-level risks;\r\n    </li>\r\n    <li>\r\n        Failed transactions or network outages;\r\n    </li>\r\n    <li>\r\n        Interaction with malicious dApps or tokens.\r\n    </li></ul>\r\n");
        __builder.AddMarkupContent(15, "<p class=\"font-14\">\r\n    We do not control the blockchains or protocols you interact with via ZenvaVia.\r\n    All decisions regarding liquidity provision, signing transactions, and any other actions are made solely at your own risk.\r\n</p>\r\n");
        // The liability section pairs a lead paragraph with a list, the same pattern as the risks
        // section above.
        __builder.AddMarkupContent(16, "<h2>Limitation of Liability</h2>\r\n");
        __builder.AddMarkupContent(17, "<p class=\"font-14\">\r\n    ZenvaVia is provided \"as is\" and \"as available,\" without any warranties of any kind, express or implied.\r\n</p>\r\n");
        __builder.AddMarkupContent(18, "<p class=\"font-14\">\r\n    We are not liable for:\r\n</p>\r\n");
        __builder.AddMarkupContent(19, "<ul class=\"font-14\"><li>Direct or indirect losses;</li>\r\n    <li>Loss of digital assets;</li>\r\n    <li>Missed profits;</li>\r\n    <li>Consequences arising from interactions with other users, projects, or protocols;</li>\r\n    <li>Security breaches caused by third-party software, malicious dApps, or unforeseen vulnerabilities.</li></ul>\r\n");
        __builder.AddMarkupContent(20, "<p class=\"font-14\">\r\n    You are solely responsible for complying with all applicable laws and regulations when using the application.\r\n</p>\r\n");
        __builder.AddMarkupContent(21, "<h2>Content Ownership and Use</h2>\r\n");
        __builder.AddMarkupContent(22, "<p class=\"font-14\">\r\n    All interface elements of ZenvaVia, including but not limited to text, logos, visuals, and tools, are the property of the project or its partners.\r\n</p>\r\n");
        __builder.AddMarkupContent(23, "<p class=\"font-14\">\r\n    Unauthorized copying, reproduction, or distribution of any materials from the application is strictly prohibited.\r\n</p>\r\n");
        __builder.AddMarkupContent(24, "<h2>Acceptance of Terms</h2>\r\n");
        __builder.AddMarkupContent(25, "<p class=\"font-14\">\r\n    By installing and using ZenvaVia, you acknowledge that:\r\n</p>\r\n");
        // The last block has no trailing line break because nothing follows it.
        __builder.AddMarkupContent(26, "<ul class=\"font-14\"><li>You have read and understood this disclaimer;</li>\r\n    <li>You are aware of and accept all associated risks;</li>\r\n    <li>ZenvaVia is not responsible for any consequences resulting from your use of the application.</li></ul>");
    }
}
