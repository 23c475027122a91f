/*
 * Models an NFT offer ledger object. Expiration is read through RippleDateTimeConverter and stays
 * null when absent, and Flags is kept as a raw uint rather than an enum.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Common;

namespace Wallet.Ex.XRPL.Models.Ledger;

public class LONFTokenOffer : BaseLedgerEntry
{
    public Currency Amount { get; set; }
    public string Destination { get; set; }

    [JsonConverter(typeof(RippleDateTimeConverter))]
    public DateTime? Expiration { get; set; }

    /// <summary>
    /// 1 (lsfSellNFToken) for a sell offer.
    /// </summary>
    public uint Flags { get; set; }

    public string NFTokenID { get; set; }
    public string Owner { get; set; }
}
