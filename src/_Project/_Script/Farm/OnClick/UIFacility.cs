/*
 * Handles taps on farm facilities. A press plays a "Click" animation or a squash tween, plays a
 * tap sound, and schedules a check 0.2 seconds later. The release (OnClick) marks the tap, so the
 * screen for prefabType opens when that check runs. Presses and clicks are both ignored when the
 * tutorial disallows this object or edit mode is on. A click only counts while this object is
 * still Farm's latest touched object. Without an Animator, OnClick opens the screen immediately.
 * Open dispatches on prefabType, with each facility's own unlock checks. CreateIndicator and
 * SetActiveIndicator manage a separately instantiated indicator whose icon starts hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.UnityUtils;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Types;
using Melvator.Data;

namespace Melvator.Farm
{
	/// <summary>
	/// 	モーション開始からOpenUIPrefabの実行までにタイムラグがあるため、モーション中はUI開始無効とする為のクラス（SE開始タイミングとの兼ね合い
	/// </summary>
    public class UIFacility : MonoBehaviour
    {
		/// <summary>
		/// Length of the press lock. It is also the first tween stage's length and the bounce's
		/// delay.
		/// </summary>
		private const float duration = 0.2F;
        public PrefabUIType prefabType = PrefabUIType.None;
        public bool enableFriend = false;

		private Animator ani = null;
		private bool isAniStarted = false;
		private bool IsOnClicked = false;

		public FacilityIndicator Indicator;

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
			// isAniStarted works as a press lock until OpenDelay clears it, so repeat presses
			// within 0.2 s are dropped.
			if (this.isAniStarted || !state || !Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Instance.EditModeMgr.IsOnEditMode()) {
				return;
			}

			// 飛行船が挙動中ならOnClickされても処理させない
			if (this.prefabType == PrefabUIType.AdvAirship) {
				// While the airship is moving, a press on it is ignored before any lock, sound or
				// touch record is set.
				AdvAirship airship = Farm.Instance.AdvManager.AdvAirship;
				if (airship != null && airship.IsMoving) {
					return;
				}
			}

			this.isAniStarted = true;
			this.IsOnClicked = false;
			Farm.Instance.LatestTouchedObject = this.gameObject;

			// Facilities without an Animator, and all four adventure types, use the tween instead
			// of the "Click" state.
			if (this.ani == null || this.IsAboutAdv()) {
				Vector3 s = transform.localScale;
				HOTween.To(transform, duration, "localScale", new Vector3(s.x, 0.8F, s.z), false, EaseType.EaseOutCirc, 0);
				HOTween.To(transform, 0.6F, "localScale", new Vector3(s.x, 1.0F, s.z), false, EaseType.EaseOutBounce, duration);
			}
			else {
				this.ani.Play("Click");
			}
			StartCoroutine(OpenDelay());

			SoundPlay();
		}

		private bool IsAboutAdv()
		{
			return (this.prefabType == PrefabUIType.AdvDock ||
				this.prefabType == PrefabUIType.AdvBreakDock ||
				this.prefabType == PrefabUIType.AdvRankBoard || this.prefabType == PrefabUIType.AdvAirship);
		}
		
		public void OnClick()
		{
			if (!Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Instance.EditModeMgr.IsOnEditMode() || this.gameObject != Farm.Instance.LatestTouchedObject) {
				return;
			}

			if (User.Instance.IsVisiting && !this.enableFriend) {
				return;
			}

			// With an Animator, the click is only recorded; OpenDelay opens the screen when the
			// press lock ends.
			if (this.ani == null) {
				Open ();
			}
			else {
				this.IsOnClicked = true;
			}
		}
		
		private IEnumerator OpenDelay()
		{
			yield return new WaitForSeconds(duration);
			this.isAniStarted = false;
			if (this.IsOnClicked) {
				OpenUIPrefab();
			}
		}
		
		private void OpenUIPrefab()
		{
			// Opens only for the most recently pressed object, and only when no other UI is open.
			if (this.gameObject == Farm.Instance.LatestTouchedObject && UIManager.Instance.GetOpenUICount() == 0) {
				Open ();
			}
		}

        private void Open()
        {
				// Cleared first, so any later OpenDelay or click for the same tap finds no match
				// and does nothing.
				Farm.Instance.LatestTouchedObject = null;
				switch (this.prefabType) {
					
					case PrefabUIType.BoardQuest:
						BoardQuestUI boardQuestUI = UIManager.Instance.Open<BoardQuestUI>();
						if (null != boardQuestUI) {
							boardQuestUI.Show();
						}
						break;
				
					case PrefabUIType.RoadsideShop:
						// 解放条件
						int unlockLevel = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
						if (User.Instance.Info.Level < unlockLevel) {
							FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel));
							return;
						}
						var roadsideUI = UIManager.Instance.Open<RoadSideShopUI>();
						if (roadsideUI != null)
						{
							roadsideUI.Show();
						}
						break;
				
					case PrefabUIType.Pamphlet:
						// 解放条件
						int unlockLevel2 = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
						if (User.Instance.Info.Level < unlockLevel2) {
							FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel2));
							return;
						}
						UIManager.Instance.Open<PamphletUI>();
						break;

					case PrefabUIType.AdvDock:
						if (User.Instance.IsVisiting || Farm.Instance.AdvManager == null) {
							return;
						}

						// クエスト未作成なら作成
						if (User.Instance.AdvQuest == null) {
							Farm.Instance.AdvManager.CreateFirstQuest();
							return; // おそらく何も変わらないので次回タップ時に開くように
						}

						bool isInProgress = User.Instance.AdvQuest.IsInProgress();

						// 飛行船が移動中なら処理しない
						if (Farm.Instance.AdvManager.AdvAirship.IsMoving) {
							var alertUI = UIManager.Instance.Open<AlertUI>();
							string LKey = (isInProgress) ? "Adv.Wait.Come" : "Adv.Wait.Leave";
							alertUI.Show(L.Get(LKey, true));
							return;
						}

						if (isInProgress) {
							UIManager.Instance.Open<AdvMainUI>();
						}
						else {
							UIManager.Instance.Open<AdvWaitUI>();
						}

						FarmUI.Instance.questList.showAdvNewTag(false);
						break;
					
					case PrefabUIType.AdvAirship:
						var airship = Farm.Instance.AdvManager.AdvAirship;
						// At home with no quest in progress, the airship is hidden and reset to
						// "Wait" instead of showing its UI. Visitors always reach ShowMainUI.
						if (!User.Instance.IsVisiting && !User.Instance.AdvQuest.IsInProgress()) {
							var alertUI = UIManager.Instance.Open<AlertUI>();
							if (alertUI != null) {
								alertUI.Show(L.Get("Adv.Error.NotInProgress", true));
							}
							airship.gameObject.SetActive(false);
							airship.SetAnim("Wait");
							return;
						}
						airship.ShowMainUI();
						break;

					case PrefabUIType.AdvRankBoard:
						if (User.Instance.IsVisiting || User.Instance.AdvQuest == null) {
							return;
						}

						SoundManager.Instance.PlaySound( "tap_advranking.ogg", SoundType.E_EFFECT_TYPE );
						UIManager.Instance.Open<AdvRankUI>();
						break;

					case PrefabUIType.Ads:
						Farm.Instance.UnityAdsManager.WatchAds();
						break;

					case PrefabUIType.NpcQuest:
						// フレンド訪問時は開かない
						if (!User.Instance.IsVisiting) {
							NpcQuestData questData;
							// On the user's own farm, the gate is the level of the NpcQuest entry
							// with key 1, and a missing entry blocks opening. When visiting, the
							// screen opens only if the NpcQuest list is non-empty.
							if (false == ConstData.Instance.NpcQuest.TryGetValue(1, out questData)) {
								return;
							}
							if (User.Instance.Info.Level < questData.Level) {
								FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", questData.Level));
								return;
							}
						}
						else {
							List<NpcQuestModel> NpcQuestModels = User.Instance.NpcQuest;

							if (null == NpcQuestModels || NpcQuestModels.Count <= 0) {
								return;
							}
						}
						UIManager.Instance.Open<NpcQuestUI>();
						break;
				}
        }

		private void SoundPlay()
		{
			//SEのタイミングを取らないといけない模様
			string soundName = null;
			// Only these three types set a sound name; for all others soundName stays null.
			switch (this.prefabType) {
			case PrefabUIType.RoadsideShop:
				soundName = "se082_tap_roadsideshop.ogg";
				break;
			
			case PrefabUIType.BoardQuest:
				soundName = "se093_tap_questboard.ogg";
				break;
			
			case PrefabUIType.Pamphlet:
				soundName = "se084_tap_newspaperbox.ogg";
				break;
			}

			SoundManager.Instance.PlaySound(soundName, SoundType.E_EFFECT_TYPE);
		}

		public void CreateIndicator()
		{
			if (null != Indicator) {
				return;
			}

			string ResourceName = string.Empty;
			// Only None and AdvDock get an indicator, both using the RoadsideShopIndicator prefab.
			// Other types return with Indicator still null.
			if (prefabType == PrefabUIType.None || prefabType == PrefabUIType.AdvDock) {
				ResourceName = "RoadsideShopIndicator";
			}

			if (string.IsNullOrEmpty(ResourceName)) {
				return;
			}

			var resource = Assets.Load<GameObject>(string.Format("UI/Prefab/UI/{0}.prefab", ResourceName));
			if (null == resource) {
				return;
			}

			var obj = (GameObject)Instantiate(resource);
			Indicator = obj.GetComponent<FacilityIndicator>();
			Indicator.Target = this.gameObject;
			Indicator.Icon.SetActive(false);
		}

		/// <summary>
		/// Creates the indicator on first use. For types without one, the call has no effect.
		/// </summary>
		public void SetActiveIndicator(bool flag)
		{
			if (null == Indicator) {
				CreateIndicator();
			}
			if (null != Indicator) {
				Indicator.Icon.SetActive(flag);
			}
		}
    }
}
