namespace Wallet.Ex.XRPL.Models.Common.Common;

/// <summary>
/// A currency without an amount, as in an AMM's Asset/Asset2: {currency, issuer}.
/// </summary>
public class IssuedCurrency
{
    [Newtonsoft.Json.JsonProperty("currency")]
    public string Currency { get; set; }

    [Newtonsoft.Json.JsonProperty("issuer", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public string Issuer { get; set; }
}

/// <summary>
/// The XRP asset: {currency: "XRP"}.
/// </summary>
public class XRP : IssuedCurrency
{
}
