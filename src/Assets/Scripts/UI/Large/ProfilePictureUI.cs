/*
 * Profile picture chooser with two tabs. "SNS" lists profile image URLs from the SDK's platform
 * info, and "Melvator" lists ids of Melvator items unlocked by facility and player level. Each
 * list is built on the first visit to its tab and then reused. ShowProfiles rebuilds the grid
 * slots from the list that matches currentTab. Closing runs the callback registered through
 * SetCallback.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper.SDKHelper;
using Melvator.Model;
using Melvator.UI.Slot;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class ProfilePictureUI : UIBase
    {
        #region public members
        public UIGrid Grid;
        public GameObject Slot;
        #endregion

        #region private members
        /// <summary>
        /// Run on close, through the back button or OnClose, when one has been set.
        /// </summary>
        private EventDelegate callback;
        private List<KeyValuePair<PlatformType, string>> snsProfileUrl;
        private List<string> melvatorId;
        /// <summary>
        /// Starts empty, so the first switch to either tab passes the same-tab check in OnToggle.
        /// </summary>
        private string currentTab = string.Empty;
        #endregion

        #region public methods
        public override void OnBackBtn()
        {
            this.OnClose();
        }

        public void OnClose()
        {
            if (callback != null)
            {
                callback.Execute();
            }

            UIManager.Instance.Close(this, string.Empty);
        }

        public void SetCallback(EventDelegate callback)
        {
            this.callback = callback;
        }

        void Start()
        {
            // Both Show methods read these lists, so Start must run before them.
            snsProfileUrl = new List<KeyValuePair<PlatformType, string>>();
            melvatorId = new List<string>();
        }

        public void OnToggle(GameObject tab)
        {
            if (!tab.GetComponent<UIToggle>().value || currentTab.Equals(tab.name)) return;

            currentTab = tab.name;
            switch (currentTab)
            {
                case "SNS":
                    ShowSNSList();
                break;

                case "Melvator":
                    ShowMelvatorList();
                break;
            }
        }

        /// <summary>
        /// Fetches only while the list is empty, keeping the order ENISH, FACEBOOK, TWITTER and
        /// skipping platforms absent from the response. On error the indicator is hidden, the grid
        /// is left as it was, and the empty list makes the next visit fetch again. An answer with
        /// none of the three platforms also leaves the list empty.
        /// </summary>
        public void ShowSNSList()
        {
            if (snsProfileUrl.Count <= 0)
            {
                UIManager.Instance.ShowIndicator();
                List<PlatformType> platformTypes = new List<PlatformType>() { PlatformType.ENISH, PlatformType.FACEBOOK, PlatformType.TWITTER };
                Melvator.Helper.SDKHelper.SDKHelper sdk = SDKFactory.GetSDK();
                sdk.GetPlatformInfo((Dictionary<PlatformType, SnsInfo> snsInfoList) =>
                {
                    for(int i = 0, count = platformTypes.Count; i < count; ++i)
                    {
                        if (snsInfoList.ContainsKey(platformTypes[i]))
                        {
                            snsProfileUrl.Add(new KeyValuePair<PlatformType, string>(platformTypes[i], snsInfoList[platformTypes[i]].ProfileUrl));
                        }
                    }

                    StartCoroutine(ShowProfiles());
                    UIManager.Instance.HideIndicator();
                },
                (Error error) =>
                {
                    UIManager.Instance.HideIndicator();
                });
            }
            else
            {
                StartCoroutine(ShowProfiles());
            }
        }

        /// <summary>
        /// The highest Melvator factory level starts at 1, so with no factory only items needing
        /// facility level 1 or less qualify. Example: factories at levels 2 and 4 give 4. Items
        /// must also be unlocked at or below the player's level. The list is built once per UI
        /// instance and reused on later visits.
        /// </summary>
        public void ShowMelvatorList()
        {
            if (melvatorId.Count <= 0)
            {
                int facilityMaxLevel = 1;
                foreach (KeyValuePair<string, FacilityModel> facility in Melvator.Farm.User.Instance.Facility)
                {
                    if (facility.Value.DataId.Equals(Define.MelvatorFactoryId))
                    {
                        facilityMaxLevel = Mathf.Max(facilityMaxLevel, facility.Value.Level);
                    }
                }

                List<ItemData> itemDatas = ConstData.Instance.Item.FindAll((ItemData x) => { return x.Type == Types.ItemType.Melvator &&
                                                                                                x.FacilityLevel <= facilityMaxLevel &&
                                                                                                x.UnlockLevel <= Farm.User.Instance.Info.Level; });
                foreach (ItemData item in itemDatas)
                {
                    melvatorId.Add(item.Id);
                }
            }

            StartCoroutine(ShowProfiles());
        }
        #endregion

        #region private methods
        /// <summary>
        /// Destroy only takes effect at the end of the frame, so the yield lets the old slots go
        /// before new ones are added and positioned. Each slot is cloned from the Slot template and
        /// activated. SNS slots get their platform and URL, and Melvator slots get DEFAULT and the
        /// item id.
        /// </summary>
        private IEnumerator ShowProfiles()
        {
            List<Transform> children = Grid.GetChildList();

            foreach(Transform child in children)
            {
                Destroy(child.gameObject);
            }

            yield return null;
            int count = currentTab.Equals("SNS") ? snsProfileUrl.Count : melvatorId.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject prefab = NGUITools.AddChild(Grid.gameObject, this.Slot);
                prefab.SetActive(true);
                ProfilePictureSlot slot = prefab.GetComponent<ProfilePictureSlot>();

                if (currentTab.Equals("SNS")) {
                    slot.Init(this, snsProfileUrl[i].Key, snsProfileUrl[i].Value);
                } else {
                    slot.Init(this, PlatformType.DEFAULT, melvatorId[i]);
                }
            }

            Grid.Reposition();
            yield return null;
        }
        #endregion
    }
}
