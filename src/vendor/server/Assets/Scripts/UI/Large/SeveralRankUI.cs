/*
 * Lists the ranking categories and the player's sticker count, and routes to the detail or sticker
 * book window. Start clones the template into nine slots, indices 0 to 8, each given this window
 * and its index. ShowDetail opens SeveralRankDetailUI with an index, and ShowStickerBook opens the
 * player's sticker book; both close this window afterwards.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Log;
using Melvator.UI.Slot;
using Melvator.Struct;
using Melvator.Types;
using System.Linq;
using Melvator.UI.small;

namespace Melvator.UI.Large
{
	public class SeveralRankUI : UIBase
	{
		public UILabel LabelStickerCount;
		public GameObject NewSticker;
		
		public UIGrid Grid;
		public GameObject SlotTemplate;
		
		public void OnClose()
		{
			UIManager.Instance.Close(this, string.Empty);
		}
		
		void Start()
		{
			// Without a grid or template, no slots are built and the sticker check is skipped as
			// well.
			if (null == Grid || null == SlotTemplate)
			{
				return;
			}

			for (int i = 0; i < 9; i++)
			{
				GameObject newSlot = NGUITools.AddChild(Grid.gameObject, SlotTemplate);
				SeveralRankSlot slot = newSlot.GetComponent<SeveralRankSlot>();
				slot.SetSlot(this, i);
				newSlot.SetActive(true);
			}
			
			Grid.Reposition();

			CheckSticker();
		}

		public void ShowStickerBook()
		{
			StickerBookUI ui = UIManager.Instance.Open<StickerBookUI>();

			if (null != ui)
			{
				ui.Show(Farm.User.Instance.UserId, true);
			}
			
			OnClose();
		}
		
		public void ShowDetail(int index)
		{
			var ui = UIManager.Instance.Open<SeveralRankDetailUI>();

			if (null != ui)
			{
				ui.Show(index);
			}
			
			OnClose();
		}
		
		private void CheckSticker()
		{
			// Without the new-sticker marker, the count label is left untouched too.
			if (null == NewSticker)
			{
				return;
			}
			
			
			// When result info is loaded, the marker shows if any entry is unreceived and the
			// label counts the received entries; otherwise both come from values stored on the
			// user.
			if (null != Farm.User.Instance.SeveralRankResultInfoList)
			{
				int newCount = Farm.User.Instance.SeveralRankResultInfoList.Count(x => !x.Received);
				NewSticker.SetActive(newCount > 0);
				
				int count = Farm.User.Instance.SeveralRankResultInfoList.Count(x => x.Received);
				LabelStickerCount.text = count.ToString();
			}
			else
			{
				NewSticker.SetActive(Farm.User.Instance.SeveralRankHasNewSticker);
				LabelStickerCount.text = User.Instance.Info.StickerCount.ToString();
			}
		}
	}
}
