/*
 * Turns a change, a minimum and a maximum amount, each with a percent, into signed dollar text
 * plus a CSS class that marks negative values. All three fields follow the same rules.
 */
namespace Wallet.UI.App.Models.Portfolio;

public sealed class PortfolioDetailsStatModel
{
    #region CTOR

    #endregion

    #region Public and private properties

    public string Change { get; private set; } = null!;

    public string ChangeCssClass { get; private set; } = null!;

    public string Min { get; private set; } = null!;

    public string MinCssClass { get; private set; } = null!;

    public string Max { get; private set; } = null!;

    public string MaxCssClass { get; private set; } = null!;

    #endregion

    #region Public and private methods

    public void Update(double change, double changePercent, double min, double minPercent, double max, double maxPercent)
    {
        // Zero prints "0" with no percent; a NaN amount matches no branch and leaves the previous
        // text and class in place.
        if (change == 0)
        {
            Change = "0";
            ChangeCssClass = string.Empty;
        }
        else if (change > 0)
        {
            // The percent's own sign is dropped, so change 3 with percent -2 gives "+$3 (2%)";
            // Trim removes the trailing space when the percent is zero, as in "+$5".
            Change = $"+${change} {GetPercentString(changePercent)}".Trim();
            ChangeCssClass = string.Empty;
        }
        else if (change < 0)
        {
            // The amount is shown as its absolute value after a minus sign, so -4.5 with 1.2 gives
            // "-$4.5 (1.2%)" and the class "negative".
            Change = $"-${Math.Abs(change)} {GetPercentString(changePercent)}".Trim();
            ChangeCssClass = "negative";
        }

        if (min == 0)
        {
            Min = "0";
            MinCssClass = string.Empty;
        }
        else if (min > 0)
        {
            Min = $"+${min} {GetPercentString(minPercent)}".Trim();
            MinCssClass = string.Empty;
        }
        else if (min < 0)
        {
            Min = $"-${Math.Abs(min)} {GetPercentString(minPercent)}".Trim();
            MinCssClass = "negative";
        }

        if (max == 0)
        {
            Max = "0";
            MaxCssClass = string.Empty;
        }
        else if (max > 0)
        {
            Max = $"+${max} {GetPercentString(maxPercent)}".Trim();
            MaxCssClass = string.Empty;
        }
        else if (max < 0)
        {
            Max = $"-${Math.Abs(max)} {GetPercentString(maxPercent)}".Trim();
            MaxCssClass = "negative";
        }
    }

    private string GetPercentString(double value)
    {
        if (value == 0)
        {
            return string.Empty;
        }

        return $"({Math.Abs(value)}%)";
    }

    #endregion
}
