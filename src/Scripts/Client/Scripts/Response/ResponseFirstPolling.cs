/*
 * Bundles server time, follow and follower lists and counts, social scores, user summaries, happy
 * seconds, the user shop, help requests, the gift box and cash discount info. Every member except
 * ServerTime is dropped from serialized JSON when it holds its default, null for references and
 * zero for counts. The constructor sets nothing, so any part missing from the JSON stays null or
 * zero after reading.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;
using UnityEngine;

namespace Melvator.Response
{
	public class ResponseFirstPolling : ResponseBase
	{
		public ResponseFirstPolling()
		{
		}

		/// <summary>
		/// ServerTime has no JSON attribute, so it is written even when zero.
		/// </summary>
		public long ServerTime { get; set; }

	    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<string> Follows { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<string> Followers { get; set; }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int FollowerCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long FollowerMaxId { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, SocialScore> SocialScores { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, UserPartInfo> UserInfo { get; set; }

	    /// <summary>
	    /// Both happy seconds members are separate lists of the same HappySecondsInfo type.
	    /// </summary>
	    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<HappySecondsInfo> HappySecondsReceived { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<HappySecondsInfo> TodayHappySecondsInfos { get; set; }

		// 유저 가게 빈 매대 개수
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int UserShopSlotCount { get; set; }
		
		// 유저 가게에 올라온 Melvator
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<int, UserShopModel> UserShop { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<UserHelpRequestInfo> HelpRequests { get; set; }

        /// <summary>
        /// GiftBox is keyed by a long id, the same shape as UpdateGiftBox in the harvest submit
        /// response and GiftBox in the first sync response.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<long, GiftInfo> GiftBox { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long GiftBoxListMaxId { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long PrivateBoardLastId { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public CashDiscountInfo CashDiscount { get; set; }
	}
}
