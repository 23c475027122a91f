/*
 * Formats a balance overview into display strings; Update replaces all four at once.
 */
using ZenriTro.Application.Helpers;

namespace Wallet.UI.App.Models.Portfolio;

public sealed class PortfolioDetailsOverviewModel
{
    #region Public and private properties

    public string? AvailableBalance { get; private set; }

    public string? BalanceInUsd { get; private set; }

    public string? BalanceLocked { get; private set; }

    public string? Rate { get; private set; }

    #endregion

    #region Public and private methods

    public void Update(double availableBalance, double? balanceInUsd, double? lockedBalance, double? rate)
    {
        AvailableBalance = availableBalance.ToShortValueString();
        BalanceInUsd = balanceInUsd?.ToShortValueString();
        // Convert.ToString of a null double? yields an empty string, while a value such as 2.5
        // gives "2.5" in the current culture.
        BalanceLocked = Convert.ToString(lockedBalance);
        Rate = Convert.ToString(rate);
    }

    #endregion
}
