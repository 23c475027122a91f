/*
 * Copies a trustline item onto a currency DTO in place. BalanceStr is formatted with the invariant
 * culture, so its decimal separator is a dot whatever the device culture.
 */
using System.Globalization;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Helpers;

namespace Wallet.UI.App.Mappers;
internal static class TrustlineMappers
{
    public static Action<XrpCurrencyDto, TrustlineItemDto> TrustlineItemDtoToXrpCurrencyDto = (result, item) =>
    {
        result.Icon = item.Icon;
        result.Name = item.Name;
        result.Issuer = item.Issuer;
        result.CurrencyCode = item.CurrencyCode;
        result.Balance = item.Balance;
        result.BalanceStr = ValueHelpers.ToDecimalFormat(item.Balance).ToString(CultureInfo.InvariantCulture);
        result.Limit = item.Limit;
    };
}
