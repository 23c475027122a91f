/*
 * Models an NFT page ledger object whose token list is read by NFTokenListConverter into NFToken
 * items, each with an ID and URI.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;

namespace Wallet.Ex.XRPL.Models.Ledger;

public class LONFTokenPage : BaseLedgerEntry
{
    [JsonConverter(typeof(NFTokenListConverter))]
    public List<NFToken> NFTokens { get; set; }
}

public class NFToken
{
    public string NFTokenID { get; set; }
    public string URI { get; set; }
}
