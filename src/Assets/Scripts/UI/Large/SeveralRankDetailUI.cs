/*
 * Shows one ranking category in detail. Show starts a coroutine that resets the title,
 * description, own-score slot and scroll list, waits a frame, then fetches the ranking from the
 * server through an ActionHelper. On success, the response fills the player's own slot and stores
 * the ranked users in rankInfo, which the scroll list reads through SetSlot as it builds rows. On
 * failure, an error label appears instead. The index passed to Show is cast to SeveralRankType and
 * kept in RankType, so the own slot and every list row are drawn for the same category.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.UI.small;
using UnityEngine;
using Melvator.Log;
using Melvator.Response;
using Melvator.Action;
using Melvator.Action.Event;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
	public class SeveralRankDetailUI : UIBase
	{
		/// <summary>
		/// Extra height added to the score highlight sprite on top of twice the score label's
		/// width; a label 50 wide gives a sprite 146 high.
		/// </summary>
		private const int EffectMargin = 46;
		
		public UILabel LabelTitle;
		
		public SeveralRankDetailSlot MySlot;
		
		public UILabel LabelDesc;
		
		public UILabel LabelMyScore;
		public UISprite EffectLabelMyScore;
		
		public GameObject LabelNoList;
		public GameObject LabelError;
		
		public ScrollList List;
		
		public GameObject BtnBack;
		public GameObject BtnClose;
		
		private SeveralRankType RankType;
        /// <summary>
        /// Ranked users from the last successful fetch, null until a response arrives; SetSlot
        /// indexes into it by row position.
        /// </summary>
        private List<EventUserPartInfo> rankInfo;
		
		public override void OnBackBtn ()
		{
			Back();
		}
			
		public void OnClose()
		{
			UIManager.Instance.Close(this, string.Empty);
		}
		
		public void Back()
		{
			UIManager.Instance.Open<SeveralRankUI>();
			UIManager.Instance.Close(this, string.Empty);
		}
		
		/// <summary>
		/// The back button is shown and the close button hidden, so the usual way out is Back,
		/// which reopens the category overview.
		/// </summary>
		public void Show(int typeIndex)
		{
			StartCoroutine(ShowCoroutine(typeIndex));
			
			BtnBack.SetActive(true);
			BtnClose.SetActive(false);
		}
		
	    private IEnumerator ShowCoroutine(int typeIndex)
	    {
			var type = (SeveralRankType)typeIndex;
			RankType = type;
			
			LabelTitle.text = L.Get(string.Format("Rank.{0}", type.ToString()), true);
			LabelDesc.text = L.Get(string.Format("Rank.{0}.Desc", type.ToString()), true);

			MySlot.gameObject.SetActive(false);

			// The list is initialised with zero items; UpdateData sets the real count once data
			// arrives, and SetSlot fills each row on demand.
			List.ConsiderChildrenBounds = false;
			List.Init(0, SetSlot, new Vector3());
			
			LabelNoList.SetActive(false);
			LabelError.SetActive(false);
			
			yield return null;
			
			UIManager.Instance.ShowIndicator();
			
			var helper = new ActionHelper<ResponseSeveralRank>(new FetchSeveralRankAction(Farm.User.Instance.Context, typeIndex){GameObject = gameObject}, false, false);

			yield return helper.StartCoroutine((response) =>{
				
				UIManager.Instance.HideIndicator();
				
				rankInfo = response.UserInfo;
				
				MySlot.gameObject.SetActive(true);
				
				UserPartInfo myInfo = new UserPartInfo(Farm.User.Instance, false);
				MySlot.SetSlot(myInfo, response.MyScore, response.MyRank, response.MyRankPercent, response.RankShowType, RankType);

				EffectLabelMyScore.height = LabelMyScore.width * 2 + EffectMargin;
				
				// A null or empty list shows the no-list label and leaves the scroll list at zero
				// rows, while the own slot is still filled.
				if(null == rankInfo || rankInfo.Count <= 0)
				{
					LabelNoList.SetActive(true);
				}
				else
				{
					List.UpdateData(rankInfo.Count);
				}
			
				return true;
			}, (response) =>{	

				UIManager.Instance.HideIndicator();
				LabelError.SetActive(true);
				return false;
			}, false);
		}
			
		private void SetSlot(ScrollListItem item, int index)
		{
			SeveralRankDetailSlot slot = item as SeveralRankDetailSlot;
			EventUserPartInfo info = rankInfo[index];
			// Rows always use RankShowType.Count with a percent of -1, unlike the own slot, which
			// takes its show type and percent from the response.
			slot.SetSlot(info.userInfo, info.EPTotal, info.Rank, -1, RankShowType.Count, RankType);
		}
	}
}
