/*
 * Shapes for server-level calls: the reserves of the validated ledger from server_state, account
 * subscribe and unsubscribe requests, the submit reply, and the error fields a response carries.
 * ServerInfo has no members, so deserializing a reply into it keeps none of that reply's fields.
 */
using Newtonsoft.Json;

namespace Wallet.Ex.XRPL.Models.Methods;

public class ServerInfo
{
}

public class ServerState
{
    [JsonProperty("state")]
    public ServerStateInfo State { get; set; }
}

public class ServerStateInfo
{
    [JsonProperty("validated_ledger")]
    public ServerStateLedger ValidatedLedger { get; set; }
}

/// <summary>
/// Reserves in drops.
/// </summary>
public class ServerStateLedger
{
    /// <summary>
    /// Both reserves are unsigned counts of drops. They are read from state.validated_ledger, so a
    /// reply without that object leaves ValidatedLedger null.
    /// </summary>
    [JsonProperty("reserve_base")]
    public ulong ReserveBase { get; set; }

    [JsonProperty("reserve_inc")]
    public ulong ReserveInc { get; set; }
}

public class SubscribeRequest
{
    [JsonProperty("accounts")]
    public List<string> Accounts { get; set; }
}

public class UnsubscribeRequest
{
    [JsonProperty("accounts")]
    public List<string> Accounts { get; set; }
}

/// <summary>
/// The answer to submit.
/// </summary>
public class Submit
{
    [JsonProperty("engine_result")]
    public string EngineResult { get; set; }

    [JsonProperty("engine_result_message")]
    public string EngineResultMessage { get; set; }

    /// <summary>
    /// Untyped, so the echoed transaction is kept as whatever JSON shape Newtonsoft builds for an
    /// object target.
    /// </summary>
    [JsonProperty("tx_json")]
    public object TxJson { get; set; }

    /// <summary>
    /// Only the exact tesSUCCESS code counts. Any other engine result, including tec codes, and a
    /// null result give false.
    /// </summary>
    public bool IsSuccessResult() => EngineResult == "tesSUCCESS";
}

/// <summary>
/// Data of an error the server reported.
/// </summary>
public class BaseResponse
{
    [JsonProperty("id")]
    public object Id { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("error")]
    public string Error { get; set; }

    [JsonProperty("error_message")]
    public string ErrorMessage { get; set; }

    [JsonProperty("request")]
    public object Request { get; set; }
}
