/*
 * Holds the label, sprite and Uid references of one advertisement list row. No display logic is
 * defined here.
 */
using Melvator.UI.small;
using Melvator.UI.Medium;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;

namespace Melvator.UI.Slot
{
	public class AdvertiseSlot : ScrollListItem
	{
		public UILabel labelName;
		public UILabel labelDesc;
		public UILabel labelCount;
		public UILabel labelGameMoney;
		public UILabel labelLevel;
		public UISprite picture;
		public UISprite iconItem;

		public string Uid { get; set; }
	}
}
