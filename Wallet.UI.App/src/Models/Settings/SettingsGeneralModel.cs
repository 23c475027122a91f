/*
 * Holds the chosen currency, language and fee type, plus the option lists to choose from; the
 * lists stay null until assigned, and the fee type starts at the enum's default.
 */
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Language;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Enums;

namespace Wallet.UI.App.Models.Settings;

public class SettingsGeneralModel
{
    public string? CurrentCurrencyCode { get; set; }
    public string? CurrentLanguageCode { get; set; }
    public TransactionFeeTypes TransactionFeeType { get; set; }

    public List<CurrencyDto>? Currencies { get; set; }

    public List<LanguageDto>? Languages { get; set; }

    public List<TransactionFeeDto>? TransactionFeeTypes { get; set; }
}
