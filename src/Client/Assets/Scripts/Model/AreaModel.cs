/*
 * Tracks expanded areas and bridge repairs, where each repaired bridge id maps to a timestamp that
 * is compared with the bridge's Time from ConstData.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Util;
using System.Linq;

namespace Melvator.Model
{
	public class AreaModel
	{
		public List<string> ExpandedAreas { get; set; }
		public Dictionary<string, long> RepairedBridges {get; set;}

		public AreaModel ()
		{
			ExpandedAreas = new List<string>();
			RepairedBridges = new Dictionary<string, long>();
		}

		/// <summary>
		/// Walks bridges in key order and stops at the first one not yet repaired. With keys 1, 2,
		/// 3 and only 1 repaired, only 2 is expandable. If all are repaired, the last key counts as
		/// expandable.
		/// </summary>
		public bool IsExpandableBridge (string bridgeId) {
			string id = string.Empty;

			foreach (var key in ConstData.Instance.FarmBridge.OrderBy(x => x.Key)) {
				id = key.Key;

				if (IsRepairedBridge(id) == false) {
					break;
				}
			}

			return id == bridgeId;
		}

		public bool IsRepairedBridge (string bridgeId) {
			if (!RepairedBridges.ContainsKey (bridgeId) || !ConstData.Instance.FarmBridge.ContainsKey (bridgeId)) {
				return false;
			}
			int remains = RepairBridgeRemains(bridgeId);
			if (remains > 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Time minus the seconds since the stored timestamp: Time 600 with 200 seconds elapsed
		/// gives 400. The result goes negative once overdue and is 0 for unrecorded or unknown
		/// bridges.
		/// </summary>
		public int RepairBridgeRemains (string bridgeId) {
			if (!RepairedBridges.ContainsKey (bridgeId) || !ConstData.Instance.FarmBridge.ContainsKey (bridgeId)) {
				return 0;
			}

			var farmBridgeData = ConstData.Instance.FarmBridge [bridgeId];
			var now = Timer.GetTimestamp ();
			var completeAt = RepairedBridges [bridgeId];
			var elapsed = (int)(now - completeAt);
			var remains = (farmBridgeData.Time - elapsed);
			return remains;
		}
	}
}
