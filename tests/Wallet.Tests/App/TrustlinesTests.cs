using Microsoft.Extensions.DependencyInjection;
using Wallet.Ex.XRPL.Models.Methods;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Trustline;
using ZenriTro.Application.Services;

namespace Wallet.Tests.App;

public class TrustlinesTests
{
    private sealed class NoIcons : ICoinIconsService
    {
        public Task<IconDto[]> GetByNames(GetCoinIconsRequest request, CancellationToken token) => Task.FromResult<IconDto[]>([]);
    }

    [Fact]
    public async Task TheOffersListStartsWithSpendableXrpAndAReconnectRefreshesRowsWithoutRepeatingThem()
    {
        await using var app = new AppHost(configure: s => s.AddSingleton<ICoinIconsService>(new NoIcons()));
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
        Assert.Equal([("XRP", 86m), ("USD", 7m)], model.Items.Select(x => (x.Name, x.Balance)));
    }
}
