/*
 * Shows one quest basket's state: it is hidden unless the quest is in progress and has a box,
 * shows a cap when the box is completed, a help marker when a help request exists for an
 * uncompleted box, and a check icon when enough of the box's item is held. BasketController calls
 * Init for each basket and drives its animation through PlayBasketAni. EnableEffect turns the dust
 * on only when that animation was last played forward.
 */
using UnityEngine;

namespace Melvator.Farm
{
    public class Basket : MonoBehaviour
    {
        public GameObject Cap;
        public GameObject CheckIcon;
        public GameObject Help;
        public Animator ani;
        public GameObject Dust;

        /// <summary>
        /// Dust is optional, so it alone is null-checked; Cap, CheckIcon and Help must be assigned.
        /// </summary>
        public void Clear()
        {
            Cap.SetActive(false);
            CheckIcon.SetActive(false);
            Help.SetActive(false);

            if (null != Dust)
            {
                Dust.SetActive(false);
            }
        }

        public void Init(bool isProgress, Model.BoxInfo box, Struct.UserHelpRequestInfo helpObject)
        {
            // A null box hides the basket, and the early return keeps every box access below
            // non-null.
            bool isIn = isProgress && null != box;
            gameObject.SetActive(isIn);
            if (false == isIn)
            {
                return;
            }

            Cap.SetActive(box.Completed);
            Help.SetActive(null != helpObject && false == box.Completed);
            int count = User.Instance.GetItemCount(box.DataId);
            if (false == User.Instance.IsVisiting)
            {
                // On the player's own farm the check shows when the box is open and the held count
                // reaches box.Count, e.g. count 5 of 5 shows it and 4 of 5 does not.
                CheckIcon.SetActive(false == box.Completed && false == (count < box.Count));
            }
            else
            {
                // When visiting, the check also needs a help request that IsHelpCompleted does not
                // report as done.
                var isHelpCompleted = IsHelpCompleted(box.Completed, helpObject);
                CheckIcon.SetActive(false == box.Completed && false == (count < box.Count) && null != helpObject && false == isHelpCompleted);
            }
        }

        /// <summary>
        /// True only for an existing help request on a completed box with a user id that, on the
        /// player's own farm, is not the player's own id.
        /// </summary>
        bool IsHelpCompleted(bool isBoxCompleted, Struct.UserHelpRequestInfo helpObject)
        {
            if (null == helpObject)
                return false;

            if (false == isBoxCompleted)
                return false;

            if (string.IsNullOrEmpty(helpObject.UserId))
                return false;


            // 본인의 농장
            if (false==User.Instance.IsVisiting)
            {
                if (!string.IsNullOrEmpty(helpObject.UserId) && helpObject.UserId == User.Instance.UserId)
                    return false;
            }

            return true;
        }

        public void PlayBasketAni(float speed)
        {
            if (null != Dust)
            {
                Dust.SetActive(false);
            }

            if (null != ani)
            {
                ani.SetFloat("Speed", speed);
                // The state is named after this GameObject; a negative speed starts at fixed time
                // 1 so the reverse playback runs back from there, while a forward one starts at 0.
                ani.PlayInFixedTime(gameObject.name, -1, speed < 0 ? 1 : 0);
            }
        }

        public void EnableEffect()
        {
            if (null != ani)
            {
                // Speed above zero means forward playback, e.g. after PlayBasketAni(1) but not
                // after PlayBasketAni(-1).
                var aniSpeed = ani.GetFloat("Speed");
                if (0 < aniSpeed)
                {
                    if (null != Dust)
                    {
                        Dust.SetActive(true);
                    }
                }
            }
        }
    }
}
