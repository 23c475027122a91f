namespace XRPL.DataRippleService.Exchanges;

/// <summary>
/// One trade between two accounts: base amount against counter amount at rate counter/base.
/// </summary>
public class ExchangeObject
{
    public string seller { get; set; }
    public string buyer { get; set; }
    public string base_currency { get; set; }
    public string base_issuer { get; set; }
    public double base_amount { get; set; }
    public string counter_currency { get; set; }
    public string counter_issuer { get; set; }
    public double counter_amount { get; set; }
    public double rate { get; set; }
    public uint offer_sequence { get; set; }
    public string taker { get; set; }
    public string tx_hash { get; set; }
    public string tx_type { get; set; }
    public DateTime? executed_time { get; set; }
}
