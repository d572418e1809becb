/*
 * Fills a two-column panel that compares levels of one landmark facility. Init stores the data id
 * and calls GetLandmarkData, which loads the facility's constant data and every landmark row with
 * that id, sorted by level. FillLeft then shows the lowest level and FillRight shows the highest.
 * Each column shows the level, the green points (facility base plus landmark bonus), the time
 * reduction percent and the icon. If any of the data is missing, the owning MainUI is closed
 * instead. The OK and Cancel buttons forward to MainUI.
 */
using System.Collections.Generic;
using Melvator.Data;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class LandmarkInfoBuyContainerSlot : MonoBehaviour
    {
        public UISprite IconLeft;
        public UISprite IconRight;
        public UILabel LabelLevLeft;
        public UILabel LabelLevRight;
        public UILabel LabelTimeLeft;
        public UILabel LabelTimeRight;
        public UILabel LabelDP1Left;
        public UILabel LabelDP1Right;
        public UILabel LabelTitle;

        public Large.LandmarkInfoUI MainUI;

        /// <summary>
        /// The base Init never sets this; the derived exp slot stores the user's facility key here.
        /// </summary>
        protected string objectId;
        protected string dataId;
        protected FacilityData facilityData;
        /// <summary>
        /// After GetLandmarkData this list holds every landmark row for dataId, in ascending level
        /// order.
        /// </summary>
        protected List<LandmarkData> landmarkList;

        public virtual void Init(string Id)
        {
            dataId = Id;
            GetLandmarkData();

            // GetLandmarkData leaves facilityData null when the id has no facility entry, and the
            // list is empty when no landmark row matches; either case closes the panel.
            if (facilityData == null || landmarkList == null || landmarkList.Count <= 0)
            {
                UIManager.Instance.Close(MainUI, string.Empty);
                return;
            }

            // The title uses the lowest-level row, which is first after the sort.
            LabelTitle.text = L.Format("Landmark.Info.Title", landmarkList[0].Level, L.Facility(landmarkList[0].DataId));

            FillLeft(landmarkList[0]);
            // Example: rows for levels 1 to 5 put Lv. 1 on the left and Lv. 5 on the right; a
            // single row shows the same level in both columns.
            FillRight(landmarkList[landmarkList.Count - 1]);
        }

        protected void GetLandmarkData()
        {
            ConstData.Instance.Facility.TryGetValue(dataId, out facilityData);
            landmarkList = ConstData.Instance.Landmark.FindAll(t => t.DataId == dataId);
            if (landmarkList != null)
            {
                // Sorting by Level makes index 0 the minimum and the last index the maximum, which
                // Init and the derived slot rely on.
                landmarkList.Sort((lhs, rhs) => lhs.Level.CompareTo(rhs.Level));
            }
        }

        protected void FillLeft(LandmarkData data, float IconScale = 1.75f)
        {
            // The level label is optional on this prefab, so a null reference just skips the level
            // text.
            if (LabelLevLeft != null)
            {
                LabelLevLeft.text = string.Format("Lv. {0}", data.Level);
            }

            // Example: facility GreenPoint 10 plus landmark GreenPoint 5 shows "15".
            int greenPoint = facilityData.GreenPoint + data.GreenPoint;
            LabelDP1Left.text = string.Format("{0}", greenPoint);
            
            // The first IntParams entry is the facility's base reduction, or 0 when the list is
            // missing or empty; the landmark's Reduce is added to it, so 10 and 5 show "15%".
            int timeReduce = (facilityData.IntParams != null && facilityData.IntParams.Count >= 1) ? facilityData.IntParams[0] : 0;
            timeReduce += data.Reduce;
            LabelTimeLeft.text = string.Format("{0}%", timeReduce);

            UIHelper.SetDecoIcon(IconLeft, data.DataId, data.PrefabIdx, IconScale);
        }

        protected void FillRight(LandmarkData data, float IconScale = 1.75f)
        {
            if (LabelLevRight != null)
            {
                LabelLevRight.text = string.Format("Lv. {0}", data.Level);
            }

            // Same sums as FillLeft, written to the right-hand labels.
            int greenPoint = facilityData.GreenPoint + data.GreenPoint;
            LabelDP1Right.text = string.Format("{0}", greenPoint);

            int timeReduce = (facilityData.IntParams != null && facilityData.IntParams.Count >= 1) ? facilityData.IntParams[0] : 0;
            timeReduce += data.Reduce;
            LabelTimeRight.text = string.Format("{0}%", timeReduce);

            UIHelper.SetDecoIcon(IconRight, data.DataId, data.PrefabIdx, IconScale);
        }

        public void OnClickOk()
        {
            MainUI.OnBuy();
        }

        public void OnClickCancel()
        {
            MainUI.OnClose();
        }
    }
}
