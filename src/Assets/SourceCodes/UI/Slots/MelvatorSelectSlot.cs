/*
 * Scroll-list slot in a selection window that lists melvators. SetSlot fills level, skill icon,
 * experience and energy from the constant row for the melvator's current level. ContainerRefresh
 * then shows one of three states: a countdown while action reward time remains, a lack-of-energy
 * notice, or the action panel. Coroutines call ContainerRefresh again when the countdown ends or
 * when a finish action completes, so the slot moves on to the next state by itself.
 */
using UnityEngine;
using System.Collections;
using Melvator.UI.Large;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Util;
using Melvator.UI.Screen;
using Melvator.UI.Medium;

namespace Melvator.UI.Slot
{
	
	public class MelvatorSelectSlot : ScrollListItem {

		public UILabel LabelLevel;
		public UILabel LabelName;
	
		public Transform IconSkill;
		public UILabel LabelSkill;
	
		public UISprite IconMelvator;

		public UIProgressBar ProgressExp;
		public UILabel LabelExp;
		
		public UIProgressBar ProgressEnergy;
		public UILabel LabelEnergy;

		public UILabel LabelTimeWait;
		public GameObject ContainerLackEnergy;
		public UILabel LabelLackEnergy;

		public GameObject ContainerAction;
		public UILabel LabelActionReward;
		public Transform Reward;
		public UILabel LabelRewardBox;

		public GameObject ContainerGetReward;

		private MelvatorSelectUI ui;
		private string objectId;
		private SkillType targetType;

		/// <summary>
		/// Returns early, before ui and objectId are stored, when the constant row or the facility
		/// model is missing. Exp and energy are computed as in the list slot: a full bar and "MAX"
		/// when no row exists for the next level.
		/// </summary>
		public void SetSlot(MelvatorSelectUI ui, int index, string objectId, SkillType targetType)
		{
			this.targetType = targetType;

			MelvatorModel melvator = User.Instance.Qltons[objectId];
			QltonsData data = ConstData.Instance.Qltons.Find(x => (x.DataId == melvator.DataId) && (x.Level == melvator.Level));
			if (null == data || !User.Instance.Facility.ContainsKey(objectId))
			{
				return;
			}

			this.ui = ui;
			this.objectId = objectId;

			LabelLevel.text = melvator.Level.ToString();
			LabelName.text = melvator.Name;

			int iconCount = IconSkill.childCount;
			for (int i = 0; i < iconCount; i++)
			{
				GameObject icon = IconSkill.GetChild(i).gameObject;
				icon.SetActive(icon.name == data.Type.ToString());
			}

			LabelSkill.text = melvator.Level.ToString();
			UIHelper.SetFacilityIcon(IconMelvator, melvator.DataId, 0.5f);

			QltonsData nextData = ConstData.Instance.Qltons.Find((x) => x.DataId == melvator.DataId && x.Level == melvator.Level + 1);
			ProgressExp.value = nextData != null ? (float)melvator.Exp / (float)data.Exp : 1f;
			LabelExp.text = nextData != null ? string.Format("{0}/{1}", melvator.Exp, data.Exp) : "MAX";

			ProgressEnergy.value = (float)melvator.Energy / (float)data.Energy;
			LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, data.Energy);

			ContainerRefresh();
		}

