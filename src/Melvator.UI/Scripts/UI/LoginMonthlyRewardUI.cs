/*
 * Shows the monthly login calendar for the player's reward group. Start lays out one slot per
 * reward day sorted by Day and picks today's slot from the claimed count. It also records in
 * PlayerPrefs that today's calendar was shown and removes older day keys. With effects enabled,
 * WaitTweenIcon plays the stamp animation on today's slot and then reveals the finish banner or
 * the button. With effects disabled, it shows today's slot as already stamped.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Slot;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class LoginMonthlyRewardUI : UIBase
    {
        public UILabel LabelRemainDays;
        public GameObject ContainerFinishedShow;
        public GameObject ContainerFinishedHide;
        public UIGrid Grid;
        public GameObject Slot;
        public GameObject Btn;
        public bool DisableEffect;

        bool isFinished;
        int resetDay;
        LoginRewardSlot todaySlot;

        /// <summary>
        /// Alternating colors for ordinary day slots, picked by index parity.
        /// </summary>
        Color[] bgColor2 = new Color[]
        {
            new Color(1, 0.88235295f, 0.6431373f),
            new Color(1, 0.9372549f, 0.7372549f)
        };
        /// <summary>
        /// Colors for every seventh slot, alternating per week, and also used for the final slot.
        /// </summary>
        Color[] bgColor7 = new Color[]
        {
            new Color(0.7372549f, 0.92156863f, 1),
            new Color(0.6117647f, 0.83137256f, 1)
        };

        /// <summary>
        /// Replaces the button's handlers with the given delegate followed by OnClose, so the
        /// caller's action is queued ahead of closing the window.
        /// </summary>
        public EventDelegate BtnClick
        {
            set
            {
                var btn = Btn.GetComponent<UIButton>();
                if (btn == null)
                {
                    return;
                }
                btn.onClick.Clear();
                btn.onClick.Add(value);
                btn.onClick.Add(new EventDelegate(OnClose));
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            var data = ConstData.Instance.LoginMonthlyReward.FindAll((x) =>
            {
                return x.GroupNumber == User.Instance.LoginMonthlyRewardGroup;
            });
            // A group with no reward rows closes the window right away.
            if (data == null || data.Count <= 0)
            {
                OnClose();
                yield break;
            }
            data.Sort((x, y) =>
            {
                return x.Day.CompareTo(y.Day);
            });
            // The month is finished once the claimed count reaches the number of reward days.
            isFinished = User.Instance.LoginMonthlyRewardCount >= data.Count;
            ContainerFinishedHide.SetActive(isFinished == false);
            ContainerFinishedShow.SetActive(false);

            for (int i = 0; i < data.Count; ++i)
            {
                var obj = NGUITools.AddChild(Grid.gameObject, this.Slot);
                if (obj == null)
                {
                    OnClose();
                    yield break;
                }
                obj.SetActive(true);
                var slot = obj.GetComponent<LoginRewardSlot>();
                if (slot == null)
                {
                    OnClose();
                    yield break;
                }
                bool isLast = i == data.Count - 1;
                slot.InitMonthlyReward(data[i], isLast, DisableEffect);
                // Today's slot is the one for the latest claim. With three claims, that is index
                // 2. With no claims, no slot matches and todaySlot stays null.
                if (User.Instance.LoginMonthlyRewardCount - 1 == i)
                {
                    todaySlot = slot;
                }
                if (slot.Bg == null)
                {
                    continue;
                }
                Color bgColor;
                // Slots at indices 6, 13 and 20 use bgColor7 entries 0, 1 and 0.
                if ((i + 1) % 7 == 0)
                {
                    bgColor = bgColor7[i / 7 % 2];
                }
                else if (i == data.Count - 1)
                {
                    bgColor = bgColor7[0];
                }
                else
                {
                    bgColor = bgColor2[i % 2];
                }
                slot.Bg.color = bgColor;
            }

            resetDay = SettingData.GetSettingValueAsInteger("MonthlyLoginResetDay", 30);
            // For example, a start day of 10, a reset length of 30 and a last refreshed day of 25
            // show 15 remaining days.
            var remainDays = User.Instance.LoginMonthlyRewardStartDay + resetDay - User.Instance.LastRefreshedDay;
            if (LabelRemainDays)
            {
                LabelRemainDays.text = L.Format("Text.LoginMonthlyReward", remainDays);
            }

            Grid.Reposition();
            yield return null;

            // Marks today's calendar as shown for this user.
            PlayerPrefs.SetInt(string.Format("{0}.LoginMonthly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 1);
            {
                // Clean up PlayerPrefs
                int lastDay = User.Instance.LastRefreshedDay - resetDay;
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("{0}.LoginMonthly.", User.Instance.UserId);
                for (int i = lastDay; i < User.Instance.LastRefreshedDay; ++i)
                {
                    PlayerPrefs.DeleteKey(string.Format("{0}{1}", builder.ToString(), i));
                }
            }

            if (Btn != null)
            {
                // Without the effect, the button shows up at once while days remain. With the
                // effect, WaitTweenIcon shows it after the stamp.
                Btn.gameObject.SetActive(DisableEffect && isFinished == false);
            }

            if (!DisableEffect)
            {
                StartCoroutine(WaitTweenIcon());
            }
            else if (todaySlot != null)
            {
                todaySlot.Item.alpha = 0.3f;
                todaySlot.IconGet.SetActive(true);
                if (todaySlot.IconTween != null)
                {
                    todaySlot.IconTween.enabled = false;
                }
                ContainerFinishedShow.SetActive(isFinished);
            }
        }

        IEnumerator WaitTweenIcon()
        {
            // Without a today slot or its stamp parts there is nothing to animate, so the window
            // closes.
            if (todaySlot == null || todaySlot.IconTween == null || todaySlot.IconGet == null)
            {
                OnClose();
                yield break;
            }
            const float delay = 0.45f;
            yield return new WaitForSeconds(delay);
            todaySlot.IconGet.SetActive(true);
            todaySlot.IconTween.enabled = true;
            // Waits for the stamp tween to finish before revealing the next state and dimming the
            // reward.
            yield return new WaitForSeconds(todaySlot.IconTween.duration);
            if (isFinished)
            {
                ContainerFinishedShow.SetActive(true);
            }
            else
            {
                if (Btn != null)
                {
                    Btn.gameObject.SetActive(true);
                }
            }
            todaySlot.Item.alpha = 0.3f;
        }
    }
}
