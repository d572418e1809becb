/*
 * Polling response in which ServerTime, Status, PrivateBoardLastId, FollowerMaxId and
 * GiftBoxListMaxId carry no attributes and are always written. Every other member is skipped in
 * serialized JSON when it equals its declared default. A missing key leaves a property at its C#
 * default, so consumers have to null-check the maps, lists and objects before using them.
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
	public class ResponsePolling : ResponseBase
	{
		public long ServerTime { get;set; }
		public UserStatusModel Status { get;set; }
		public long PrivateBoardLastId { get;set; }

		/// <summary>
		/// Omitted when null; after deserialization, null means the key was absent or explicitly
		/// null, so check before iterating.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, UserPartInfo> FollowersNew{ get;set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int FollowerCount { get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, bool> UpdateFriendNeedHelpRequest { get;set; }
		/// <summary>
		/// Written unconditionally, unlike the maps around it, so a value appears even when
		/// FollowersNew is left out.
		/// </summary>
		public long FollowerMaxId { get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<long,GiftInfo> UpdateGiftBox { get;set; }
		/// <summary>
		/// Also always written, even when UpdateGiftBox is null and therefore skipped.
		/// </summary>
		public long GiftBoxListMaxId { get;set; }

        /// <summary>
        /// Zero is the declared default, so a slot count of 0 is never written and reads the same
        /// as a missing key.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int UserShopSlotCount{ get;set;}

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public Dictionary<int,UserShopModel> UserShop{ get;set;}

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
		public List<UserHelpRequestInfo> ReceivedHelpRequests{ get;set;}

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public AdvInfo AdvQuest{ get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public List<NpcQuestModel> NpcQuest{ get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public RecommendModel Recommend { get;set; }

        /// <summary>
        /// Named HarvestInfo but typed EventInfo; the HarvestInfo type itself is used by
        /// CurrentEventHarvest below.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public EventInfo HarvestInfo { get;set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public HarvestInfo CurrentEventHarvest { get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public EventInfo CoworkInfo { get;set; }

		/// <summary>
		/// Qualified as Struct.CoworkInfo, which resolves to Melvator.Struct; the CoworkInfo
		/// property above is typed EventInfo instead.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Struct.CoworkInfo CurrentEventCowork { get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long EventCoworkGlobalTotalEP { get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public Dictionary<string, long> MelvatorInfo { get;set; }

		/// <summary>
		/// False is the declared default, so a false flag is never written, and a missing key also
		/// reads as false.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(false)]
		public bool IsEventNewYearOpen { get;set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(false)]
		public bool IsEventFriendInviteOpen { get;set; }

        /// <summary>
        /// Skipped only when null; an empty string does not equal null, so it would still be
        /// written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public string NoticeMsg { get;set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool IsEventArborDayOpen { get;set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(null)]
        public List<EventStatus> OpenEventStatus { get;set;}

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(null)]
		public PremiumNPCShopInfo PremiumShopInfo { get;set; }

		public ResponsePolling() : base() {}
	}
}
