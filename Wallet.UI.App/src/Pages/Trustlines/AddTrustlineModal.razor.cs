/*
 * Shows a popup form that either creates a new trustline or edits an existing one, then turns the
 * filled-in command into a transaction for confirmation. Show and the two ShowEdit overloads fill
 * the shared command and set the isEditMode flag before they open the popup. The render methods
 * read both to choose the heading, the inputs and the button. Input callbacks write straight back
 * into command, so the submit handlers send whatever the user typed. Either handler asks the
 * transaction service for a transaction, stores it in session storage, moves to the confirm page
 * and closes the popup.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Services.Transactions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.Components.Popup;
using Wallet.Storage.Storage;
using Wallet.UI.Components.Base;
using Wallet.UI.Components.NumberBox;
using Wallet.UI.Components.Switcher;
using Wallet.UI.Components.TextBox;
using ZenriTro.Application.Dtos.Transactions;

namespace Wallet.UI.App.Pages.Trustlines;

public class AddTrustlineModal : PageBase<BaseComponent>
{
    [Inject] private ITransactionService _transactionService { get; set; }
    [Inject] private ISessionStorageService _sessionStorageService { get; set; }
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so Show, ShowEdit and Hide need the popup
    /// to have rendered at least once.
    /// </summary>
    private Popup? _popupRef;
    /// <summary>
    /// One command object is reused across openings: Show and the dto overload of ShowEdit
    /// overwrite its fields instead of replacing it.
    /// </summary>
    private TransactionSetTrustlineCommand command = new();
    private bool isEditMode;
    public void Show()
    {
        // The four fields the form uses are all reset, so values from an earlier edit or entry do
        // not reappear in a new form.
        command.Issuer = string.Empty;
        command.Token = string.Empty;
        command.Limit = 0;
        command.NoRipple = false;
        isEditMode = false;
        _popupRef.Show();
    }

    public void ShowEdit(TrustlineItemDto trustline)
    {
        command.Issuer = trustline.Issuer;
        command.Token = trustline.CurrencyCode;
        command.Limit = trustline.Limit;
        command.NoRipple = trustline.NoRipple;
        isEditMode = true;
        _popupRef.Show();
    }
    public void  ShowEdit(TransactionSetTrustlineCommand cmd)
    {
        // The caller's object itself becomes the command, so changes made in the form also change
        // that object.
        command = cmd;
        isEditMode = true;
        _popupRef.Show();
    }

    public void Hide()
    {
        _popupRef.Hide();
    }

    private async Task OnSetTrustlineClick()
    {
        await ExecuteAsync(async () =>
        {
            var tran = await _transactionService.SetTrustlineAsync(command);
            // The transaction is saved in session storage and also handed to the navigation call.
            // If the service call throws, none of the later steps run and the popup stays open.
            await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
            appNavigation.GoTo("./transaction/confirm", tran);
            _popupRef.Hide();
        });
    }
    
    private async Task OnEditTrustlineAsync()
    {
        await ExecuteAsync(async () =>
        {
            var tran = await _transactionService.EditTrustlineAsync(command);
            await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
            appNavigation.GoTo("./transaction/confirm", tran);
            _popupRef.Hide();
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Popup>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)RenderHeader);
        builder.AddAttribute(2, "Body", (RenderFragment)RenderBody);
        builder.AddAttribute(3, "Footer", (RenderFragment)RenderFooter);
        builder.AddComponentReferenceCapture(4, value => _popupRef = (Popup)value);
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder header)
    {
        if (isEditMode)
        {
            // Each branch has its own sequence number, so the renderer treats the two headings as
            // different content when the mode changes.
            header.AddMarkupContent(0, "<h3 class=\"font-18\" style=\"padding-top: 4px;\">Edit trustline</h3>");
        }
        else
        {
            header.AddMarkupContent(1, "<h3 class=\"font-18\" style=\"padding-top: 4px;\">Set new trustline</h3>");
        }
    }

    private void RenderBody(RenderTreeBuilder body)
    {
        body.OpenComponent<NumberBox<double>>(0);
        body.AddComponentParameter(1, "Label", "Limit");
        body.AddComponentParameter(2, "Value", command.Limit);
        // The callback is created with this component as receiver, so each change also re-renders
        // the modal with the new value.
        body.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<double>(this, value => command.Limit = value));
        body.CloseComponent();

        // In edit mode only the limit and the no-ripple switch can be changed. The early return
        // skips the issuer and currency code boxes, so those values stay as they were loaded.
        if (isEditMode)
        {
            body.OpenComponent<Switcher>(4);
            body.AddComponentParameter(5, "Class", "mt-12");
            body.AddComponentParameter(6, "Label", "No Ripple");
            body.AddComponentParameter(7, "Value", command.NoRipple);
            body.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => command.NoRipple = value));
            body.CloseComponent();
            return;
        }

        body.OpenComponent<TextBox>(9);
        body.AddComponentParameter(10, "Label", "Issuer");
        body.AddComponentParameter(11, "Class", "mt-12");
        body.AddComponentParameter(12, "Value", command.Issuer);
        body.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => command.Issuer = value));
        body.CloseComponent();

        body.OpenComponent<TextBox>(14);
        body.AddComponentParameter(15, "Label", "Currency code");
        body.AddComponentParameter(16, "Class", "mt-12");
        body.AddComponentParameter(17, "Value", command.Token);
        body.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => command.Token = value));
        body.CloseComponent();
    }

    private void RenderFooter(RenderTreeBuilder footer)
    {
        if (isEditMode)
        {
            footer.OpenElement(0, "button");
            footer.AddAttribute(1, "class", "btn btn-success w-100 btn-ex");
            // Edit mode submits through EditTrustlineAsync. The new-trustline path below uses
            // SetTrustlineAsync instead and also offers a link to the import page.
            footer.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditTrustlineAsync));
            footer.AddContent(3, "Edit");
            footer.CloseElement();
            return;
        }

        footer.OpenElement(4, "button");
        footer.AddAttribute(5, "class", "btn btn-success w-100 btn-ex");
        footer.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSetTrustlineClick));
        footer.AddContent(7, "Set trustline");
        footer.CloseElement();
        footer.AddMarkupContent(8, "<a href=\"./trustlines/import\" class=\"btn btn-dark w-100 btn-ex mt-16\">Import</a>");
    }
}
