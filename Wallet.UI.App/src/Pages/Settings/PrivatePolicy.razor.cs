/*
 * Renders a fixed privacy policy page: a PageHeader component configured with a title, a header
 * and a back button, followed by a run of raw HTML markup blocks for the headings, paragraphs and
 * lists. The page has no injected services, fields, parameters or event handlers, so all of its
 * output comes from the literals in BuildRenderTree. The layout and route attributes tie it into
 * the settings area. Each markup block is one render-tree frame, and blocks appear in the order of
 * their calls.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings;

/// <summary>
/// Static privacy policy page sharing the disclaimer's layout and header pattern; the route segment
/// is "private-policy" while the heading says "Privacy policy".
/// </summary>
[Layout(typeof(LayoutSimpleWithPadding))]
[Route("/settings/private-policy")]
public class PrivatePolicy : PageBase<object>
{
    /// <summary>
    /// Every call here is a fixed literal, so the page renders the same every time and never needs
    /// to re-render for data.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Everything added between OpenComponent and the matching CloseComponent becomes a
        // parameter of PageHeader, so the three parameter calls must stay inside that pair.
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        // The header title differs from the h1 below, so changing one does not change the other.
        __builder.AddComponentParameter(1, "Title", "Privacy policy");
        // Title and Header are separate parameters that happen to receive the same text; keeping
        // them equal is a choice made here, not something the code enforces.
        __builder.AddComponentParameter(2, "Header", "Privacy policy");
        // Wrapping the literal in TypeCheck<bool> makes a non-bool argument fail at compile time
        // instead of when the component binds its parameters.
        __builder.AddComponentParameter(3, "ShowBackButton", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // Closing the component here makes all the markup that follows siblings of the header in
        // this page's tree, not child content passed to PageHeader.
        __builder.CloseComponent();
        // The leading line breaks match the spacing the disclaimer page leaves between its header
        // and body.
        __builder.AddMarkupContent(4, "\r\n\r\n");
        // The h1 carries no class, while the body paragraphs and lists use font-14, so the title
        // keeps the default heading size. Sequence numbers run 4 to 29 with no gaps, so a new
        // block cannot slot in without renumbering the calls after it.
        __builder.AddMarkupContent(5, "<h1>ZenvaVia Privacy Policy</h1>\r\n");
        // Quotes inside these strings are escaped C# quotes and the curly apostrophe is a literal
        // character, so both reach the HTML unchanged.
        __builder.AddMarkupContent(6, "<p class=\"font-14\">\r\n    ZenvaVia (\"we,\" \"us,\" or \"our\") is committed to protecting the privacy and security of our users’ information. \r\n    This Privacy Policy outlines the types of data we collect, how we use, process, and protect it within our applications. \r\n    By using ZenvaVia applications, you agree to the collection and use of your information in accordance with this Privacy Policy.\r\n</p>\r\n");
        // The section numbers 1 to 9 are typed into each heading string rather than generated, so
        // adding or removing a section means renumbering the later headings by hand.
        __builder.AddMarkupContent(7, "<h2>1. Information We Collect</h2>\r\n");
        // The line breaks and indentation inside the p element are ordinary HTML whitespace, which
        // the browser collapses, so they do not show as extra lines.
        __builder.AddMarkupContent(8, "<p class=\"font-14\">\r\n    We collect both personal and non-personal user data:\r\n</p>\r\n");
        // Strong tags inside list items are raw markup; they work only because AddMarkupContent
        // skips encoding.
        __builder.AddMarkupContent(9, "<ul class=\"font-14\"><li><strong>Personal Data</strong>: Information that can be used to identify an individual, \r\n        including but not limited to names, email addresses, wallet addresses, \r\n        and other contact details provided during registration or use of our platform.\r\n    </li>\r\n    <li><strong>Non-Personal Data</strong>: Information that cannot be used to identify an individual, \r\n        including but not limited to device technical specifications, browsing history, access timestamps, \r\n        usage data, and other statistical or aggregated information.\r\n    </li></ul>\r\n");
        // Every block but the last ends in a line break, which puts a whitespace text node between
        // elements; the browser ignores it between block elements.
        __builder.AddMarkupContent(10, "<p class=\"font-14\">\r\n    We may also collect information from third-party services and integrations when users interact with such services through our platform.\r\n</p>\r\n");
        __builder.AddMarkupContent(11, "<h2>2. Use of Information</h2>\r\n");
        __builder.AddMarkupContent(12, "<p class=\"font-14\">\r\n    We use the collected information for the following purposes:\r\n</p>\r\n");
        // This eight-item list is a single markup frame, so Blazor's diff treats it as one unit.
        // Because the string never changes, the frame is written once and is never patched on
        // later renders.
        __builder.AddMarkupContent(13, "<ul class=\"font-14\"><li>\r\n        To provide, maintain, and improve our platform and its features.\r\n    </li>\r\n    <li>\r\n        To personalize and enhance the user experience on our platform.\r\n    </li>\r\n    <li>\r\n        To monitor and analyze platform usage and trends to better understand user preferences.\r\n    </li>\r\n    <li>\r\n        To conduct research, compile statistics, and develop new features.\r\n    </li>\r\n    <li>\r\n        To process transactions, manage user accounts, and provide customer support.\r\n    </li>\r\n    <li>\r\n        To communicate with users, including sending updates, newsletters, promotions, and other marketing materials.\r\n    </li>\r\n    <li>\r\n        To detect, prevent, and address security or technical issues.\r\n    </li>\r\n    <li>\r\n        To comply with legal obligations and enforce our Terms of Service and other policies.\r\n    </li></ul>\r\n");
        __builder.AddMarkupContent(14, "<h2>3. Information Sharing</h2>\r\n");
        __builder.AddMarkupContent(15, "<p class=\"font-14\">\r\n    We may share user information in the following cases:\r\n</p>\r\n");
        // The items in this list are plain text with no inner tags, unlike the section 1 list, so
        // nothing in it relies on markup being passed through unencoded.
        __builder.AddMarkupContent(16, "<ul class=\"font-14\"><li>\r\n        With our subsidiaries, affiliates, and parent companies for purposes consistent with this Privacy Policy.\r\n    </li>\r\n    <li>\r\n        When required by law, such as responding to subpoenas, court orders, or other legal processes.\r\n    </li>\r\n    <li>\r\n        When necessary to protect the rights, property, or personal safety of ZenvaVia, its users, or the public.\r\n    </li>\r\n    <li>\r\n        In connection with a merger, acquisition, sale of assets, or other corporate restructuring.\r\n    </li>\r\n    <li>\r\n        With third parties for research, statistical, or analytical purposes after the information has been anonymized and aggregated.\r\n    </li></ul>\r\n");
        __builder.AddMarkupContent(17, "<h2>4. Information Security</h2>\r\n");
        // The paragraph text is split across source lines with trailing spaces before each line
        // break; after the browser collapses the whitespace, the sentences still read with a
        // single space between them.
        __builder.AddMarkupContent(18, "<p class=\"font-14\">\r\n    We implement appropriate security measures to protect your information from unauthorized access, disclosure, or alteration. \r\n    These measures include secure data storage, encryption, and regular monitoring for potential vulnerabilities. \r\n    However, no method of transmission or storage is completely secure, and we cannot guarantee the absolute security of your information.\r\n</p>\r\n");
        __builder.AddMarkupContent(19, "<h2>5. Data Retention</h2>\r\n");
        __builder.AddMarkupContent(20, "<p class=\"font-14\">\r\n    We retain user information for as long as necessary to fulfill the purposes outlined in this Privacy Policy, \r\n    comply with legal obligations, resolve disputes, and enforce our agreements. \r\n    After this period, we either delete or anonymize your information.\r\n</p>\r\n");
        __builder.AddMarkupContent(21, "<h2>6. Your Rights and Choices</h2>\r\n");
        // This paragraph introduces the list in the next call; the two are separate frames, so
        // removing one leaves the other in place.
        __builder.AddMarkupContent(22, "<p class=\"font-14\">\r\n    You have the following rights and choices regarding your personal data:\r\n</p>\r\n");
        // Each section's list is a single markup frame, so reordering items means editing the
        // string, not the builder calls.
        __builder.AddMarkupContent(23, "<ul class=\"font-14\"><li>\r\n        Access, modify, and delete your personal data by logging into your account or contacting us via the email address provided below.\r\n    </li>\r\n    <li>\r\n        Opt out of receiving marketing communications by following the unsubscribe link in such emails or contacting us directly.\r\n    </li>\r\n    <li>\r\n        Restrict the use of cookies by adjusting your browser settings. Please note that disabling cookies may affect the functionality of our applications.\r\n    </li></ul>\r\n");
        // Sections 7 and 8 are each just a heading plus one paragraph, which keeps them at two
        // consecutive sequence numbers apiece.
        __builder.AddMarkupContent(24, "<h2>7. International Data Transfers</h2>\r\n");
        __builder.AddMarkupContent(25, "<p class=\"font-14\">\r\n    As a global platform, user information may be transferred to, stored in, or processed in countries other than your country of residence. \r\n    By using our applications, you consent to the transfer, storage, and processing of your personal data outside your country of residence \r\n    in accordance with applicable laws and regulations.\r\n</p>\r\n");
        __builder.AddMarkupContent(26, "<h2>8. Changes to This Privacy Policy</h2>\r\n");
        // Text about notifying users is static content only; no code on this page sends notices or
        // tracks changes to the policy.
        __builder.AddMarkupContent(27, "<p class=\"font-14\">\r\n    We reserve the right to update this Privacy Policy from time to time. \r\n    We will notify users of any significant changes by posting a notice on our platform, updating the effective date, or sending an email to affected users. \r\n    Continued use of the platform after such updates constitutes acceptance of the revised Privacy Policy.\r\n</p>\r\n");
        // This is the last heading; the contact paragraph that follows ends the page and has no
        // trailing line break.
        __builder.AddMarkupContent(28, "<h2>9. Contact Us</h2>\r\n");
        // The mailto link text and href repeat the same address; update both together.
        __builder.AddMarkupContent(29, "<p class=\"font-14\">\r\n    If you have any questions, concerns, or requests related to this Privacy Policy, please contact us at \r\n    <a href=\"mailto:support@zenvavia.example\" class=\"text-success\">support@zenvavia.example</a>.\r\n</p>");
    }
}