		/// <summary>
		/// Hides all three containers first so only the chosen one shows. Reward is ready only when
		/// the manager has an entry for this id and its value is 0 or less. A missing manager,
		/// table or entry counts as not ready.
		/// </summary>
		public void ContainerRefresh()
		{
			this.LabelTimeWait.gameObject.SetActive(false);
			this.ContainerLackEnergy.SetActive(false);
			this.ContainerAction.SetActive(false);

			MelvatorModel melvator = User.Instance.Qltons[objectId];
			QltonsData data = ConstData.Instance.Qltons.Find(x => (x.DataId == melvator.DataId) && (x.Level == melvator.Level));
			if (null == data || !User.Instance.Facility.ContainsKey(objectId))
			{
				return;
			}

			MelvatorManager manager = Melvator.Farm.Farm.Instance.MelvatorManager;
			bool isActionReward = (null != manager) && (null != manager.RewardRemainTimes) &&
								manager.RewardRemainTimes.ContainsKey(objectId) && manager.RewardRemainTimes[objectId] <= 0;

			if (!isActionReward)
			{
				// The coroutine ends at once when there is no entry for this id, so in that case
				// all three containers stay hidden.
				StartCoroutine(ActionWaitCoroutine());
			}
			else if (melvator.Energy < data.SpendEnergy)
			{
				ContainerLackEnergy.SetActive(true);
				LabelLackEnergy.text = L.Format("Melvator.Energy.Need", data.SpendEnergy);
			}
			else
			{
				ContainerAction.SetActive(true);
				ShowRewardAdv(data);
			}
		}

		/// <summary>
		/// Shows the remaining time each second until it drops to 0 or below. It then calls
		/// ContainerRefresh, which picks the energy notice or the action panel.
		/// </summary>
		private IEnumerator ActionWaitCoroutine()
		{
			MelvatorManager manager = Melvator.Farm.Farm.Instance.MelvatorManager;
			if ((manager == null) || (manager.RewardRemainTimes == null) ||
				!manager.RewardRemainTimes.ContainsKey(objectId))
			{
				yield break;
			}

			while (true)
			{
				int remains = manager.RewardRemainTimes[objectId];
				if (remains <= 0)
				{
					break;
				}
				this.LabelTimeWait.gameObject.SetActive(true);
				this.LabelTimeWait.text = Timer.ToString(remains);

				yield return new WaitForSeconds(1f);
			}

			ContainerRefresh();
		}

		/// <summary>
		/// Sets the reward title. The reward box label shows only for the Adv skill type.
		/// </summary>
		public void ShowRewardAdv(QltonsData data)
		{
			this.LabelActionReward.text = L.Get("Melvator.Reward.Adv.Title");
			this.LabelRewardBox.gameObject.SetActive(data.Type == SkillType.Adv);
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
		/// Closes the selection window even when the info window could not be opened.
		/// </summary>
		public void OnShowInfo()
		{
			MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
			if (null != ui)
			{
				ui.Show(this.objectId);
			}
			this.ui.Close();
		}
		
		public void OnSelectMelvator()
		{
			ui.OnSelect(this.objectId);
		}

		/// <summary>
		/// Uses the placed facility when one exists, otherwise creates one from the stored facility
		/// model. It then starts the finish action and polls for its completion.
		/// </summary>
		public void GetMelvatorAdventureReward()
		{
			
			if (!User.Instance.Qltons.ContainsKey(this.objectId))
			{
				return;
			}

			Facility fclt = null;
			if (Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(this.objectId))
			{
				fclt = Melvator.Farm.Farm.Instance.Terrain.Facilities[this.objectId];
			}
			else
			{
				FacilityModel model = User.Instance.Facility[this.objectId];
				fclt = Melvator.Farm.Farm.Instance.CreateFacility(this.objectId,model);
			}

			if (null == fclt)
			{
				return;
			}

			ShopMelvator melvator = fclt.GetComponent<ShopMelvator>();
			if (null == melvator)
			{
				return;
			}

			melvator.OnClickFinishAction();

			StartCoroutine(WaitFinishAction(melvator));
		}

		/// <summary>
		/// Polls FinishActionDone every 0.5 seconds and refreshes the containers only once the flag
		/// is set.
		/// </summary>
		private IEnumerator WaitFinishAction(ShopMelvator shopMelvator)
		{
			while (!shopMelvator.FinishActionDone)
			{
				yield return new WaitForSeconds(0.5f);
			}

			ContainerRefresh();
		}
	}
}
