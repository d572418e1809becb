/*
 * Holds the data returned by a first sync: asset strings, a loosely typed options map, harvest and
 * cowork event info with their last records, a search code, cache file entries, daily refresh
 * flags, the gift box, two more flags and a deco id list. Members marked Ignore are dropped from
 * serialized JSON when they are null or false.
 */
using Newtonsoft.Json;
using Melvator.Struct;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melvator.Response
{
	public class ResponseFirstSync : ResponseBase
	{
		public ResponseFirstSync()
		{}

		/// <summary>
		/// Assets, AssetsServerURL and systemOptionUpdate carry no JSON attribute, so they are
		/// written even when null.
		/// </summary>
		public string Assets { get; set; }
		public string AssetsServerURL { get; set; }

		/// <summary>
		/// The values are typed object, so Json.NET fills them with primitives or JSON token
		/// objects, and readers must cast or convert each one.
		/// </summary>
		public Dictionary<string, object> systemOptionUpdate { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public EventInfo HarvestInfo { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public HarvestInfo HarvestLastInfo { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public EventInfo EventCoworkInfo { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public CoworkInfo EventCoworkLastInfo { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public string SearchCode { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<FileCacheInfo> CacheFiles { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
		public bool RefreshedDaily { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(false)]
		public bool RefreshedOffsetDaily { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<long, GiftInfo> GiftBox { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public bool IsRecommendDailyItemGet { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(false)]
		public bool SeveralRankHasNewSticker { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<string> DecoIds { get; set; }
	}
}
