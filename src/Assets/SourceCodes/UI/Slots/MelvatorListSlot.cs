/*
 * Scroll-list slot that shows one melvator owned by the user, or an empty placeholder with owned
 * and maximum counts. SetSlot looks the melvator and its facility model up by object id and reads
 * the constant row for its DataId and Level. It sets the labels and bars from that row, picks
 * which buttons show from the state and stored flag, and starts a coroutine that counts down the
 * action reward time. The button handlers rely on the ui and objectId kept by SetSlot, so SetSlot
 * must run first. Store and install finish in OnStoreOrLandCallback, which repaints the state
 * parts of the slot and asks the owning list window to refresh its counts.
 */
using UnityEngine;
using System.Collections;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.Model;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Data;
using Melvator.Util;
using Melvator.UI.small;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UnityUtils;

namespace Melvator.UI.Slot
{
	public class MelvatorListSlot : ScrollListItem
	{
		public GameObject Container;

		public UILabel LabelLevel;
		public UILabel LabelName;

		public Transform IconSkill;
		public UILabel LabelSkill;

		public GameObject BgNormal;
		public GameObject BgStored;
		public UISprite IconMelvator;

		public GameObject BtnFindMelvator;

		public UIProgressBar ProgressExp;
		public UILabel LabelExp;

		public UIProgressBar ProgressEnergy;
		public UILabel LabelEnergy;

		public UILabel LabelDP1;

		public UILabel LabelAction;
		public UILabel LabelActionIdle;

		public GameObject BtnInstall;
		public GameObject BtnStore;
		public GameObject LabelCannotStore;

		public GameObject ContainerEmpty;

		public UILabel LabelMelvatorMax;
		public UILabel LabelMelvatorCount;

		private MelvatorListUI ui;

		private string objectId;

		/// <summary>
		/// Returns before touching any field when there is no constant row for this melvator's
		/// DataId and current Level, or no facility model for the id. The slot then keeps whatever
		/// it showed before.
		/// </summary>
		public void SetSlot(MelvatorListUI ui, string objectId)
		{
			MelvatorModel melvator = User.Instance.Qltons[objectId];
			QltonsData data = ConstData.Instance.Qltons.Find(x => (x.DataId == melvator.DataId) && (x.Level == melvator.Level));
			if (null == data || !User.Instance.Facility.ContainsKey(objectId))
			{
				return;
			}

			this.ui = ui;
			this.objectId = objectId;

			FacilityModel facilityModel = User.Instance.Facility[objectId];

			Container.SetActive(true);
			this.ContainerEmpty.SetActive(false);

			LabelLevel.text = melvator.Level.ToString();
			LabelName.text = melvator.Name;

			int iconCount = IconSkill.childCount;
			for (int i = 0; i < iconCount; i++)
			{
				GameObject icon = IconSkill.GetChild(i).gameObject;
				// Only the child whose GameObject name equals the skill type's enum name stays
				// active. For example, type Adv shows only the child named "Adv".
				icon.SetActive(icon.name == data.Type.ToString());
			}
			LabelSkill.text = melvator.Level.ToString();
			UIHelper.SetFacilityIcon(IconMelvator, melvator.DataId, 0.666f);

			// Counts as stored only when both hold: the state is Rest and the facility model's
			// IsStored flag is set.
			bool isStored = (melvator.State == MelvatorState.Rest) && facilityModel.IsStored;
			BtnFindMelvator.SetActive(!isStored && melvator.State == MelvatorState.Idle);

			if (null != BgNormal)
			{
				BgNormal.SetActive(!isStored);
			}
			if (null != BgStored)
			{
				BgStored.SetActive(isStored);
			}

			// nextData is used only to detect max level. Exp is measured against the current row's
			// Exp. Example: Exp 30 with data.Exp 120 gives a bar of 0.25 and "30/120". With no row
			// for Level+1 the bar is full and the label reads "MAX".
			QltonsData nextData = ConstData.Instance.Qltons.Find(x => (x.DataId == melvator.DataId) && (x.Level == melvator.Level+1));
			ProgressExp.value = nextData != null ? (float)melvator.Exp / (float)data.Exp : 1f;
			LabelExp.text = nextData != null ? string.Format("{0}/{1}", melvator.Exp, data.Exp) : "MAX";

			ProgressEnergy.value = (float)melvator.Energy / (float)data.Energy;
			LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, data.Energy);

