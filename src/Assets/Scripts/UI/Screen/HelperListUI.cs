using System.Collections.Generic;
using UnityEngine;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// List of the friends who helped the player, opened from the letter list: one slot per helper with picture,
    /// level and name (touching a slot shows the player's info).
    /// </summary>
    public class HelperListUI : UIBase
    {
        public UIGrid Grid;
        public GameObject SlotPrefab;
        public UIScrollView ScrollView;
        public GameObject LabelEmpty;

        public void Init(List<UserPartInfo> helpers)
        {
            int count = 0;
            if (helpers != null)
            {
                foreach (UserPartInfo info in helpers)
                {
                    if (info == null || string.IsNullOrEmpty(info.UserId))
                    {
                        continue;
                    }

                    GameObject obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
                    obj.SetActive(true);
                    count++;

                    HelperSlot slot = obj.GetComponent<HelperSlot>();
                    if (slot == null)
                    {
                        continue;
                    }

                    slot.TargetUid = info.UserId;
                    slot.UserInfo = info;
                    slot.LabelLevel.text = info.Level.ToString();
                    slot.LabelName.text = info.Name;
                    Profile.SetProfile(slot, slot.ProfileObject, info.ProfileUrl, info.UserId, info.IsProvideUserInfo);
                }
            }

            LabelEmpty.SetActive(count == 0);
            StartCoroutine(UIHelper.RepositionList(Grid, ScrollView));
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
