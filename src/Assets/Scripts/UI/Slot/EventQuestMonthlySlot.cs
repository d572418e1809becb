/*
 * Draws one step of the monthly event quest in one of three looks that the caller picks.
 * SetCurrent is for the step in progress, SetPrev for a step already passed and SetNext for a step
 * still ahead. Each one sets backgrounds, buttons and the clear mark, then ends in Init, which
 * fills the title, the mission row and the reward row for the same index. All of them read the
 * shared User.Instance.EventQuestMonthly record, and SetCurrent and Init stop early when it is
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Melvator.Farm;

namespace Melvator.UI.Slot
{
    public class EventQuestMonthlySlot : MonoBehaviour
    {
		public UIWidget Widget;
		
        public GameObject Bg;
        public UILabel LabelTitle;

        public GameObject BgCurrent;
        public UILabel LabelCurrentTitle;

        public QuestMissionSlot MissionSlot;
        public GameObject Clear;

        // 보상 받기 버튼
        public UIButton BtnReward;
        public UILabel LabelBtnReward;

		// 제출하기 버튼
		public UIButton BtnSubmit;
		public UILabel LabelBtnSubmit;

        // 보상 관련
        public List<UILabel> RewardLabels;
        public List<UISprite> RewardIcons;
		
        // 진행 중인 슬롯
        public void SetCurrent(int index)
        {
			// set bg
			Widget.alpha = 1.0f;
            Bg.SetActive(false);
            BgCurrent.SetActive(true);

            // get step
            EventQuestMonthlyInfo info = User.Instance.EventQuestMonthly;
            // Returning here skips the scaling, the buttons and Init, so with no monthly record
            // only the background switch above takes effect.
            if (null == info)
                return;

            // check complete mission
            bool isComplete = info.IsComplete(index);

            // 자신의 현재 미션을 확대해준다.
            transform.localScale = new Vector2(1.05f, 1.05f);

            // 버튼의 라벨 역시 자신의 현재 미션을 확대해준다.
            LabelBtnReward.transform.localScale = new Vector2(1.05f, 1.05f);
            LabelBtnSubmit.transform.localScale = new Vector2(1.05f, 1.05f);

            // 미션 완료 여부에 따라 버튼을 토글해준다.
            BtnReward.gameObject.SetActive(isComplete);
			// SetPrev disables the reward button on this slot, so it is enabled again here before
			// the current step can use it.
			BtnReward.isEnabled = true;
            LabelBtnReward.gameObject.SetActive(isComplete);

            // Submit takes the opposite of the reward button's state, so exactly one of the two is
            // shown for the current step.
            BtnSubmit.gameObject.SetActive(!isComplete);
			BtnSubmit.duration = 0;
			
			// examine whether user has the item
			int own = User.Instance.GetItemCount(info.Missions[index].ParamId);
            // Submitting needs at least one of the mission's ParamId item in stock. With a count
            // of zero the button is disabled and its sprite dimmed to 150/255, about 0.59 alpha.
            if(own > 0)
                BtnSubmit.isEnabled = true;
            else
            {
                BtnSubmit.isEnabled = false;

                // 아이템이 부족한 경우 Alpha 값 설정
                UISprite sprite = BtnSubmit.GetComponent<UISprite>();
                if (null != sprite)
                {
                    sprite.alpha = 150/255f;
                }
            }

            LabelBtnSubmit.gameObject.SetActive(!isComplete);
            Color color = LabelBtnSubmit.effectColor;
            // The outline color follows the same owned-count test as the button, so a dimmed
            // button also gets the disabled outline.
            color = (0 < own) ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
            LabelBtnSubmit.effectColor = color;

            // 완료 보기를 표시할 필요가 없다.
            Clear.SetActive(false);

            // init
            Init(index);
        }

        // 지나간 슬롯
        public void SetPrev(int index)
        {
			// set bg
			Widget.alpha = 0.35f;
            Bg.SetActive(true);
            UISprite sprite = Bg.GetComponent<UISprite>();
            if (null != sprite)
            {
                sprite.alpha = 1.0f;
            }
            BgCurrent.SetActive(false);

            transform.localScale = new Vector2(1.0f, 1.0f);

            BtnReward.gameObject.SetActive(true);
            BtnReward.isEnabled = false;

            Color color = LabelBtnReward.effectColor;
            color = ConstButtonColor.labelOutlineDisabledYellow;
            LabelBtnReward.effectColor = color;

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);

            Clear.SetActive(true);

            // 진행도 슬라이더는 보여줄 필요가 없다.
            MissionSlot.progressBar.backgroundWidget.enabled = false;

            // init
            Init(index);
        }

        // 다음 슬롯
        public void SetNext(int index)
        {
			// set bg
			Widget.alpha = 0.35f;
            Bg.SetActive(true);
            UISprite sprite = Bg.GetComponent<UISprite>();
            if (null != sprite)
            {
                sprite.alpha = 0.35f;
            }
            BgCurrent.SetActive(false);

            // 완료 보기를 표시할 필요가 없다.
            Clear.SetActive(false);

            BtnReward.gameObject.SetActive(false);
            LabelBtnReward.gameObject.SetActive(false);

            BtnSubmit.gameObject.SetActive(true);
            BtnSubmit.isEnabled = false;

            Color color = LabelBtnSubmit.effectColor;
            color = ConstButtonColor.labelOutlineDisabledGreen;
            LabelBtnSubmit.effectColor = color;

            // init
            Init(index);
        }

        /// <summary>
        /// Used by all three looks. It writes the 1-based step number into both title labels, so
        /// index 0 shows as 1. It then binds the mission and rewards only for indexes the record
        /// holds.
        /// </summary>
        private void Init(int index)
        {
            LabelTitle.text = L.Format("Unit.Progress", index+1);
            LabelCurrentTitle.text = L.Format("Unit.Progress", index + 1);

            // get step
            EventQuestMonthlyInfo info = User.Instance.EventQuestMonthly;
            if (null == info)
                return;

            // mission
            if (info.Missions.Count > index)
            {
                QuestMissionData mdata = info.Missions[index];
                // Progress[index] is guarded only by the Missions count, so the record must keep
                // Progress at least as long as Missions.
                MissionSlot.SetData(mdata, info.Progress[index], false);
            }

            // reward
            if (info.Rewards.Count > index && RewardIcons.Count == RewardLabels.Count)
            {
                
                // Rewards are drawn only when icons and labels pair one to one, and label slot i
                // shows list[i]. Slots past the end of the list, or with a zero count, get their
                // label hidden. Example: three label slots and a two-entry list leave slot 2
                // hidden.
                List<RewardData> list = info.Rewards[index];
                for (int i = 0; i < RewardLabels.Count; i++)
                {
                    UILabel label = RewardLabels[i];
                    UISprite icon = RewardIcons[i];

                    // 보상리스트가 아이템슬롯보다 적으면 아이템슬롯을 비활성화
                    if (list.Count <= i)
                    {
                        label.gameObject.SetActive(false);
                        continue;
                    }

                    // 보상 데이타
                    RewardData reward = list[i];

                    // 보상 갯수가 0이면 비활성화
                    if (0 == reward.Count)
                    {
                        label.gameObject.SetActive(false);
                        continue;
                    }

                    // 보상 갯수 표시
                    label.text = reward.Count.ToString();

                    // 마지막은 히든이라서 객체로 표시한다
                    if (i == (RewardLabels.Count - 1))
                    {
                        // The last slot takes only Facility or Item rewards, at smaller scales
                        // (0.3 and 0.6) than the other slots. Its icon width is left as it is.
                        if (ObjectType.Facility == reward.Type)
                        {
                            UIHelper.SetFacilityIcon(icon, reward.DataId, 0.3f);
                        }
                        else if (ObjectType.Item == reward.Type)
                        {
                            UIHelper.SetItemIcon(icon, reward.DataId, 0.6f, false);
                        }
                    }
                    else
                    {
                        // The other slots map the reward type to a sprite. Currency uses its
                        // DataId in the item atlas, Exp a fixed UI sprite and Cash a fixed item
                        // id. A type not listed leaves the icon as it was.
                        if (ObjectType.Currency == reward.Type)
                        {
                            UIHelper.SetSprite(StaticObjects.Instance.ItemAtlas, icon, reward.DataId, 0.6f, false);
                        }
                        else if(ObjectType.Exp == reward.Type)
                        {
                            UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, icon, "clover", 0.6f, false);							
                        }
                        else if (ObjectType.Facility == reward.Type)
                        {
                            UIHelper.SetFacilityIcon(icon, reward.DataId, 0.6f);
                        }
                        else if (ObjectType.Item == reward.Type)
                        {
                            UIHelper.SetItemIcon(icon, reward.DataId, 0.8f, false);
                        }
                        else if (ObjectType.Cash == reward.Type)
                        {
                            UIHelper.SetItemIcon(icon, "10200000", 0.8f, false);
                        }

						// The width is set after every icon call, so all non-last reward icons end
						// at 38 whichever branch ran.
						icon.width = 38;
					}
                }
            }
        }

    }	
}
