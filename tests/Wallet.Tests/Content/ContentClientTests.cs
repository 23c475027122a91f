/*
 * Tests that the content service client interfaces, resolved from DI, send the expected HTTP GETs
 * and read the JSON answers. A fake HttpMessageHandler replaces the primary handler of every
 * HttpClient. It records each method and URI and answers by path. Build sets up either the Blazor
 * or the server gateway, with or without a configured service address.
 */
using System.Net;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using WalletContentService.Api.Client.Configurations;
using WalletContentService.Api.Client.IoC;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;

namespace Wallet.Tests.Content;

public class ContentClientTests
{
    /// <summary>
    /// Records each request as "METHOD uri" and answers 200 with the JSON that answer gives for the
    /// request path.
    /// </summary>
    private sealed class Handler(Func<string, string> answer) : HttpMessageHandler
    {
        public List<string> Requests { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri!.ToString();
            Requests.Add(request.Method + " " + uri);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(answer(request.RequestUri.AbsolutePath), Encoding.UTF8, "application/json")
            });
        }
    }

    /// <summary>
    /// configured, when given, sets ContentServiceUri; server picks the server gateway setup over
    /// the Blazor one with its base address.
    /// </summary>
    private static ServiceProvider Build(Handler handler, string? configured, bool server = false)
    {
        var services = new ServiceCollection();
        if (configured != null)
            services.Configure<ServiceApiPointsConfiguration>(c => c.ContentServiceUri = configured);
        if (server)
            services.ConfigureServiceGateway();
        else
            services.ConfigureServiceGatewayBlazor("http://127.0.0.1:5080/");
        // ConfigureAll reaches every named HttpClient, so no request goes past the fake handler.
        services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.PrimaryHandler = handler));
        return services.BuildServiceProvider();
    }

    [Fact]
    public async Task Calls_through_the_service_interfaces_reach_http_and_read_the_answers()
    {
        // Icons and trustline paths get their own answers; any other path, such as
        // get-by-full-name, gets the single trustline.
        var handler = new Handler(path => path switch
        {
            "/api/coin-icons/get-by-names" => """[{"name":"rA-USD","base64":"AAEC"}]""",
            "/api/trustlines" => """{"data":[{"issuer":"rA","token":"USD","amount":1.5,"verified":true}],"total":7}""",
            _ => """{"issuer":"rIssuer","token":"CUR","name":"Cur","holders":3,"createDate":"2024-05-01T00:00:00"}""",
        });
        using var provider = Build(handler, null);
        var icons = provider.GetRequiredService<ICoinIconsService>();
        var trustlines = provider.GetRequiredService<ITrustlinesService>();

        // Two names are asked for, but the answer holds one icon, so the result holds one.
        var icon = Assert.Single(await icons.GetByNames(new GetCoinIconsRequest { Names = ["rA-USD", "rB-EUR"] }, CancellationToken.None));
        var page = await trustlines.GetAsync(new GetTrustlinesRequest { Query = "sol" }, CancellationToken.None);
        var one = await trustlines.GetByFullNameAsync(new GetTrustlineByFullNameRequest { FullName = "rIssuer-CUR" }, CancellationToken.None);

        // Lists are sent as repeated Names keys, and a page request without Skip and Take still
        // sends Skip=0 and Take=20.
        Assert.Equal(
        [
            "GET http://127.0.0.1:5080/api/coin-icons/get-by-names?Names=rA-USD&Names=rB-EUR",
            "GET http://127.0.0.1:5080/api/trustlines?Query=sol&Skip=0&Take=20",
            "GET http://127.0.0.1:5080/api/trustlines/get-by-full-name?FullName=rIssuer-CUR",
        ], handler.Requests);
        Assert.Equal(("rA-USD", "AAEC"), (icon.Name, icon.Base64));
        Assert.Equal(7, page.Total);
        var line = Assert.Single(page.Data);
        Assert.Equal(("rA", "USD", 1.5, true), (line.Issuer, line.Token, line.Amount, line.Verified));
        // createDate in the JSON is read into a DateTime.
        Assert.Equal(("Cur", 3, new DateTime(2024, 5, 1)), (one.Name, one.Holders, one.CreateDate));
    }

    [Fact]
    public async Task Configured_address_replaces_the_default()
    {
        var handler = new Handler(_ => "[]");
        // The configured address takes the place of the base address passed to the Blazor setup.
        using var provider = Build(handler, "http://127.0.0.1:5081/");

        await provider.GetRequiredService<ICoinIconsService>().GetByNames(new GetCoinIconsRequest { Names = ["x"] }, CancellationToken.None);

        Assert.StartsWith("GET http://127.0.0.1:5081/api/", Assert.Single(handler.Requests));
    }

    [Fact]
    public async Task Server_setup_sends_each_name_as_its_own_key()
    {
        var handler = new Handler(_ => "[]");
        // The server setup builds the same repeated-key query for Names from the configured
        // address.
        using var provider = Build(handler, "http://127.0.0.1:5081/", server: true);

        await provider.GetRequiredService<ICoinIconsService>().GetByNames(new GetCoinIconsRequest { Names = ["rA-USD", "rB-EUR"] }, CancellationToken.None);

        Assert.Equal("GET http://127.0.0.1:5081/api/coin-icons/get-by-names?Names=rA-USD&Names=rB-EUR", Assert.Single(handler.Requests));
    }
}
