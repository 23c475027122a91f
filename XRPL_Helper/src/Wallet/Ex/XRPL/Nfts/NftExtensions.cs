/*
 * Pulls NFT metadata into dictionaries: GetAttributes maps each item's Type to its Value, skipping
 * items that fail to parse or read as null, and GetNFTMetaDictionaries flattens nested
 * dictionaries and JObjects into a list of one-entry leaf dictionaries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XRPL_Helper.NFTs;

namespace Wallet.Ex.XRPL.Nfts;

public static class NftExtensions
{
    public static Dictionary<string, object> GetAttributes(this IEnumerable<object> info)
    {
        var attributes = new Dictionary<string, object>();
        try
        {
            if (info != null)
            {
                foreach (var attr in info)
                {
                    try
                    {
                        // Items are read through their string form, so a JObject item parses as
                        // its JSON text.
                        var jsonAttr = JsonConvert.DeserializeObject<NFTMetaDataAttributes>($"{attr}");
                        if (jsonAttr == null)
                        {
                            continue;
                        }
                        // Add throws on a repeated or null Type; the catch skips that item, so the
                        // first occurrence wins.
                        attributes.Add(jsonAttr.Type, jsonAttr.Value);
                    }
                    catch (Exception e)
                    {
                        continue;
                    }
                }
            }
        }
        catch (Exception e)
        {
        }
        return attributes;
    }

    public static List<Dictionary<string, object>> GetNFTMetaDictionaries(this object value)
    {
        if (value is Dictionary<string, object> dic)
        {
            var dicList = new List<Dictionary<string, object>>();

            foreach (var (key, result) in dic)
            {
                if (result is Dictionary<string, object> d)
                {
                    dicList.AddRange(result.GetNFTMetaDictionaries());
continue;
                }

                if (result is JObject jo)
                {
                    try
                    {
                        // Round-trips through JSON text so the object becomes a dictionary the
                        // recursion can walk; deeper objects arrive as JObject again.
                        var jsonAttr = JsonConvert.DeserializeObject<Dictionary<string, object>>(jo.ToString());
                        dicList.AddRange(jsonAttr.GetNFTMetaDictionaries());
                    }
                    catch (Exception e)
                    {
                        dicList.Add(new Dictionary<string, object> { { key, value } });
                    }
                    continue;
                }
                // Leaf pair; parent keys are dropped, so {"a":1,"b":{"c":2}} yields [{a:1},{c:2}].
                dicList.Add(new Dictionary<string, object> { { key, result } });
            }
            return dicList;
        }

        // Anything that is not a dictionary yields an empty list.
        return new List<Dictionary<string, object>>();
    }
}
