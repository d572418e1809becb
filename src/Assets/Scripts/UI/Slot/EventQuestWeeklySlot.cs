/*
 * Draws one weekly event quest step as current, passed or locked, from the shared
 * User.Instance.EventQuestWeekly record. SetCurrent picks a submit button or a complete button by
 * mission type, and SetPrev marks the step cleared with a full bar. SetNext shows only a lock and
 * an "n of total" counter, without calling Init. SetCurrent and SetPrev end in Init, which binds
 * the mission row, shifts the icon and shows the owned item count for submit missions.
 */
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class EventQuestWeeklySlot : MonoBehaviour
    {
		public UIWidget Widget;
		
        /// <summary>
        /// 미션 진행 상태에 따라 활성화/비활성화되는 오브젝트들
        /// </summary>
        public GameObject LockObj;

        // 미션내용
        public QuestMissionSlot MissionSlot;
        public GameObject Clear;

        // 잠긴 슬롯이 아닌 상태일때만 체크하면된다

		// 제출하기 버튼
		public UIButton BtnSubmit;
		public UILabel LabelBtnSubmit;
		
		// 완료하기 버튼
		public UIButton BtnComplete;
		public UILabel LabelBtnComplete;

        public UILabel LabelListCount;

        // 소지개수
        public UILabel OwnCount;
		
        // current 슬롯에서만 사용된다
        private UIButton btn;
        private UILabel labelBtn;
        /// <summary>
        /// SetPrev sets this to true and nothing here clears it. Once a slot has been drawn as
        /// passed, every later Init on it passes true to MissionSlot.SetData.
        /// </summary>
        private bool isPrev;

        // 진행 중인 슬롯
        public void SetCurrent(int index)
        {
			// set bg
			Widget.alpha = 1.0f;
            LockObj.SetActive(false);

            // get step
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
                return;

            // 클리어
            if (index >= info.Missions.Count)
            {
				return;
            }

            // 버튼이 없으면 실패
			if (null == BtnSubmit || null == BtnComplete || null == LabelBtnSubmit || null == LabelBtnComplete)
				return;
			
			// mission count
			QuestMissionData mission = info.Missions[index];
			
			// check complete mission
			bool isComplete = info.IsComplete(index);
			
			// Submit missions get the submit button and every other type gets the complete button.
			// btn and labelBtn then point at whichever one is shown.
			bool isSubmit = (MissionType.EventQuestSubmit == mission.Type);
			
			// 버튼을 토글해준다. 가능한/불가능한 상황 모두 표시해줘야한다
			BtnSubmit.gameObject.SetActive(isSubmit);
			LabelBtnSubmit.gameObject.SetActive(isSubmit);
			
			BtnComplete.gameObject.SetActive(!isSubmit);
			LabelBtnComplete.gameObject.SetActive(!isSubmit);
			
			btn = (isSubmit ? BtnSubmit : BtnComplete);
			labelBtn = (isSubmit ? LabelBtnSubmit : LabelBtnComplete);

			UISprite spriteBtn = btn.GetComponent<UISprite>();
			
			// 제출하기
			if (isSubmit)
			{
				// examine whether user has the item
				int own = User.Instance.GetItemCount(mission.ParamId);
				// A submit button is enabled when at least one of the mission's item is owned.
				// With none, its sprite is dimmed to 150/255 and the outline turns to the disabled
				// green.
				btn.isEnabled = (own > 0);

                if (null != spriteBtn)
                {
                    // 아이템이 부족한 경우 Alpha 값 설정
                    if (own <= 0)
                    {
                        spriteBtn.alpha = 150 / 255f;
                    }
                }

                labelBtn.effectColor = (own > 0) ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
			}
			// 완료 하기
			else
			{				
				// A complete button is enabled only once IsComplete reports the mission done, with
				// the same dimming and outline rule as submit.
				btn.isEnabled = isComplete;

                if (null != spriteBtn)
                {
                    // 완료 아닌 경우
                    if (!isComplete)
                    {
                        spriteBtn.alpha = 150 / 255f;
                    }
                }

                labelBtn.effectColor = isComplete ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
            }

            // 완료 보기를 표시할 필요가 없다.
            Clear.SetActive(false);
			// The bar and icon are switched back on because SetNext hides both on a locked slot
			// that may be reused here.
			MissionSlot.progressBar.gameObject.SetActive(true);


			MissionSlot.icon.gameObject.SetActive(true);

            // init
            Init(index);
        }

        // 지나간 슬롯
        public void SetPrev(int index)
        {
			// set bg
			Widget.alpha = 0.35f;
            LockObj.SetActive(false);

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);

			BtnComplete.gameObject.SetActive(false);
			LabelBtnComplete.gameObject.SetActive(false);

            Clear.SetActive(true);

            MissionSlot.progressBar.gameObject.SetActive(true);

            // 진행도 슬라이더는 보여줄 필요가 없다.
            MissionSlot.progressBar.backgroundWidget.enabled = false;
			
			MissionSlot.icon.gameObject.SetActive(true);

            // init
            isPrev = true;
            // isPrev has to be set before Init so that SetData receives it.
            Init(index);
			
			// 미션 성공한 것을 가정
			MissionSlot.progressBar.value = 1;
        }

        // 다음 슬롯
        public void SetNext(int index, int total)
        {
			// set bg
			Widget.alpha = 1.0f;
            LockObj.SetActive(true);

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);

			BtnComplete.gameObject.SetActive(false);
			LabelBtnComplete.gameObject.SetActive(false);

            Clear.SetActive(false);

            MissionSlot.progressBar.gameObject.SetActive(false);
			MissionSlot.icon.gameObject.SetActive(false);

            // The total is shown only when the EventWeeklyMaxCountOpen setting is 1, which is also
            // the default. Any other value shows "??". Example: index 2 and total 10 with the
            // setting open pass 3 and "10".
            bool isMaxOpen = 1 == SettingData.GetSettingValueAsInteger("EventWeeklyMaxCountOpen", 1);
            string totalText = isMaxOpen ? total.ToString() : "??";
            LabelListCount.text = L.Format("Label.EventQuestWeeklyListCount", index + 1, totalText);
        }

        private void Init(int index)
        {
            // get step
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
                return;
            if (index >= info.Missions.Count)
                return;
			
			// mission count
			QuestMissionData mission = info.Missions[index];
			
			bool isSubmit = (MissionType.EventQuestSubmit == mission.Type);

			MissionSlot.IconScale = 0.64f;
			
			// mission
            MissionSlot.SetData(mission, info.GetProgress(index), isPrev);
			
			// 표시 높이 보정
			if( MissionSlot.icon.gameObject.activeSelf == true )
			{
				// Only an active icon is moved. Submit missions sit 14 units higher and others at
				// y 0, which also undoes an earlier shift when the slot is reused for another
				// type.
				var pos = MissionSlot.icon.transform.localPosition;
				pos.y = isSubmit ? 14f : 0f;
				MissionSlot.icon.transform.localPosition = pos;
			}
			
			// 현재 소지하고 있는 아이템 개수
            if(null != OwnCount)
            {
				// The owned-count label is shown only for submit missions and holds the current
				// stock of the mission's ParamId item.
				OwnCount.gameObject.SetActive(isSubmit);
                if(isSubmit)
                {
					OwnCount.text = User.Instance.GetItemCount(mission.ParamId).ToString();
                }
            }
        }
    }
}
