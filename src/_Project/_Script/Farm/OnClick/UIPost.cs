/*
 * Handles taps on the mailbox. A press plays the "Click" animation and the mailbox sound. After
 * 0.5 seconds the post opens, but only if a click arrived in that time and this object is still
 * the latest touched. When gift box items are pending, Open claims them all in one server action
 * and shows a reward popup built from a copy of the list taken before the call. Otherwise it opens
 * PostUI if no other UI is open. Clicks are ignored when the tutorial disallows this object,
 * during edit mode, while the pelican is delivering, and during friend visits.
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
	/// <summary>
	/// 	モーション開始からOpenUIPrefabの実行までにタイムラグがあるため、モーション中はUI開始無効とする為のクラス（SE開始タイミングとの兼ね合い
	/// </summary>
	public class UIPost : MonoBehaviour
	{
		private const float duration = 0.5F;
		public GameObject Mail = null;
		public bool enableFriend = false;
		public long UpdatedTime;

		private Animator ani = null;
		private bool isAniStarted = false;
		private bool IsOnClicked = false;
		private bool isTouched;

		private FacilityIndicator Indicator;

		public void Start()
		{
			this.ani = GetComponent<Animator>();
			this.CreateIndicator();
		}

		/// <summary>
		///  アニメーションが既定のものに移行するまで、次のアニメーションを行わないようにする
		/// </summary>
		public void OnPress(bool state)
		{
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			if (Farm.Instance.EditModeMgr.IsOnEditMode()) {
				return;
			}

			// Without an Animator the press does nothing, and OnClick opens directly.
			if (state && this.ani != null && !this.isAniStarted) {
				this.ani.Play("Click");
				this.isAniStarted = true;
				this.IsOnClicked = false;
				Farm.Instance.LatestTouchedObject = this.gameObject;
				StartCoroutine(OpenDelay());
				SoundManager.Instance.PlaySound( "se087_tap_mailbox.ogg", SoundType.E_EFFECT_TYPE );
			}
		}
		
		public void OnClick()
		{
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			if (Farm.Instance.EditModeMgr.IsOnEditMode()) {
				return;
			}

			// ペリカン関連でチュートリアルが働くのでそのスキップ用
			if (Farm.Instance.pelican.IsDelivering) {
				return;
			}

			if (User.Instance.IsVisiting) {
				return;
			}

			if (this.ani == null) {
				Open ();
			}
			else {
				this.IsOnClicked = true;
			}
		}
		
		private IEnumerator OpenDelay()
		{
			// One check per accepted press. isAniStarted stays true until here, blocking new
			// presses.
			yield return new WaitForSeconds(duration);
			this.isAniStarted = false;
			if (this.IsOnClicked) {
				OpenUIPrefab();
			}
		}
		
		private void OpenUIPrefab()
		{
			if (this.gameObject == Farm.Instance.LatestTouchedObject) {
				Farm.Instance.LatestTouchedObject = null;
				Open ();
			}
		}

		private void Open()
		{
			// 受け取るプレゼントがあるなら受け取る
			if (null != User.Instance.GiftBoxItem && User.Instance.GiftBoxItem.Count > 0) {
				// isTouched stays set until the claim coroutine finishes, so taps during the
				// request are ignored.
				if (this.isTouched) {
					return;
				}
				this.isTouched = true; // 2重押し防止
				StartCoroutine(this.OnGetGift());
			} else if (UIManager.Instance.GetOpenUICount() == 0) {
				UIManager.Instance.Open<PostUI>();
			}
		}

		private IEnumerator OnGetGift()
		{
			List<DataInfo> data = User.Instance.GiftBoxItem;
			if (null == data || data.Count <= 0) {
				yield break;
			}

			// Values are copied field by field before the request, so the popup lists what was
			// pending at tap time.
			List<DataInfo> copiedData = new List<DataInfo>();
			for (int i = 0; i < data.Count; ++i) {
				copiedData.Add(new DataInfo(){ObjectType = data[i].ObjectType, DataId = data[i].DataId, Count = data[i].Count});
			}
				
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
				new GiftBoxGetItemAction(User.Instance.Context) {
					GameObject = this.gameObject
				},false,false);

			// On success, the reward popup opens and Farm's PostBox is hidden. The failure
			// callback shows an alert and returns true only for an Invalid result, and returns
			// false otherwise.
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

		private void CreateIndicator()
		{
			if (null != Indicator) {
				return;
			}

			var resource = Assets.Load<GameObject>( "UI/Prefab/UI/RoadsideShopIndicator.prefab" );
			if (null == resource) {
				return;
			}

			var obj = (GameObject)Instantiate(resource);
			Indicator = obj.GetComponent<FacilityIndicator>();
			Indicator.Target = this.gameObject;
			Indicator.Icon.SetActive(false);
		}

		/// <summary>
		/// Builds the indicator on first use, then shows or hides its icon.
		/// </summary>
		public void SetActiveIndicator(bool flag)
		{
			if (null == Indicator) {
				CreateIndicator();
			}
			if (Indicator.Icon != null) {
				Indicator.Icon.SetActive(flag);
			}
		}
	}
}
