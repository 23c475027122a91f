/*
 * Newtonsoft.Json data shapes for NFT metadata: a trait name/value pair, a collection's name,
 * family and description, and top-level info that can nest the collection.
 */
using Newtonsoft.Json;
using System;

namespace XRPL_Helper.NFTs
{
	public class NFTMetaDataAttributes
	{
		[JsonProperty("trait_type")]
		public string Type { get; set; }
		[JsonProperty("value")]
		public string Value { get; set; }

		/// <summary>
		/// Formats a trait as "type: value", for example "Background: Blue".
		/// </summary>
		public override string ToString()
		{
			return $"{Type}: {Value}";
		}
	}
	public class NFTMetaDataCollectionInfo
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("family")]
		public string Family { get; set; }
		[JsonProperty("description")]
		public string Description { get; set; }

		public override string ToString()
		{
			return $"{Name}: {Family}";
		}
	}
	public class NFTMetaDataInfo
	{
		/// <summary>
		/// These properties carry no JsonProperty names, so Json.NET maps them by member name.
		/// </summary>
		public string Name { get; set; }
		public string Description { get; set; }
		public string ExternalUrl { get; set; }
		public NFTMetaDataCollectionInfo? CollectionInfo { get; set; }

	}
}
