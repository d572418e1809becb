/*
 * Describes one item order in a board quest and compares orders by DataId and Count, so order
 * lists can be checked for equality.
 */
using Melvator.Data;
using Melvator.Types;
using Melvator.Schema;
using System.Collections.Generic;
using System.Linq;

namespace Melvator.Model {
	public class BoardQuestOrderModel {
        public string DataId { get; set; }
        public string FacilityId { get; set; }
        public int ItemValue  { get; set; }
        public int UnlockLevel { get; set; }
        public ItemType Type { get; set; }
        public int Count {get;set;}
		
		public BoardQuestOrderModel () {
		}

		public override bool Equals (object obj) {
			BoardQuestOrderModel other = obj as BoardQuestOrderModel;
			return DataId == other.DataId && Count == other.Count;
		}

		/// <summary>
		/// Parses DataId as an integer, using 0 if it is not numeric: DataId 12 with Count 3 hashes
		/// to 123.
		/// </summary>
		public override int GetHashCode () {
			int dataId = 0;
			int.TryParse (DataId, out dataId);
			return dataId * 10 + Count;
		}

		/// <summary>
		/// After the length check, Except removes matches in each direction and Union joins the
		/// leftovers; no leftovers means the lists are equal. Except works on distinct items, so
		/// repeated orders are not counted separately.
		/// </summary>
		public static bool IsSameOrders (List<BoardQuestOrderModel> firstList, List<BoardQuestOrderModel> secondList) {
			if (firstList.Count != secondList.Count) {
				return false;
			}

			var query = (from item in secondList select item).Except (from item in firstList select item).Union ((from item in firstList select item).Except (from item in secondList select item));
			return query.Any () == false;
		}
	}
}
