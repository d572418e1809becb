/*
 * Scroll-list slot that stores its list index and shows an item icon at the given scale with its
 * count.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.UI;

namespace Melvator.UI.Slot
{
	public class RoadSideItemSlot : ScrollListItem {
		public UISprite Icon;
		public UILabel Label;
		
		public void SetItemSlot(int index, DataInfo data, float scale)
		{
			this.Index = index;
			UIHelper.SetItemIcon(this.Icon, data.DataId, scale, false);
			this.Label.text = data.Count.ToString();
		}
	}


}
