/*
 * Shows help questions and answers to signed-in users at /settings/faq as a Bootstrap collapse
 * accordion. The list comes from the injected help service during initialization and is kept as
 * the page model. Rendering then emits a page title, a header with a back button, and one
 * accordion item per entry in list order.
 */
using Wallet.UI.App.Layout;
using ZenriTro.Application.Dtos.Help;
using ZenriTro.Application.Services.Help;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
namespace Wallet.UI.App.Pages.Settings;

[Authorize]
[Layout(typeof(LayoutWithFooter))]
[Route("/settings/faq")]
public class Faq : PageBase<List<FaqItemDto>>
{
    /// <summary>
    /// Source of the FAQ entries, injected before initialization runs so it can be used in
    /// OnPageInitializedAsync.
    /// </summary>
    [Inject] private IHelpService _helpService { get; set; } = default!;

    protected override async ValueTask OnPageInitializedAsync()
    {
        // The call is synchronous, so the model is set before the method returns. A null result
        // would make the loop in BuildRenderTree throw, while an empty list renders an empty
        // accordion container.
        Model = _helpService.GetFaq();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            __builder2.AddContent(2, "Question & support");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(4);
        __builder.AddComponentParameter(5, "Title", "Question & support");
        __builder.AddComponentParameter(6, "Header", "Question & support");
        __builder.AddComponentParameter(7, "ShowBackButton", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.CloseComponent();
        __builder.AddMarkupContent(8, "\r\n\r\n\r\n");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "accordion");
        __builder.AddAttribute(11, "id", "wallets-primary");
        // Counter for per-item ids, incremented before use so the first entry gets 1. For the
        // third entry num is 3, so the panel id is itm(3) and its button targets #itm(3).
        int num = 0;
        foreach (var model in Model)
        {
            ++num;
            // The same sequence numbers repeat on every iteration and no key is set, so on
            // re-render items are matched by position.
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "accordion-item mt-3");
            __builder.OpenElement(14, "h2");
            __builder.AddAttribute(15, "class", "accordion-header m-0");
            __builder.AddAttribute(16, "id", "wallets-primary-header");
            __builder.OpenElement(17, "button");
            __builder.AddAttribute(18, "class", "accordion-button");
            __builder.AddAttribute(19, "type", "button");
            __builder.AddAttribute(20, "data-bs-toggle", "collapse");
            __builder.AddAttribute(21, "data-bs-target", "#itm(" + num.ToString() + ")");
            __builder.AddAttribute(22, "aria-expanded", "False");
            __builder.AddAttribute(23, "aria-controls", "itm(" + num.ToString() + ")");
            // Question and answer are added as text, so any HTML inside them is encoded and shown
            // literally.
            __builder.AddContent(24, model.Question);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(25, "\r\n            ");
            __builder.OpenElement(26, "div");
            __builder.AddAttribute(27, "id", "itm(" + num.ToString() + ")");
            __builder.AddAttribute(28, "class", "accordion-collapse collapse show");
            __builder.AddAttribute(29, "aria-labelledby", "wallets-primary-header");
            // With data-bs-parent pointing at the container, Bootstrap closes any other open panel
            // when one is expanded.
            __builder.AddAttribute(30, "data-bs-parent", "#wallets-primary");
            __builder.OpenElement(31, "div");
            __builder.AddAttribute(32, "class", "accordion-body text-secondary");
            __builder.AddContent(33, model.Answer);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
