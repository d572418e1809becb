/*
 * Shows the outcome of a harvest-event submission from a ResponseEventHarvestSubmit, and grants
 * the rewards only when the player confirms. SetInfo fills the fixed parts at once: NPC picture,
 * banner, event period, group and world rank, and the EP total from before the submission. It then
 * starts SetInfoCoroutine, which stores the earned exp, level and money in fields, counts the
 * basic and bonus EP up on the labels, lays out the reward slots and finally shows BtnOk. OnOk
 * hands the stored values to User.Instance and closes the screen, so it relies on the coroutine
 * having run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.Util;


namespace Melvator.UI.Large
{
//! 収穫イベント 提出 結果表示 UI.
    public class HarvestSubmitResultUI : UIBase 
    {
        public GameObject EventImage;
        public UILabel LabelEventDate;
        public UILabel LabelEP;
        public UILabel LabelRankGroup;
        public UILabel LabelRankWorld;
        public UILabel LabelEPTotal;
        public UILabel LabelEPBonus;
        public UILabel LabelExp;
        public UILabel LabelGameMoney;

        public GameObject RewardSlot;
        public UIGrid GridReward;

        public GameObject ScrollBar;
        public GameObject LabelEPReward1;
        public GameObject LabelEPReward2;
        public GameObject LabelNoReward;
        public GameObject BtnOk;

        public UISprite[] NpcImages;

        private EventInfo eventGeneralInfo;
        private HarvestSettingData eventData;

        /// <summary>
        /// Filled by SetInfoCoroutine and read by OnOk; nothing is granted to the user until OnOk
        /// runs.
        /// </summary>
        private int earnedExp;
        private int earnedLevel;
        private int earnedGameMoney;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Reads the active event from User.Instance.HarvestInfo and looks its settings up in
        /// EventConstData by event number.
        /// </summary>
        public void SetInfo(ref ResponseEventHarvestSubmit res)
        {
            this.eventGeneralInfo = User.Instance.HarvestInfo;
            this.eventData = EventConstData.Instance.HarvestSetting[eventGeneralInfo.Number];

            if (NpcImages != null)
            {
                var charVisible = false;

                // Shows only the NPC sprite whose GameObject name equals the event's NpcName and
                // hides the rest; null entries are skipped.
                for (var i = 0; i < this.NpcImages.Length; i++)
                {
                    if (this.NpcImages[i] == null)
                    {
                        continue;
                    }

                    if (this.NpcImages[i].gameObject.name.Equals(this.eventData.NpcName))
                    {
                        charVisible = true;
                        this.NpcImages[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        this.NpcImages[i].gameObject.SetActive(false);
                    }
                }

                // If no name matched, the first sprite is shown as a fallback, so a character is
                // still displayed when the array has entries.
                if (!charVisible && this.NpcImages.Length > 0)
                {
                    this.NpcImages[0].gameObject.SetActive(true);
                }
            }

            // バナー.
            Profile.SetImageByMapping(this, this.EventImage, KeyCombineHelper.GetKeyHarvestBannerTop(this.eventGeneralInfo.Number.ToString()), null);

            // イベント期間.
            var startDate = DateTime.Parse(this.eventData.StartDate).ToLocalTime();
            // Parsed dates are converted to local time and shown as the localized month/day plus
            // HH:mm, joined as "start ~ end".
            var startDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", startDate.Month, startDate.Day), startDate.ToString("HH:mm"));
            var endDate = DateTime.Parse(this.eventData.EndDate).ToLocalTime();
            var endDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", endDate.Month, endDate.Day), endDate.ToString("HH:mm"));
            this.LabelEventDate.text = string.Format("{0} ~ {1}", startDateStr, endDateStr);

            // Group rank passes -1 as the percent argument, while world rank passes the percentile
            // from the response.
            this.LabelRankGroup.text = HarvestInfoUI.SetRankLabel(res.GroupRankShowType, res.GroupRank, -1);
            this.LabelRankWorld.text = HarvestInfoUI.SetRankLabel(res.WorldRankShowType, res.WorldRank, res.WorldRankPercent);

            // Starts from the EP total before this submission; the coroutine then raises it to the
            // new total.
            this.LabelEP.text = StringHelper.Numbering(res.EPInfo.EPTotalPrev);
            StartCoroutine(SetInfoCoroutine(res));
        }

        private IEnumerator SetInfoCoroutine(ResponseEventHarvestSubmit res)
        {
            this.earnedExp = res.EarnedExp;
            this.earnedLevel = res.EarnedLevel;
            // An entry under the "10100000" key in EarnCurrency takes precedence over
            // EarnedGameMoney; the same id is used for the money label and in OnOk.
            this.earnedGameMoney = res.EarnCurrency.ContainsKey ("10100000") ? res.EarnCurrency["10100000"] : res.EarnedGameMoney;

            this.LabelExp.text = string.Format("{0} + {1}", L.Get("Harvest.Result.Exp", true), StringHelper.Numbering(this.earnedExp));
            this.LabelGameMoney.text = string.Format("{0} + {1}", L.Item("10100000"), StringHelper.Numbering(this.earnedGameMoney));

            yield return new WaitForSeconds (0.5f);

            // EPの数値カウントアップ演出.
            var basicEP = 0;
            // Step size is one twentieth of the basic EP, at least 1, so the count-up takes about
            // 20 ticks of 0.05 s: EPBasic 1000 gives unit 50 and 20 steps, and EPBasic 7 gives
            // unit 1 and 7 steps.
            var unit = Mathf.Max(res.EPInfo.EPBasic / 20, 1);
            while (basicEP < res.EPInfo.EPBasic)
            {
                // Min keeps the last step from overshooting: with EPBasic 45 the unit is 2, and
                // the 23rd step lands on 45, not 46. If EPBasic is 0 or less, the loop is skipped.
                basicEP = Mathf.Min(basicEP + unit, res.EPInfo.EPBasic);
                this.LabelEPTotal.text = StringHelper.Numbering(basicEP);
                this.LabelEP.text = StringHelper.Numbering(res.EPInfo.EPTotalPrev + basicEP);
                yield return new WaitForSeconds (0.05f);
            }

            // Bonus EP is counted up the same way on top of EPTotalPrev plus the counted basic EP,
            // so LabelEP ends at previous + basic + bonus.
            if(res.EPInfo.GetEPBonus () > 0)
            {
                yield return new WaitForSeconds(0.3f);
                var bonusEP = 0;
                unit = Mathf.Max(res.EPInfo.GetEPBonus () / 20, 1);
                while (bonusEP < res.EPInfo.GetEPBonus ())
                {
                    bonusEP = Mathf.Min(bonusEP + unit, res.EPInfo.GetEPBonus ());
                    LabelEPBonus.text = string.Format ("+ {0}", StringHelper.Numbering(bonusEP));
                    LabelEP.text = StringHelper.Numbering(res.EPInfo.EPTotalPrev + basicEP + bonusEP);
                    yield return new WaitForSeconds (0.05f);
                }
            }

            // 報酬獲得演出.
            yield return new WaitForSeconds (0.3f);
            var hasReward = res.EPInfo.Rewards.Count > 0;
            LabelEPReward1.SetActive (hasReward);
            LabelEPReward2.SetActive (hasReward);
            LabelNoReward.SetActive (!hasReward);
            // With four or more rewards, the grid is anchored on its left edge and shifted 120
            // units left; fewer rewards keep the grid's own pivot and position.
            if (hasReward && res.EPInfo.Rewards.Count >= 4) { //4つ以上
                GridReward.pivot = UIWidget.Pivot.Left;
                GridReward.transform.localPosition = new Vector3 (-120, 0, 0);
            }
            for (var section = 0; section < res.EPInfo.Rewards.Count; section++)
            {
                var reward = res.EPInfo.Rewards[section];
                // Each reward gets a fresh copy of the RewardSlot template under GridReward, and
                // the copy is activated explicitly.
                var o = NGUITools.AddChild (GridReward.gameObject, RewardSlot);
                o.SetActive (true);
                var slot = o.GetComponent<HarvestSubmitItemSlot>();
                slot.SetSlotReward (reward);
            }
            // Lays out all the new slots at once, after every one has been added.
            GridReward.Reposition();
            yield return null;

            yield return new WaitForSeconds (0.4f);
            // The OK button appears only after every animation step, so the earned values are
            // already stored when OnOk is reached through it.
            BtnOk.SetActive (true);
        }

        public void OnOk()
        {
            // Applies the exp, level and money kept by SetInfoCoroutine, passing this GameObject
            // to both calls, then closes.
            User.Instance.EventEarnExp (this.gameObject, earnedExp, earnedLevel);
            User.Instance.EventEarnCurrency (this.gameObject, "10100000", earnedGameMoney, true);
            Close();
        }
    }
}
