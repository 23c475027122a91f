/*
 * Tests page models on their own, without rendering: day grouping of live events, clearing of an
 * amount when event details are replaced, and disposal of a page created without dependency
 * injection.
 */
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;
using Wallet.UI.App.Models.Events;
using ZenriTro.Application.Dtos.Events;
using ZenriTro.Application.Dtos.Transactions;

namespace Wallet.Tests.UI;

public class PagesTests
{
    /// <summary>
    /// Builds a minimal payment event; the grouping test only looks at its hash and date.
    /// </summary>
    private static EventItemDto Item(string hash, DateTime date) => new() { Hash = hash, Date = date, Account = "r", TxType = "Payment" };

    [Fact]
    public async Task AnEventAfterMidnightGetsItsOwnDayNotTheGroupStillNamedToday()
    {
        var model = new EventsAllModel();
        var yesterday = DateTime.Now.AddDays(-1);
        model.InitModel([Item("old", yesterday)]);
        // The page was opened yesterday: that day's group was built as "Today".
        model.Groups[0].Name = "Today";

        // Today's event must start a new group dated today, ahead of yesterday's, rather than join
        // the group named Today. So grouping goes by date, not by group name.
        await model.AddEvent(Item("new", DateTime.Now));

        Assert.Equal([DateOnly.FromDateTime(DateTime.Now), DateOnly.FromDateTime(yesterday)], model.Groups.Select(g => g.Date));
        Assert.Equal(["new", "old"], model.Groups.Select(g => g.Items.Single().Hash));
    }

    [Fact]
    public void AnEventsDetailsDropTheThirdAmountOfTheAmmWithdrawShownBefore()
    {
        static EventDetailsDto Event(TransactionResponseCommon tx) => new()
        {
            Date = DateTime.Now,
            TxDetails = new TransactionDetailsDto { Tx = tx, Details = [] },
            EventInfo = new EventItemDto { AccountBalanceChanges = [new AccountBalanceChangesCurrency { Value = "-5" }] },
        };
        var model = new EventDetailsModel();

        // A withdraw with one balance change of -5 fills the third amount as -5 XRP, with the
        // negative style.
        model.Update(Event(new AMMWithdrawResponse()), "r");
        Assert.Equal(("-5 XRP", "text-negative"), (model.Amount3, model.Amount3CssClass));
        model.Update(Event(new PaymentResponse()), "r");

        // After the payment update both third-amount fields must be null, not the values left from
        // the previous event.
        Assert.Equal((null, null), (model.Amount3, model.Amount3CssClass));
    }

    [Fact]
    public async Task TheOffersPageLeftBeforeItsServicesWereMadeIsDisposed()
    {
        var page = new Wallet.UI.App.Pages.Offers.Index();

        // Passes if DisposeAsync completes without throwing on a page whose injected services were
        // never set.
        await page.DisposeAsync();
    }
}
