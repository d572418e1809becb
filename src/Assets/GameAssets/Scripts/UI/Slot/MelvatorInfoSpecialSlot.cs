/*
 * Shows one selectable special item with its owned count, a check mark when its id matches the
 * selected id, and a faded icon when none are owned. Clicks report the slot index and that count
 * back to the owning UI.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.UI.Screen;

namespace Melvator.UI.Slot
{
	public class MelvatorInfoSpecialSlot : ScrollListItem
	{
		public GameObject IconCheck;
		public UISprite Icon;
		public UILabel LabelName;
		public UILabel LabelCount;
		
		private MelvatorInfoUI ui;
		private int index;
		private string dataId;
		/// <summary>
		/// Cached by SetSlot, so OnClickSlot reports the count from the last SetSlot call.
		/// </summary>
		private int ownCount;
		
		public void SetSlot(MelvatorInfoUI ui, int index, string dataId, string selectedDataId)
		{
			this.ui = ui;
			this.index = index;
			this.dataId = dataId;
			this.ownCount = User.Instance.GetItemCount(dataId);;
			
			IconCheck.SetActive(dataId == selectedDataId);
			UIHelper.SetItemIcon(Icon, dataId, 0.9f);
			LabelName.text = L.Item(dataId);
			LabelCount.text = string.Format("x {0}{1}", this.ownCount, L.Get("Unit.Count", true));
			Icon.alpha = ownCount > 0 ? 1.0f : 0.3f;
		}
		
		public void Check(string selectedDataId)
		{
			IconCheck.SetActive(dataId == selectedDataId);
		}
		
		public void OnClickSlot()
		{
			this.ui.OnClickSlotSpecial(this.index, this.ownCount);
		}
	}
}
