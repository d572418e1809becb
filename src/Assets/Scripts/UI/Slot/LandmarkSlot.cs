/*
 * Displays one landmark or decoration entry in a list. SetSlot stores the row and the icon scale,
 * then finds the facility's constant data. It sets how many star sprites are visible, then calls
 * SetDesc to fill the name, icon, time reduction, level and green points. If no facility entry
 * exists, SetSlot returns before changing any widget.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class LandmarkSlot : MonoBehaviour
    {
        public UILabel LabelName;
        public UISprite Icon;
        public UILabel LabelSkill;
        public UILabel LabelLevel;
        public UILabel LabelDP1;

        public UISprite[] Stars;
        public UIGrid GridStar;

        protected FacilityData facilityData;
        protected LandmarkData landmarkData;
        /// <summary>
        /// Kept so SetDesc can apply the scale given to SetSlot.
        /// </summary>
        protected float iconScale;

        public void SetSlot(LandmarkData landmarkData, float iconScale = 1.4f)
        {
            this.landmarkData = landmarkData;
            this.iconScale = iconScale;

            if (!ConstData.Instance.Facility.TryGetValue(landmarkData.DataId, out facilityData))
            {
                return;
            }

            if (facilityData == null || this.landmarkData == null)
            {
                return;
            }

            if (landmarkData == null)
            {
                return;
            }

            if (GridStar != null && Stars != null)
            {
                int starCount;
                // Landmarks always show 3 stars. Other decorations use Rank mod 3, with 0 mapped
                // to 3, so ranks 1, 2, 3, 4 and 5 give 1, 2, 3, 1 and 2 stars.
                if (facilityData.DecoType == DecoType.Landmark)
                {
                    starCount = 3;
                }
                else
                {
                    starCount = (int)facilityData.Rank % 3;
                    if (starCount == 0)
                    {
                        starCount = 3;
                    }
                }

                for (int i = 0; i < Stars.Length; i++)
                {
                    // Null entries in the star array are skipped rather than counted.
                    if (Stars[i] == null)
                    {
                        continue;
                    }
                    Stars[i].gameObject.SetActive(i < starCount);
                }
                // Hidden stars leave gaps, so the grid is laid out again to pack the visible ones.
                GridStar.Reposition();
            }

            SetDesc();
        }        

        protected void SetDesc()
        {
            if (LabelName != null)
            {
                LabelName.text = L.Facility(landmarkData.DataId);
            }

            UIHelper.SetDecoIcon(Icon, landmarkData.DataId, landmarkData.PrefabIdx, iconScale);

            int timeReduce = landmarkData.Reduce;
            // This is the same sum as in the info panels: the landmark's own Reduce plus the
            // facility's first IntParams value, or 0 when that list is missing or empty.
            timeReduce += (facilityData.IntParams != null && facilityData.IntParams.Count >= 1) ? facilityData.IntParams[0] : 0;
            LabelSkill.text = L.Format("TimeReduce.1", timeReduce);

            LabelLevel.text = string.Format("Lv. {0}", landmarkData.Level);

            int greenPoint = facilityData.GreenPoint + landmarkData.GreenPoint;
            // The green point label is shown only once the player's level reaches the
            // "ShowGreenPointContainerLevel" setting, which defaults to 7. Its text is set either
            // way.
            int showGreenLevel = Data.SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
            LabelDP1.gameObject.SetActive(User.Instance.Info.Level >= showGreenLevel);
            LabelDP1.text = greenPoint.ToString();
        }
    }
}
