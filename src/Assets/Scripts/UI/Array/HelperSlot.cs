/*
 * Holds a helper's profile widgets and user data set from outside; a click opens player info for
 * whatever UserInfo was assigned.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.UI.small;

namespace Melvator.UI.Slot {
    public class HelperSlot : MonoBehaviour {
        public GameObject ProfileObject;
        public UILabel LabelLevel;
        public UILabel LabelName;

        public string TargetUid;

        public UserPartInfo UserInfo;

        public void OnClick() {
            PlayerInfoUI.Show(UserInfo);
        }
    }
}
