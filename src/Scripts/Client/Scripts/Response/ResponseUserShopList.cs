/*
 * User shop list response in which UserShopSlotCount is always written. Every other member is
 * skipped in serialized JSON when it equals its declared default of null or 0. Consumers have to
 * null-check the maps and the single updated slot, because a missing key leaves them null.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Melvator.Response
{
	public class ResponseUserShopList : ResponseBase
	{
		public int UserShopSlotCount { get;set ;}

        /// <summary>
        /// Slots keyed by int, the same map shape as UserShop in ResponsePolling.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
		public Dictionary<int,UserShopModel> UserShop { get;set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public Dictionary<string, List<UserShopModel>> npcshop { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public Dictionary<string, UserPartInfo> buyingUserInfo { get; set; }


		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public UserShopModel UpdateShopSlot { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
		public Dictionary<string, int> RoadsideShopCountPerDay { get; set;}

        /// <summary>
        /// Zero is the declared default, so neither expansion count is written when it is 0, and a
        /// missing key reads as 0 too.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int UserShopExpand { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int UserShopExpandByFollow { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long UserLastAdvertiseAt { get; set; }


		public ResponseUserShopList() : base() {}
	}
}
