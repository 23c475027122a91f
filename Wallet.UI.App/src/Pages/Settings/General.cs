/*
 * Backs the general settings page. On initialization it loads the current currency, language and
 * default fee type, plus the selectable lists, into the page model. Each dropdown handler copies
 * the picked value into the model and then persists it through the matching service.
 */
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Transactions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Settings;
using Wallet.UI.Components.DropDown;

namespace Wallet.UI.App.Pages.Settings;
[Authorize]
[Layout(typeof(LayoutSimpleWithPadding))]
public partial class General : PageBase<SettingsGeneralModel>
{
    [Inject] private ICurrencyService _currencyService { get; set; }
    [Inject] private ILanguageService _languageService { get; set; }
    [Inject] private ITransactionService _transactionService { get; set; }

    /// <summary>
    /// The three current values are awaited one after another, and Model is replaced only after all
    /// of them have returned.
    /// </summary>
    protected override async ValueTask OnPageInitializedAsync()
    {
        Model = new()
            {
                CurrentCurrencyCode = await _currencyService.GetCurrent(),
                CurrentLanguageCode = await _languageService.GetCurrent(),
                TransactionFeeType = await _transactionService.GetDefaultFeeAsync(),
                Currencies = _currencyService.GetAll(),
                Languages = _languageService.GetAll(),
                TransactionFeeTypes = _transactionService.GetFeeTypes().ToList()
            };
    }

    protected async Task OnLanguageChanged(DropDownValueChangedArgs<ZenriTro.Application.Dtos.Language.LanguageDto> args)
    {
        // The model is updated before the save call, so if SetAsync throws, the model still holds
        // the new code; the other two handlers follow the same order.
        Model.CurrentLanguageCode = args.Value.Code;
        await _languageService.SetAsync(args.Value.Code);
    }
    protected async Task OnCurrencyChanged(DropDownValueChangedArgs<ZenriTro.Application.Dtos.Currency.CurrencyDto> args)
    {
        Model.CurrentCurrencyCode = args.Value.Code;
        await _currencyService.SetAsync(args.Value.Code);
    }
    protected async Task OnDefaultTransactionFeeChanged(DropDownValueChangedArgs<TransactionFeeDto> args)
    {
        Model.TransactionFeeType = args.Value.Type;
        await _transactionService.SetDefaultFeeTypeAsync(args.Value.Type);
    }

    /// <summary>
    /// The format gives fixed seven decimal places: 0.5m becomes "0.5000000", and 0.123456789m
    /// rounds to "0.1234568".
    /// </summary>
    private string ConvertFeeToString(decimal value) => value.ToString("0.0000000");
}
