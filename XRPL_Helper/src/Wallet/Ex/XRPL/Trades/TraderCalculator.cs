using Wallet.Ex.XRPL.Extensions;

namespace Wallet.Ex.XRPL.Trades;

/// <summary>
/// Works out the other side of a trade: Volume is the given amount of currency A, Amount the
/// amount of currency B it is worth at the price (B per A), each cut to its own currency's
/// precision. A counter amount, when given, is taken as Amount instead.
/// </summary>
public class TraderCalculator
{
    public TraderCalculator(decimal? amount, decimal? counterAmount, decimal? price, bool aIsXrp, bool bIsXrp)
    {
        Volume = (amount ?? 0).RoundTokenAmount(aIsXrp);
        Amount = (counterAmount ?? Volume * (price ?? 0)).RoundTokenAmount(bIsXrp);
    }

    public decimal Volume { get; }

    public decimal Amount { get; }
}
