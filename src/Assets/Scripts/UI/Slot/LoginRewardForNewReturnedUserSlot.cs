/*
 * Adds a new-user or returned-user indicator to a weekly login reward slot. After the base Init
 * fills the day, the label text is chosen by User.LoginRewardType. The indicator is shown on every
 * slot up to today's position in the 7-day cycle. Its tween plays only on today's slot, and only
 * when effects are not disabled.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class LoginRewardForNewReturnedUserSlot : LoginRewardSlot
    {
        public UIPlayTween NewReturnedIndicator;
        public UILabel LabelNewReturned;

        public override void Init(int index, LoginRewardData data, bool disableEffect)
        {
            base.Init(index, data, disableEffect);

            // If the reward type is neither of these two, the label text is left as it was.
            if (User.Instance.LoginRewardType == LoginRewardType.NewUser)
            {
                LabelNewReturned.text = L.Get("LoginReward.NewUser.Indicator");
            }
            else if (User.Instance.LoginRewardType == LoginRewardType.ReturnedUser)
            {
                LabelNewReturned.text = L.Get("LoginReward.ReturnedUser.Indicator");
            }

            // This uses the same cycle index as the base class. Example: LoginRewardDay 9 gives (9
            // - 1) % 7 = 1, so slots 0 and 1 show the indicator and slot 1 plays it.
            int lastIdx = (User.Instance.LoginRewardDay - 1) % 7;
            
            NewReturnedIndicator.gameObject.SetActive(index <= lastIdx);
            if (lastIdx == index)
            {
                if (!disableEffect)
                {
                    NewReturnedIndicator.Play(true);
                }
            }
        }        
    }
}
