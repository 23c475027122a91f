/*
 * Page for adding a server host or, when the route carries an Id, editing an existing one. On load
 * with an Id it reads the stored host into the host field, which the TextBox edits through
 * ValueChanged. SaveAsync validates the host and then updates or adds. The back button and the
 * footer's create button both call it and navigate back only when it returns true. The create
 * button is rendered into the layout's "footer" section.
 */
using ZenriTro.Application.Commands.Servers;
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Application.Services.Servers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings.Servers;

[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/servers/wizard/{Id:int?}")]
public class Wizard : PageBase<List<ServerDto>>
{
    [Inject] private IServersService _serversService { get; set; }

    private string host;
    private bool isValid = true;

    [Parameter]
    public int? Id { get; set; }

    protected override async ValueTask OnPageInitializedAsync()
    {
        // With no Id the page starts with an empty host for a new server.
        if (!Id.HasValue) return;

        var srv = await _serversService.GetByIdAsync(Id!.Value);

        host = srv.Host;
    }

    private async ValueTask<bool> SaveAsync()
    {
        // isValid is also passed to the TextBox, so a blank or whitespace-only host shows as
        // invalid on the next render and nothing is saved.
        isValid = !string.IsNullOrWhiteSpace(host);

        if (!isValid) return false;

        if (Id.HasValue)
        {
            await _serversService.UpdateAsync(Id.Value, host);
        }
        else
        {
            await _serversService.AddAsync(new AddServerCommand()
            {
                Host = host,
            });
        }

        return true;
    }

    private async Task BackButtonClick()
    {
        // For a new server, back leaves without saving; an edited server is saved first and stays
        // on the page if the host is blank.
        if (!Id.HasValue)
        {
            appNavigation.Back();

            return;
        }

        if (await SaveAsync())
        {
            appNavigation.Back();
        }
    }

    private async Task CreateClick()
    {
        if (await SaveAsync())
        {
            appNavigation.Back();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Add server");
        builder.AddComponentParameter(2, "Header", "Add server");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.AddComponentParameter(4, "OnBackButtonClick", EventCallback.Factory.Create(this, BackButtonClick));
        builder.CloseComponent();

        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<Wallet.UI.Components.TextBox.TextBox>(6);
        builder.AddComponentParameter(7, "Label", "Server");
        builder.AddComponentParameter(8, "IsValid", isValid);
        builder.AddComponentParameter(9, "Value", host);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => host = value));
        builder.CloseComponent();

        builder.AddMarkupContent(11, "\r\n\r\n");

        // SectionContent sends this fragment to the "footer" outlet of LayoutWithFixedFooter
        // instead of rendering it at this point.
        builder.OpenComponent<SectionContent>(12);
        builder.AddComponentParameter(13, "SectionName", "footer");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(footer =>
        {
            footer.OpenElement(15, "div");
            footer.AddAttribute(16, "class", "d-flex p-round-16 btn-block");
            footer.OpenElement(17, "div");
            footer.AddAttribute(18, "class", "w-100");

            // Only new servers get the create button; edits are saved through the back button
            // instead.
            if (!Id.HasValue)
            {
                footer.OpenElement(19, "button");
                footer.AddAttribute(20, "class", "btn btn-success btn-ex mt-2 w-100");
                footer.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateClick));
                footer.AddContent(22, "Save and add server");
                footer.CloseElement();
            }

            footer.CloseElement();
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }
}
