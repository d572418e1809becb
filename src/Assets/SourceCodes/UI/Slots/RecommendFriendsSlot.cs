/*
 * Friend slot for recommended users that runs the base FriendsSlot setup, then hides KakaoIcon and
 * writes a log entry.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.Struct;
using Melvator.Net.Data;
using Melvator.Util;
using Melvator.UI.Medium;

namespace Melvator.UI.Slot
{
    public class RecommendFriendsSlot : FriendsSlot
    {
        public GameObject KakaoIcon;
        
        public override void Init(FriendsUI friendsUI, UserPartInfo info, FriendsUITab currenttab)
        {
            base.Init(friendsUI, info, currenttab);
            // Runs after base.Init, so base setup cannot leave this icon shown.
            KakaoIcon.SetActive(false);
            Log.Logger.Instance.Log("RecommendFriendsSlot.Init", "3");
        }
    }
}
