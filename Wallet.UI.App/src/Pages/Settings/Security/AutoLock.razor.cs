/*
 * Settings page that lists auto-lock options from the system service as radio buttons and saves
 * the choice when one changes. Model is filled in OnPageInitializedAsync and then read by
 * BuildRenderTree, which emits one label per option wrapping a heading and a radio. Each radio's
 * onchange passes that option's Value to SetAutoLockAsync.
 */
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Application.Services.Settings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings.Security;

[Authorize]
[Layout(typeof(LayoutSimpleWithPadding))]
[Route("/settings/security/auto-lock")]
public class AutoLock : PageBase<List<AutoLockDto>>
{
    [Inject] protected ISystemService _systemService { get; set; }

    protected bool Checked { get; set; }

    protected override async ValueTask OnPageInitializedAsync()
    {
        Model = await _systemService.GetAutoLockAsync();
    }

    protected async Task SetAutoLockAsync(int value)
    {
        await _systemService.SetAutoLockAsync(value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Auto lock");
        builder.AddComponentParameter(2, "Header", "Auto lock");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.CloseComponent();

        builder.AddMarkupContent(4, "\r\n\r\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex-column-16");

        foreach (var itm in Model)
        {
            builder.OpenElement(7, "label");
            builder.AddAttribute(8, "class", "box d-flex align-items-center");
            builder.AddAttribute(9, "style", "padding: 18px 12px;");
            // The label's for matches the input id built from the same Value, e.g. Value 5 gives
            // "lock-5" for both, so clicking anywhere on the box selects the radio.
            builder.AddAttribute(10, "for", "lock-" + itm.Value.ToString());

            builder.OpenElement(11, "h3");
            builder.AddAttribute(12, "class", "flex-grow-1 p-0 m-0");
            builder.AddContent(13, itm.Text);
            builder.CloseElement();

            builder.AddMarkupContent(14, "\r\n            ");

            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "class", "check");
            builder.AddAttribute(17, "type", "radio");
            // Every radio shares one name, so the browser keeps only one of them selected at a
            // time.
            builder.AddAttribute(18, "name", "servers");
            builder.AddAttribute(19, "id", "lock-" + itm.Value.ToString());
            builder.AddAttribute(20, "checked", itm.IsActive);
            // The lambda captures the loop variable, and foreach gives each pass its own itm, so
            // every radio sends its own Value.
            builder.AddAttribute(21, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetAutoLockAsync(itm.Value)));
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
