/*
 * Shows one invite-reward milestone. Init looks the id up in the InviteReward table and hides the
 * whole slot when it is missing. Otherwise it compares the invited-user count with the required
 * count and shows exactly one of three containers. "Completed" shows when the count is reached,
 * "progress" when it is not reached and isProgress is set, and "none" in every other case. SetData
 * then fills that container's labels from the stored data.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Types;
using Melvator.Farm;

namespace Melvator.UI.Slot {
    public class InviteRewardSlot : MonoBehaviour {
        public GameObject ContainerCompleted;
        public UILabel LabelInviteCountCompleted;
        public UISprite IconCompleted;
        public UILabel LabelCountCompleted;
        public UILabel LabelNameCompleted;

        public GameObject ContainerProgress;
        public UILabel LabelInviteCountProgress;
        public UISprite IconProgress;
        public UILabel LabelCountProgress;
        public UILabel LabelNameProgress;

        public GameObject ContainerNone;
        public UILabel LabelInviteCountNone;
        public UISprite IconNone;
        public UILabel LabelCountNone;
        public UILabel LabelNameNone;

        private InviteRewardData data;

        public void Init(string id, bool isProgress = false) {
            if (!ConstData.Instance.InviteReward.TryGetValue(id, out data)) {
                gameObject.SetActive(false);
                return;
            }
            // With 3 invited users, InviteCount 5 and isProgress true, only the progress container
            // becomes active.
            ContainerCompleted.SetActive(User.Instance.InvitedKakaoUser.Count >= data.InviteCount);
            ContainerProgress.SetActive(User.Instance.InvitedKakaoUser.Count < data.InviteCount && isProgress);
            ContainerNone.SetActive(User.Instance.InvitedKakaoUser.Count < data.InviteCount && isProgress == false);

            // activeSelf is read right after SetActive, so these checks follow the three flags
            // just set.
            if (ContainerCompleted.activeSelf) {
                SetData(LabelInviteCountCompleted, IconCompleted, LabelNameCompleted, LabelCountCompleted);

            } else if (ContainerProgress.activeSelf) {
                SetData(LabelInviteCountProgress, IconProgress, LabelNameProgress, LabelCountProgress);

            } else {
                SetData(LabelInviteCountNone, IconNone, LabelNameNone, LabelCountNone);
            }
        }

        private void SetData(UILabel labelInviteCount, UISprite icon, UILabel labelName, UILabel labelCount) {
            labelInviteCount.text = L.Format("Invite.InviteCount", data.InviteCount);
            // A reward type not listed here leaves the icon and name untouched, though the count
            // label is still written.
            switch (data.RewardType) {
                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(icon, data.RewardId, 0.43f, false, false);
                    labelName.text = L.Get("Deco", true);
                    break;
                case ObjectType.Item:
                    UIHelper.SetItemIcon(icon, data.RewardId, 0.5f, false);
                    labelName.text = L.Get("Item", true);
                    break;
                case ObjectType.Cash:
                case ObjectType.Currency:
                    // Cash uses a fixed currency id, while Currency uses its own RewardId, for
                    // both the icon and the name.
                    string dataId = data.RewardType == ObjectType.Cash ? "10200000" : data.RewardId;
                    UIHelper.SetItemIcon(icon, dataId, 0.8f, false);
                    labelName.text = L.Item(dataId);
                    break;
            }
            labelCount.text = string.Format("x {0}", data.RewardCount);
        }
    }
}
