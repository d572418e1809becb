/*
 * Describes a board quest with its orders, rewards and timing; the point reward defaults to null
 * and the type to Normal when absent from JSON.
 */
using System.Collections.Generic;
using Melvator.Schema;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Melvator.Model {
	public class BoardQuestModel {
		public int NameKey1 { get; set; }
		public int NameKey2 { get; set; }
		public List<BoardQuestOrderModel> Orders { get; set; }
		public long DeletedAt { get; set; }
		public int RegenTime { get; set; }
		public int RewardGameMoney { get; set; }
		public int RewardExp { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(default(Dictionary<string,int>))]
		public Dictionary<string,int> RewardMelvatorPoint {get; set; }

		public string Next { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(BoardQuestType.Normal)]
		public BoardQuestType Type { get; set; }

		/// <summary>
		/// True only when the user holds at least the requested count of every ordered item; null
		/// orders give false, while an empty list gives true.
		/// </summary>
		public bool IsCompleted(UserSchema user)
		{
			if (Orders == null) {
				return false;
			}
			foreach (var order in Orders) {
				if (user.GetItemCount (order.DataId) < order.Count) {
					return false;
				}
			}
			return true;
		}
	}
}
