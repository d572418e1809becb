/*
 * One row of the event world ranking list. SetSlot fills it from a ranking entry, and SetMySlot
 * fills it from the local User record. SetRank lights the rank icon whose position matches the
 * rank, and shows a numeric label for ranks above 3. OnShowPlayerInfo opens the player panel for
 * the entry stored by SetSlot.
 */
using UnityEngine;

using System.Collections.Generic;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.small;
using Melvator.UI.Large;
using Melvator.UI.FloatingUI;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class EventWorldRankingSlot : ScrollListItem
    {
        public GameObject Bg;

        public UILabel LabelRank;
        public List<UISprite> IconRanks;

        public GameObject ProfileObject;

        public UILabel LabelLevel;
        public UILabel LabelName;

        public UILabel LabelEPTotal;

        private UserPartInfo userInfo;
        public void SetSlot(EventUserPartInfo info)
        {
            userInfo = info.userInfo;
            // The highlight background is shown only when the entry's UserId equals the local
            // user's.
            Bg.SetActive(User.Instance.UserId.Equals(userInfo.UserId));

            // 순위
            SetRank(info.Rank);

            // 프로필
            Profile.SetProfile(this, ProfileObject, info.userInfo.ProfileUrl, info.userInfo.UserId, info.userInfo.IsProvideUserInfo);

            LabelLevel.text = info.userInfo.Level.ToString();
            LabelName.text = info.userInfo.Name;
            LabelEPTotal.text = string.Format("{0} pt", info.EPTotal);
        }

        public void SetMySlot(int rank, int score)
        {            
            // A negative score means no ranking to show. All rank icons are hidden, and the rank
            // and points labels get localized text instead of numbers.
            if(score < 0)
            {
                for(int i = 0; i < IconRanks.Count; ++i)
                {
                    IconRanks[i].gameObject.SetActive(false);
                }
                LabelRank.gameObject.SetActive(true);
                LabelRank.text = L.Get(string.Empty, true);

                LabelEPTotal.text = L.Get(string.Empty, true);
            }
            else
            {
                SetRank(rank);
                LabelEPTotal.text = string.Format("{0} pt", score);

            }

            // 프로필
            Profile.SetProfile(this, ProfileObject, User.Instance.Info.ProfileUrl);

            LabelLevel.text = User.Instance.Info.Level.ToString();
            LabelName.text = User.Instance.Info.Name;
            
        }

        private void SetRank(int rank)
        {
            // Example: rank 2 lights IconRanks[1] and hides the label, while rank 7 shows the
            // label with 7.
            for (int i = 0; i < IconRanks.Count; ++i)
            {
                IconRanks[i].gameObject.SetActive((i+1) == rank);
            }
            LabelRank.gameObject.SetActive(rank > 3);
            if (rank > 3)
            {
                LabelRank.text = rank.ToString();
            }
        }

        public void OnShowPlayerInfo()
        {
            // userInfo is set only by SetSlot, so a row filled through SetMySlot alone opens
            // nothing.
            if (null == userInfo ||
                string.IsNullOrEmpty(userInfo.UserId))
                return;

            PlayerInfoUI.Show(userInfo);
        }
    }
}
