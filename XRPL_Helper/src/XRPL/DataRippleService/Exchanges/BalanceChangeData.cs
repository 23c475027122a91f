using XRPL.DataRippleService.Enums;

namespace XRPL.DataRippleService.Exchanges;

/// <summary>
/// One change of a token balance caused by a transaction.
/// </summary>
public class BalanceChangeData
{
    public double amount_change { get; set; }
    public string amount_change_string { get; set; }
    public ChangeTypeEnum ChangeType { get; set; }
    public string currency { get; set; }
    public string counterparty { get; set; }
    public decimal final_balance { get; set; }
    public string final_balance_string { get; set; }
    public DateTime? executed_time { get; set; }
    public string tx_hash { get; set; }
}
