/*
 * Lists the servers from IServersService as radio buttons and saves the chosen one only when the
 * user goes back. OnPageInitializedAsync loads Model, which BuildRenderTree walks to draw one
 * labelled radio per server. A radio's change handler records that server's Id in activeServerId,
 * and OnBackClick reads that field to make the choice current. An "Add new server" link is
 * rendered into the footer section.
 */
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Application.Services.Servers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Wallet.UI.App.Layout;


namespace Wallet.UI.App.Pages.Settings.Servers;

[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/servers")]
[Authorize]
public class Index : PageBase<List<ServerDto>>
{
    /// <summary>
    /// Set by injection; the null! only silences nullable warnings until then.
    /// </summary>
    [Inject] private IServersService _serversService { get; set; } = null!;

    /// <summary>
    /// Stays null unless a radio changes, and then going back saves nothing.
    /// </summary>
    private int? activeServerId = null;

    protected override async ValueTask OnPageInitializedAsync()
    {
        Model = await _serversService.GetAllAsync();
    }

    protected async Task OnBackClick()
    {
        // The pick is saved only here, on back, not when the radio changes; the page is left once
        // it is saved and the connection to it is made.
        if (activeServerId.HasValue)
        {
            await ExecuteAsync(() => _serversService.SetCurrentServerIdAsync(activeServerId.Value, true));
        }

        // Runs whether or not a server was picked.
        appNavigation.Back();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position, so loop items reuse 9 to 23; Blazor's
        // diffing relies on this, so don't compute them.
        builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Servers");
        builder.AddComponentParameter(2, "Header", "Servers");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.AddComponentParameter(4, "OnBackButtonClick", EventCallback.Factory.Create(this, new Func<Task>(OnBackClick)));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex flex-column");
        builder.AddAttribute(8, "style", "gap: 12px;");

        foreach (var server in Model)
        {
            var elementId = server.Host.Replace(".", "").Replace(":", "").Replace("/", "");

            builder.OpenElement(9, "label");
            builder.AddAttribute(10, "class", "box d-flex align-items-center");
            builder.AddAttribute(11, "style", "padding: 18px 12px;");
            builder.AddAttribute(12, "for", elementId);

            builder.OpenElement(13, "h3");
            builder.AddAttribute(14, "class", "flex-grow-1 p-0 m-0");
            builder.AddContent(15, server.Host);
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n            ");

            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "class", "check");
            builder.AddAttribute(19, "type", "radio");
            builder.AddAttribute(20, "name", "servers");
            builder.AddAttribute(21, "id", elementId);
            // Reflects the stored active flag, not a pick that is still unsaved.
            builder.AddAttribute(22, "checked", server.IsActive);
            builder.AddAttribute(23, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () =>
            {
                // Each iteration captures its own server, so every radio records its own Id.
                activeServerId = server.Id;
            }));
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.AddMarkupContent(24, "<div class=\"text-center text-secondary font-14 mt-3\">\r\n        You can add your own server to work with wallets and receive a detailed report on the work. If you need more detailed instructions, follow the link\r\n    </div>");
        builder.CloseElement();
        builder.AddMarkupContent(25, "\r\n\r\n");

        // Fills the section named "footer" instead of the page body.
        builder.OpenComponent<SectionContent>(26);
        builder.AddComponentParameter(27, "SectionName", "footer");
        builder.AddAttribute(28, "ChildContent", (RenderFragment)(footer =>
        {
            footer.OpenElement(29, "div");
            footer.AddAttribute(30, "class", "container-fluid");
            footer.OpenElement(31, "a");
            footer.AddAttribute(32, "href", "./settings/servers/wizard");
            footer.AddAttribute(33, "class", "btn btn-success w-100 btn-ex");
            footer.AddContent(34, "Add new server");
            footer.CloseElement();
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }
}
