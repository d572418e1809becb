/*
 * Holds a user's full state: user info, area, warehouses, board quests, facilities, NPC quests,
 * obstacles, Qltons, achievements, shop, help requests, happy seconds, adv data and last login
 * time. No member has a JSON attribute, so null members are written as null.
 */
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFriend : ResponseBase
	{
		public ResponseFriend()
		{
		}

		/// <summary>
		/// Several members use lowercase names; Json.NET writes these names as given and also
		/// matches differently cased keys when reading.
		/// </summary>
		public UserInfoModel userInfo { get; set; }
        
        public string UserId { get; set; }

		public AreaModel area { get; set; }

		public Dictionary<string, WarehouseModel> warehouse { get; set; }

		public Dictionary<string, BoardQuestModel> boardQuest { get; set; }
		
		public Dictionary<string, FacilityModel> facility { get; set; }

		public List<NpcQuestModel> NpcQuest { get; set; }

		/// <summary>
		/// Each key maps to a set of int pairs, and the HashSet drops any pair whose Key and Value
		/// both equal a pair already present.
		/// </summary>
		public Dictionary<string, HashSet<KeyValuePair<int, int>>> Obstacles { get; set; }

		public Dictionary<string, MelvatorModel> Qltons { get; set; }

		public Dictionary<string, AchievementModel> Achievement { get; set; }

		public int UserShopSlotCount { get; set; }

		public Dictionary<int, UserShopModel> UserShop { get; set; }

		public List<UserHelpRequestInfo> HelpRequests { get; set; }

		public List<HappySecondsInfo> ReceivedHappySeconds { get; set; }

		public List<HappySecondsInfo> MyHappySeconds { get; set; }

		public AdvInfo AdvQuest { get; set; }

		public long LastLoginTime { get; set; }

		public bool AdvDockRepiarIsComplete { get; set; }

		public Dictionary<string, UserPartInfo> VisitingUserInfo { get; set; }
	}
}
