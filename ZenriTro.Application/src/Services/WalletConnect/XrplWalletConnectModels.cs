/*
 * Request and result shapes for XRPL signing over WalletConnect, whose snake_case property names
 * serve directly as JSON keys. The two requests deserialize the transaction through different
 * converters, and only the signer variant carries tx_signer.
 */
using Newtonsoft.Json;
using Reown.Core.Network.Models;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Transactions;

namespace ZenriTro.Application.Services.WalletConnect;

[RpcMethod("xrpl_signTransactionFor")]
[RpcRequestOptions(60L, 99997)]
[RpcResponseOptions(60L, 99996)]
public class XrplSignTransactionForRequest
{
    [JsonConverter(typeof(TransactionConverter))]
    public ITransactionCommon tx_json { get; set; }
    
    /// <summary>
    /// A plain bool, so a missing key reads as false.
    /// </summary>
    public bool submit { get; set; }
    public bool autofill { get; set; }
    public string tx_signer { get; set; }
}

[RpcMethod("xrpl_signTransaction")]
[RpcRequestOptions(60L, 99997)]
[RpcResponseOptions(60L, 99996)]
public class XrplSignTransactionRequest
{
    [JsonConverter(typeof(TransactionRequestConverter))]
    public ITransactionCommon tx_json { get; set; }
    /// <summary>
    /// Nullable, so an omitted key stays null and is distinguishable from an explicit false.
    /// </summary>
    public bool? submit { get; set; }
    public bool? autofill { get; set; }
}

public class XrplSignTransactionResult
{
    /// <summary>
    /// For compatibility with xrpl-connect Explorer, 
    /// this value is either a string or an object.
    /// </summary>
    public object tx_json { get; set; }
}
