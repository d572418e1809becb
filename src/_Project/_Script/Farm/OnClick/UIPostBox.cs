/*
 * Claims all pending gift box items when the post box is clicked, unless the pelican reports it
 * cannot open, edit mode is on, or the user is visiting a friend. isTouched is set on click and
 * cleared when the claim coroutine ends, so repeat taps cannot send a second request. Start and
 * OnPress are empty.
 */
using UnityEngine;
using System.Collections;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.Action;
using Melvator.GameAction.GiftBox;
using Melvator.Response;
using Melvator.Struct;
using System.Collections.Generic;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.Types;

namespace Melvator.Farm
{
	public class UIPostBox : MonoBehaviour
	{
		private bool isTouched;
		
		
		public void Start()
		{
		}
		
		public void OnPress()
		{
		}
		
		public void OnClick()
		{
			// ペリカンが移動中なら開かない
			if (!Farm.Instance.pelican.IsPossibleToOpen) {
				return;
			}
			// 編集中なら開かない
			if (Farm.Instance.EditModeMgr.IsOnEditMode()) {
				return;
			}
			// フレンド訪問中なら開かない
			if (User.Instance.IsVisiting) {
				return;
			}

			// 取得中なら開かない
			if (this.isTouched) {
				return;
			}
			this.isTouched = true; // 2重押し防止

			StartCoroutine(this.OnGetGift());
		}

		private IEnumerator OnGetGift()
		{
			List<DataInfo> data = User.Instance.GiftBoxItem;
			// A null or empty list clears isTouched here, because yield break skips the reset at
			// the end.
			if (null == data || data.Count <= 0) {
				this.isTouched = false; // 2重押し防止
				yield break;
			}

			// The copy keeps the popup's item list as it was when the request started.
			List<DataInfo> copiedData = new List<DataInfo>();
			for (int i = 0; i < data.Count; ++i) {
				copiedData.Add(new DataInfo(){ObjectType = data[i].ObjectType, DataId = data[i].DataId, Count = data[i].Count});
			}
				
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
				new GiftBoxGetItemAction(User.Instance.Context) {
					GameObject = this.gameObject
				},false,false);

			// On success, a reward popup lists the copied items and Farm's PostBox is hidden. An
			// Invalid result shows an alert instead.
			yield return helper.StartCoroutine(
				(response)=> {
					// 報酬受け取りポップアップ
					RewardReceiveUI rewardReceiveUI = UIManager.Instance.Open<RewardReceiveUI>();
					if (rewardReceiveUI != null) {
						rewardReceiveUI.Show(copiedData, "Reward.Title.Gift", "GiftReceive");
					}

					// ポスト更新
					if (null != Farm.Instance.PostBox) {
						Farm.Instance.PostBox.SetActive(false);
					}
					return true;
				},
				(response)=> {
					if (helper.Response.Result == Types.ResultType.Invalid) {
						var alertUI = UIManager.Instance.Open<AlertUI>();
						if (alertUI != null) {
							alertUI.Show(L.Get("Alert.Invalid", true));
						}
						return true;
					}
					return false;
				}, false);
			this.isTouched = false; // 2重押し防止
		}
	}
}
