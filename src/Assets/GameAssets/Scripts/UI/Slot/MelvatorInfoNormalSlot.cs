/*
 * Draws one row of a feed list. Row 0 is the current item: it sits at the main positions at full
 * alpha and shows its owned/needed count and feed button. Later rows move to the lower positions,
 * fade to IconAlpha and hide both. Feeding goes through the owning UI, which receives HideBtn as
 * the callback that clears the row.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.UI.Screen;

namespace Melvator.UI.Slot
{
	public class MelvatorInfoNormalSlot : ScrollListItem
	{
		public UISprite Icon;
		public UILabel LabelCount;
		public UILabel LabelName;
		public GameObject Btn;
		
		[System.Obsolete("Deprecated. DO NOT Remove this.")]
		public UILabel LabelEarnEnergy;
		[System.Obsolete("Deprecated. DO NOT Remove this.")]
		public UILabel LabelEarnExp;
		
		public GameObject Line;
		
		public float IconAlpha;
		public Vector3 IconPos;
		public Vector3 IconPosUnder;
		public Vector3 NamePos;
		public Vector3 NamePosUnder;
		
		private MelvatorInfoUI ui;
		
		public void SetSlot(MelvatorInfoUI ui, int index, DataInfo data, bool isLast)
		{
			this.Index = index;
			this.ui = ui;
			this.Icon.gameObject.SetActive(true);
			UIHelper.SetItemIcon(Icon, data.DataId, 0.9f);
			this.Icon.transform.localPosition = index == 0 ? IconPos : IconPosUnder;
			this.Icon.alpha = index == 0 ? 1.0f : IconAlpha;
			LabelName.text = L.Item(data.DataId);
			this.LabelName.transform.localPosition = index == 0 ? NamePos : NamePosUnder;
			this.LabelName.alpha = index == 0 ? 1.0f : IconAlpha;
			
			this.LabelCount.gameObject.SetActive(index == 0);
			if(index == 0)
			{
				var ownCount = User.Instance.GetItemCount(data.DataId);
				// When the player is short, only the owned number gets the first color tag; e.g.
				// owning 3 of 5 shows a colored 3 followed by /5.
				if(ownCount < data.Count)
					LabelCount.text = string.Format("[FF5753FF]{0}[-][714432FF]/{1}", ownCount, data.Count);
				else
					LabelCount.text = string.Format("[714432FF]{0}/{1}", ownCount, data.Count);
			}
			
			Btn.SetActive(index == 0);
			Line.SetActive(isLast == false);
		}
		
		public void OnFeed()
		{
			this.ui.OnFeedNormal(new EventDelegate(HideBtn));
		}
		
		public void HideBtn()
		{
			Btn.SetActive(false);
			this.Icon.gameObject.SetActive(false);
		}
	}
}
