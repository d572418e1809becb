using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// The balloon over a fruit tree of the player's farm that a friend has revived on request: it shows the friend who
    /// helped, and a tap on it takes the revived tree back (FruitTree.ReviveHelpedTree).
    /// </summary>
    public class HelpRequestIndicator : FacilityIndicator
    {
        private static readonly List<HelpRequestIndicator> indicators = new List<HelpRequestIndicator>();

        public GameObject ProfileObject;
        public UILabel LabelName;

        /// <summary>
        /// The friend who helped.
        /// </summary>
        public string HelperUserId { get; private set; }

        public static HelpRequestIndicator Create(FruitTree tree, string objectId)
        {
            UIRoot parent = StaticObjects.UIRoot;
            if (tree == null || null == parent)
            {
                return null;
            }

            GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/HelpRequestIndicator.prefab");
            if (null == prefab)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(parent.gameObject, prefab);
            HelpRequestIndicator indicator = NGUITools.AddMissingComponent<HelpRequestIndicator>(go);
            indicator.Target = tree.gameObject;
            indicator.PositionOffset.y = tree.Data.Height / 2.0f;

            UserHelpRequestInfo help = null;
            if (User.Instance.ReceivedHelpRequests != null)
            {
                help = User.Instance.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Tree && x.HelpParamValue == objectId);
            }
            if (help != null)
            {
                indicator.SetHelper(help);
            }

            // the balloon's widget sizes the collider that takes the tap
            NGUITools.AddMissingComponent<UIWidget>(go);
            indicator.ClickCallback = () =>
            {
                if (tree != null && tree.isActiveAndEnabled)
                {
                    tree.StartCoroutine(tree.ReviveHelpedTree(null));
                }
            };

            UIHelper.ChangeFont(go);
            indicators.Add(indicator);
            return indicator;
        }

        /// <summary>
        /// Removes every balloon (the farm is drawn anew).
        /// </summary>
        public static void Clear()
        {
            foreach (HelpRequestIndicator indicator in indicators)
            {
                if (indicator != null)
                {
                    Destroy(indicator.gameObject);
                }
            }
            indicators.Clear();
        }

        private void SetHelper(UserHelpRequestInfo help)
        {
            this.HelperUserId = help.UserId;

            UserPartInfo info;
            string name = help.UserName;
            string profileUrl = string.Empty;
            bool isProvideUserInfo = false;
            if (User.Instance.UserInfo != null && !string.IsNullOrEmpty(help.UserId) && User.Instance.UserInfo.TryGetValue(help.UserId, out info))
            {
                name = info.Name;
                profileUrl = info.ProfileUrl;
                isProvideUserInfo = info.IsProvideUserInfo;
            }

            if (this.LabelName != null)
            {
                this.LabelName.text = name;
            }
            if (this.ProfileObject != null)
            {
                Profile.SetProfile(this, this.ProfileObject, profileUrl, help.UserId, isProvideUserInfo);
            }
            if (this.Icon != null)
            {
                this.Icon.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            indicators.Remove(this);
        }
    }
}