			FacilityData dp1Data;
			if (ConstData.Instance.Facility.TryGetValue(melvator.DataId, out dp1Data))
			{
				// Abs makes a negative GreenPoint show as positive. When there is no facility data
				// for the DataId, the label keeps its previous text.
				int dp1 = Mathf.Abs(dp1Data.GreenPoint);
				this.LabelDP1.text = dp1.ToString();
			}

			// The countdown runs in a coroutine on this slot, so it stops when the slot's
			// GameObject is disabled or destroyed.
			StartCoroutine(ActionRemainsTime());

			// Store shows only for a placed Idle melvator. A placed but busy one shows the
			// cannot-store label instead, and a stored one shows only Install.
			BtnStore.SetActive(!facilityModel.IsStored && melvator.State == MelvatorState.Idle);
			LabelCannotStore.SetActive(!facilityModel.IsStored && (melvator.State != MelvatorState.Idle));
			BtnInstall.SetActive(facilityModel.IsStored);
		}

		/// <summary>
		/// Re-reads the remaining reward time for this object id once per second. A missing entry
		/// or a value of 0 or less swaps to the idle label and ends the loop. A positive value is
		/// formatted by Timer.ToString.
		/// </summary>
		private IEnumerator ActionRemainsTime()
		{
			MelvatorManager manager = Melvator.Farm.Farm.Instance.MelvatorManager;
			// Without a manager or its time table, the coroutine ends and leaves both action
			// labels as they were.
			if ((manager == null) || (manager.RewardRemainTimes == null))
			{
				yield break;
			}

			while (true)
			{
				int remains = -1;
				if (manager.RewardRemainTimes.ContainsKey(this.objectId))
				{
					remains = manager.RewardRemainTimes[this.objectId];
				}

				if (remains <= 0)
				{
					this.LabelAction.gameObject.SetActive(false);
					this.LabelActionIdle.gameObject.SetActive(true);
					break;
				}

				this.LabelAction.gameObject.SetActive(true);
				this.LabelActionIdle.gameObject.SetActive(false);
				this.LabelAction.text = Timer.ToString(remains);

				// WaitForSeconds uses scaled game time, so the label updates slow down or stop
				// along with Time.timeScale.
				yield return new WaitForSeconds(1f);
			}

			yield return null;
		}

		/// <summary>
		/// The count comes from the "MelvatorMaxBuyCount" setting, defaulting to 10. Example: 3
		/// owned melvators show "3/10". A null collection counts as 0.
		/// </summary>
		public void SetSlotEmpty(MelvatorListUI ui)
		{
			this.ui = ui;

			Container.SetActive(false);
			this.ContainerEmpty.SetActive(true);

			int bmaxcount = SettingData.GetSettingValueAsInteger("MelvatorMaxBuyCount", 10);
			this.LabelMelvatorMax.text = L.Format("Melvator.MaxBuyCount", bmaxcount);
			int ownerCount = (null != User.Instance.Qltons) ? User.Instance.Qltons.Count : 0;
			this.LabelMelvatorCount.text = string.Format("{0}/{1}", ownerCount, bmaxcount);
		}

		public void OnShowSkill()
		{
			string dataId = User.Instance.Qltons[this.objectId].DataId;

			MelvatorSkillInfoUI infoUI = UIManager.Instance.Open<MelvatorSkillInfoUI>();
			if (null != infoUI)
			{
				infoUI.Init(this.objectId, dataId);
			}
		}

		/// <summary>
		/// Works only when the melvator is placed on the terrain. It closes the list, moves the
		/// camera to the facility with 1f passed as the move time, then opens MelvatorUI for it.
		/// </summary>
		public void OnFindMelvator()
		{
			Facility findFacility;
			if (!Melvator.Farm.Farm.Instance.Terrain.Facilities.TryGetValue(this.objectId, out findFacility))
			{
				return;
			}

			this.ui.Close();

			MainCamera.Instance.MoveTo(findFacility.transform.position, 1f);

			MelvatorUI.Instance.Show(this.objectId);
		}

