/*
 * Holds an optional amount and currency, plus sub-text, for a currency box.
 */
namespace Wallet.UI.Components.CurrencyBox;

public sealed class CurrencyBoxData
{
    public double? Amount { get; set; }
    public string? Currency { get; set; }
    public string AmountSubText { get; }
}
