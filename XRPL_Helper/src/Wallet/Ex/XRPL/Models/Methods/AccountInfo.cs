/*
 * Request and reply shapes for account_info: the request sends one account address, and the reply
 * exposes that account's root object under account_data.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Models.Methods;

public class AccountInfoRequest
{
    public AccountInfoRequest(string account)
    {
        Account = account;
    }

    [JsonProperty("account")]
    public string Account { get; set; }
}

public class AccountInfo
{
    [JsonProperty("account_data")]
    public LOAccountRoot AccountData { get; set; }
}
