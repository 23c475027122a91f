using System.Globalization;
using Newtonsoft.Json;
using Wallet.Ex.XRPL.XrplHelpers.Currency;

namespace Wallet.Ex.XRPL.Models.Methods;

public class AccountLinesRequest
{
    public AccountLinesRequest(string account)
    {
        Account = account;
    }

    [JsonProperty("account")]
    public string Account { get; set; }

    [JsonProperty("limit")]
    public int Limit { get; set; }

    [JsonProperty("marker", NullValueHandling = NullValueHandling.Ignore)]
    public object Marker { get; set; }
}

public class AccountLines
{
    [JsonProperty("lines")]
    public List<TrustLine> TrustLines { get; set; }

    [JsonProperty("marker")]
    public object Marker { get; set; }
}

/// <summary>
/// One account_lines entry, seen from the requesting account: Account is the peer (the issuer of
/// a held token), Balance is positive when the requesting account holds the token.
/// </summary>
public class TrustLine
{
    [JsonProperty("account")]
    public string Account { get; set; }

    [JsonProperty("balance")]
    public string Balance { get; set; }

    [JsonProperty("currency")]
    public string Currency { get; set; }

    [JsonProperty("limit")]
    public string Limit { get; set; }

    [JsonProperty("limit_peer")]
    public string LimitPeer { get; set; }

    /// <summary>
    /// The server leaves no_ripple/no_ripple_peer out when they are false.
    /// </summary>
    [JsonProperty("no_ripple")]
    public bool? NoRipple { get; set; } = false;

    [JsonProperty("no_ripple_peer")]
    public bool? NoRipplePeer { get; set; } = false;

    [JsonProperty("quality_in")]
    public uint QualityIn { get; set; }

    [JsonProperty("quality_out")]
    public uint QualityOut { get; set; }

    [JsonIgnore]
    public string CurrencyValidName => CurrencyCodes.ToName(Currency);

    [JsonIgnore]
    public decimal BalanceAsNumber => decimal.TryParse(Balance, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

    [JsonIgnore]
    public double LimitAsNumber => ParseDouble(Limit);

    [JsonIgnore]
    public double LimitPeerAsNumber => ParseDouble(LimitPeer);

    private static double ParseDouble(string value) =>
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
}
