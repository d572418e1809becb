/*
 * Weekly login reward popup. Start fills one slot for each reward row of the user's reward type.
 * It then either animates today's slot as newly claimed, or, when DisableEffect is set, shows it
 * as already claimed and leaves the button as it is. The animation coroutine also records today's
 * claim in PlayerPrefs and prunes older daily keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Slot;

namespace Melvator.UI.small
{
    public class LoginRewardUI : UIBase
    {
        public List<LoginRewardSlot> Slot;
        public GameObject Btn;
        public bool DisableEffect;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
           
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        void Start()
        {
            int idx = (User.Instance.LoginRewardDay - 1) % 7;

            var dataList = ConstData.Instance.LoginReward.FindAll(x => x.LoginRewardType == User.Instance.LoginRewardType);
            foreach (var data in dataList)
            {
                // Slot positions come from the row's Day, so day 1 fills slot 0. Slot needs an
                // entry for every Day present in the data.
                int index = data.Day - 1;
                this.Slot[index].Init(index, data, true);
            }

            if (!DisableEffect)
            {
                if(Btn != null)
                {
                    Btn.gameObject.SetActive(false);
                }

                StartCoroutine(WaitTweenIcon(idx));
            }
            else
            {
                // Dimming the item and showing the get-icon marks today's reward as already taken
                // without playing the tween.
                Slot[idx].Item.alpha = 0.3f;
                Slot[idx].IconGet.SetActive(true);
                if(Slot[idx].IconTween != null)
                {
                    Slot[idx].IconTween.enabled = false;
                }
            }
        }

        public IEnumerator WaitTweenIcon(int todayIdx)
        {
            var targetSlot = Slot[todayIdx];
            if (targetSlot == null || targetSlot.IconTween == null || targetSlot.IconGet == null)
            {
                OnClose();
                yield break;
            }

            // Marks today under a key built from the user id and day number, then deletes the keys
            // for the 30 days before it. For example, day 100 clears days 70 to 99.
            PlayerPrefs.SetInt(String.Format("{0}.LoginWeekly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 1);

            int lastDay = User.Instance.LastRefreshedDay - 30;
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("{0}.LoginWeekly.", User.Instance.UserId);
            for (int i = lastDay; i< User.Instance.LastRefreshedDay; ++i)
            {
                PlayerPrefs.DeleteKey(String.Format("{0}{1}", sb.ToString(), i));
            }

            // The get-icon tween plays after 0.45 s. The button appears only after the tween's own
            // duration, and the item is dimmed last.
            yield return new WaitForSeconds(0.45f);

            targetSlot.IconGet.SetActive(true);
            targetSlot.IconTween.enabled = true;

            yield return new WaitForSeconds(targetSlot.IconTween.duration);

            if (Btn != null)
            {
                Btn.gameObject.SetActive(true);
            }

            targetSlot.Item.alpha = 0.3f;
        }
    }
}
