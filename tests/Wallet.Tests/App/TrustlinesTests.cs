/*
 * Checks the trust line service from two sides. One is paging the import list over a catalogue
 * that contains an XRP row the service drops. The other is the live list that ServiceActivator
 * builds from the test ledger's account lines. The tests register their own ITrustlinesService or
 * ICoinIconsService in place of the content service's.
 */
using Microsoft.Extensions.DependencyInjection;
using Wallet.Ex.XRPL.Models.Methods;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Models;
using WalletContentService.Api.Requests;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Services;
using ZenriTro.Application.Services.Trustlines;

namespace Wallet.Tests.App;

public class TrustlinesTests
{
    private sealed class NoIcons : ICoinIconsService
    {
        /// <summary>
        /// Returns no icons, yet the rows checked below must still have a non-empty Icon.
        /// </summary>
        public Task<IconDto[]> GetByNames(GetCoinIconsRequest request, CancellationToken token) => Task.FromResult<IconDto[]>([]);
    }

    /// <summary>A catalogue of 25 tokens paged as the content service pages it, with XRP as its 4th row.</summary>
    private sealed class Catalogue : ITrustlinesService
    {
        /// <summary>
        /// Row i has issuer r&lt;i&gt; and token T&lt;i&gt;; only row 3 is named XRP.
        /// </summary>
        private readonly List<TrustlineDto> _rows = Enumerable.Range(0, 25)
            .Select(i => new TrustlineDto { Issuer = "r" + i, Token = "T" + i, Name = i == 3 ? "XRP" : "T" + i }).ToList();

        public Task<DataResult<TrustlineDto>> GetAsync(GetTrustlinesRequest request, CancellationToken token) =>
            Task.FromResult(new DataResult<TrustlineDto> { Data = _rows.Skip(request.Skip).Take(request.Take).ToList(), Total = _rows.Count });

        /// <summary>
        /// Any call to this member throws, failing the test.
        /// </summary>
        public Task<TrustlineDto> GetByFullNameAsync(GetTrustlineByFullNameRequest request, CancellationToken token) => throw new NotSupportedException();
    }

    [Fact]
    public async Task TheImportListPagesPastTheDroppedXrpRowWithoutGapsOrRepeats()
    {
        await using var app = new AppHost(configure: s => s.AddSingleton<ITrustlinesService>(new Catalogue()));
        var service = app.Get<ITrustlineService>();

        // As the import page pages: skip moves on by the rows received, a short page ends.
        var first = await service.GetAllAsync("", 0, 20);
        // The first page holds T0 to T2 and T4 to T20, twenty rows, so the service reads 21
        // catalogue rows to fill it. This call, with skip 20, must therefore start at T21 rather
        // than T20, giving the last four rows.
        var second = await service.GetAllAsync("", first.Count, 20);

        Assert.Equal(20, first.Count);
        Assert.Equal(Enumerable.Range(0, 25).Where(i => i != 3).Select(i => "T" + i), first.Concat(second).Select(x => x.Token));
    }

    [Fact]
    public async Task TheOffersListStartsWithSpendableXrpAndAReconnectRefreshesRowsWithoutRepeatingThem()
    {
        await using var app = new AppHost(configure: s => s.AddSingleton<ICoinIconsService>(new NoIcons()));
        // One USD line with balance 5; its row must come after the XRP row.
        app.Ledger.Lines.Add(new TrustLine { Account = "rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe", Currency = "USD", Balance = "5", Limit = "100" });
        var model = new TrustlineListDto<XrpCurrencyDto>();
        using var service = app.Get<ServiceActivator>().GetTrustlineService<XrpCurrencyDto>(Ledger.Address, true, model,
            (row, line) => (row.Name, row.Balance, row.Icon) = (line.Name, line.Balance, line.Icon));

        await service.BeginReceiveDataAsync();
        // 100 XRP less the reserve: 10 for the account and 2 for each of its 2 objects.
        Assert.Equal([("XRP", 86m), ("USD", 5m)], model.Items.Select(x => (x.Name, x.Balance)));
        Assert.All(model.Items, x => Assert.NotEmpty(x.Icon));

        app.Ledger.Lines[0].Balance = "7";
        await app.Ledger.ConnectedAsync();
        // With the balance changed to 7, raising OnConnected reloads the lines: USD shows 7 and
        // the list still holds exactly two rows.
        Assert.Equal([("XRP", 86m), ("USD", 7m)], model.Items.Select(x => (x.Name, x.Balance)));
    }
}
