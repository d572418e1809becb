/*
 * Holds one market slot's item, price and purchase and payment flags; a new slot starts as an item
 * entry with empty id, zero count and price, and both flags false.
 */
using Melvator.Data;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Model {
	public class MarketModel {
		public DataInfo Data { get; set; }
		public int Price { get; set; }
		public bool IsPurchased { get; set; }
		public bool IsPaid { get; set; }

		public MarketModel () {
			this.Data = new DataInfo {
				ObjectType = ObjectType.Item,
				DataId = string.Empty,
				Count = 0
			};
			this.Price = 0;
			this.IsPurchased = false;
			this.IsPaid = false;
		}
	}
}