		/// <summary>
		/// UpdateSlot is registered as the info window's callback, so the slot is rebuilt through
		/// SetSlot when that window calls back.
		/// </summary>
		public void OnShowInfo()
		{
			MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
			if (null != ui)
			{
				ui.Show(this.objectId);
				ui.SetCallback(new EventDelegate(UpdateSlot));
			}
		}

		private void UpdateSlot()
		{
			this.SetSlot(this.ui, this.objectId);
		}

		/// <summary>
		/// Does nothing when the melvator is not placed. The callback is attached right after Store
		/// is called.
		/// </summary>
		public void OnStore()
		{
			if (!Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(this.objectId))
			{
				return;
			}

			Facility facility = Melvator.Farm.Farm.Instance.Terrain.Facilities[this.objectId];
			facility.Store();
            facility.SetCallback(new EventDelegate(OnStoreOrLandCallback));
		}

		/// <summary>
		/// Checks run in order. First the melvator factory must exist; if not, an alert offers the
		/// melvator shop. Then the melvator must be owned. Then its facility model and the placed
		/// home facility must exist. Finally the created facility must carry a ShopMelvator. Each
		/// failure shows its own alert and stops.
		/// </summary>
		public void OnInstall()
		{
			if (!User.Instance.IsFacilityExist(Define.MelvatorFactoryId))
			{
				//꾈톤의 서식지가 없습니다.
				AlertUI ui = UIManager.Instance.Open<AlertUI>();
				if (null != ui)
				{
                    ui.Show(L.Get("Msg.Buy.MelvatorHome"), new EventDelegate(() => { FarmUI.Instance.bottom.ShowShop(ShopType.Melvator); }));
				}
				return;
			}

			if (!User.Instance.Qltons.ContainsKey(this.objectId))
			{
				return;
			}

			string melvatorHomeObjectId = User.Instance.GetFacilityObjectId(Define.MelvatorFactoryId);
			if (!User.Instance.Facility.ContainsKey(this.objectId) ||
				!Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(melvatorHomeObjectId))
			{
				AlertUI ui = UIManager.Instance.Open<AlertUI>();
				if (null != ui)
				{
					ui.Show(L.Get("ResultType.NotExistsModel"));
				}
				return;
			}
			FacilityModel model = User.Instance.Facility[this.objectId];
			// Builds a placed facility from the stored model before Install is asked to move it to
			// the home facility.
			Facility fclt = Melvator.Farm.Farm.Instance.CreateFacility(this.objectId, model);
			ShopMelvator melvator = fclt.GetComponent<ShopMelvator>();
			if (null == melvator)
			{
				AlertUI ui = UIManager.Instance.Open<AlertUI>();
				if (null != ui)
				{
					ui.Show( L.Get("ResultType.Invalid") );
				}
				return;
			}
            melvator.Install(melvatorHomeObjectId, new EventDelegate(OnStoreOrLandCallback));
		}


        /// <summary>
        /// Repaints only the state-dependent parts. Unlike SetSlot, Store here depends on IsStored
        /// alone, and the cannot-store label is left unchanged. It then has the list window refresh
        /// its remaining count and DP display.
        /// </summary>
        private void OnStoreOrLandCallback()
        {
            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            FacilityModel facilityModel = User.Instance.Facility[this.objectId];

            bool isStored = (melvator.State == MelvatorState.Rest) && facilityModel.IsStored;
            BtnFindMelvator.SetActive(!isStored && melvator.State == MelvatorState.Idle);

            if (null != BgNormal)
            {
                BgNormal.SetActive(!isStored);
            }
            if (null != BgStored)
            {
                BgStored.SetActive(isStored);
            }

            BtnStore.SetActive(!facilityModel.IsStored);
            BtnInstall.SetActive(facilityModel.IsStored);

            ui.ShowMelvatorRemainCount();
            ui.ShowDP();
        }

		/// <summary>
		/// Opens the melvator shop tab first, then closes this list window.
		/// </summary>
		public void OnShowShopMelvator()
		{
            FarmUI.Instance.bottom.ShowShop(ShopType.Melvator);

			this.ui.Close();
		}

	}
}
