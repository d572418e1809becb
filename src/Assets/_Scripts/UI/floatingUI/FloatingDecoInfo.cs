/*
 * Shows a floating panel for a decoration with two parts. The green point (DP) block shows the
 * name and DP value. The special-decoration block shows the factory whose time this decoration
 * reduces, the reduction percent and a star rank. Show records the object and its landmark data,
 * then Refresh rebuilds both parts, each setting its container's visibility from the data before
 * filling it. The decoration and factory models found during the refresh are kept for the click
 * handlers. These handlers jump to that factory, open a popup to choose one, or open the landmark
 * level screens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator.Types;
using Melvator.Farm;

namespace Melvator.UI.FloatingUI
{
    public class FloatingDecoInfo : FloatingUIBase
    {
        public GameObject ContainerDP = null;

        public UILabel LabelDecoName = null;
        public UILabel LabelDP = null;
        public GameObject IconPlus = null;
        public GameObject IconMinus = null;

        public GameObject ContainerSpecialDeco = null;
        public UISprite IconFacility = null;
        public GameObject LabelEmpty = null;

        public UIGrid GridStar = null;
        public List<GameObject> Stars = null;

        public UILabel LabelTimeReduce = null;

        public GameObject Effect1 = null;
        public GameObject Effect2 = null;

        public UITable ContainerSpecialDecoTable = null;
        public GameObject IconLevelUp = null;

        string objectId = string.Empty;
        Data.FacilityData data = null;

        /// <summary>
        /// Show caches these so that Refresh can be called again without arguments.
        /// </summary>
        bool hasDPInfo;
        bool isSpecialDeco;
        int timeReducePercent;

        Melvator.Model.FacilityModel decoModel = null;
        Melvator.Model.FacilityModel appliedFactoryModel = null;
        /// <summary>
        /// Set in RefreshSpecialDecoInfo; OnClickSlotLeft uses it with decoModel to choose between
        /// jumping to the factory and opening the selection popup.
        /// </summary>
        bool isFacilityApplied = false;
        Melvator.Data.LandmarkData landmarkData = null;

        public void Show(GameObject obj, string objectId, Data.FacilityData data, bool isSpecialDeco, int timeReducePercent)
        {
            // 조형물 정보를 가져온다
            User.Instance.TryGetLandmarkData(objectId, out this.landmarkData);
            
            // This must follow the landmark lookup, since HasDP treats any landmark as having DP
            // info.
            hasDPInfo = HasDP(data);
            // Returns without showing or changing cached state when there is no object id. It does
            // the same when the decoration has no DP, is not special and is not a landmark.
            if (string.IsNullOrEmpty(objectId) || (hasDPInfo == false && isSpecialDeco == false && this.landmarkData == null))
            {
                return;
            }

            _posOffset.x = 0f;
            _posOffset.y = 0f;

            base.Show(obj);

            this.objectId = objectId;
            this.data = data;
            this.isSpecialDeco = isSpecialDeco;
            this.timeReducePercent = timeReducePercent;

            // 조형물 시간감소치
            if(this.landmarkData != null)
            {
                // The landmark's reduction is added to the percent passed in; e.g. 10 passed plus
                // a landmark Reduce of 5 shows 15.
                this.timeReducePercent += this.landmarkData.Reduce;
            }

            Refresh();
        }

        bool HasDP(Data.FacilityData data)
        {
            if(this.landmarkData != null)
            {
                return true;
            }
            
            // With no landmark, zero green points means there is no DP block.
            return data.GreenPoint != 0;
        }

        public void Refresh()
        {
            RefreshDPInfo();
            RefreshSpecialDecoInfo();
        }

        void RefreshDPInfo()
        {
            if (ContainerDP == null)
            {
                return;
            }

            ContainerDP.SetActive(hasDPInfo);

            if (hasDPInfo == false)
            {
                return;
            }

            if (LabelDecoName != null)
            {
                if(this.landmarkData != null)
                {
                    LabelDecoName.text = L.Format("Landmark.Info.Title", this.landmarkData.Level, L.Facility(this.landmarkData.DataId));
                }
                else
                {
                    LabelDecoName.text = L.Facility(data.Id);
                }
            }
            
            if (LabelDP != null && IconPlus != null && IconMinus != null)
            {
                int dp = data.GreenPoint;
                // The DP value appears only from a user level read from settings, which defaults
                // to 7. It also needs a non-zero value or a landmark.
                int showGreenPointContainerLevel = Melvator.Data.SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
                LabelDP.gameObject.SetActive(((int)Melvator.Farm.User.Instance.Info.Level >= showGreenPointContainerLevel) && (dp != 0 || this.landmarkData != null));
                LabelDP.text = dp.ToString();

                // Zero counts as positive, so it shows the plus icon.
                IconPlus.SetActive(dp >= 0);
                IconMinus.SetActive(dp < 0);
            }
        }

        void RefreshSpecialDecoInfo()
        {
            if (ContainerSpecialDeco == null)
            {
                return;
            }

            ContainerSpecialDeco.SetActive(false);

            // Only special decorations and landmarks get this block.
            if (isSpecialDeco == false && data.DecoType != DecoType.Landmark)
            {
                return;
            }

            decoModel = null;
            if (User.Instance.Facility.TryGetValue(objectId, out decoModel) == false)
            {
                return;
            }

            appliedFactoryModel = null;
            // If the decoration points at a factory that is not among the user's facilities, the
            // block stays hidden.
            if (string.IsNullOrEmpty(decoModel.TimeReduceFacilityObjectId) == false &&
                User.Instance.Facility.TryGetValue(decoModel.TimeReduceFacilityObjectId, out appliedFactoryModel) == false)
            {
                return;
            }

            ContainerSpecialDeco.SetActive(true);

            // An empty TimeReduceFacilityObjectId means no factory is applied. The icon is then
            // cleared, the empty label shows and both effects are off.
            isFacilityApplied = !string.IsNullOrEmpty(decoModel.TimeReduceFacilityObjectId);
            if (isFacilityApplied)
            {
                UIHelper.SetFacilityIcon(IconFacility, appliedFactoryModel.DataId, 0.52f);
            }
            else
            {
                IconFacility.spriteName = string.Empty;
                }
            LabelEmpty.SetActive(isFacilityApplied == false);

            Effect1.SetActive(isFacilityApplied);
            Effect2.SetActive(isFacilityApplied);

            if (ContainerSpecialDecoTable != null)
            {
                // 조형물 시간 감색치 표시
                if(IconLevelUp != null)
                {
                    IconLevelUp.SetActive(this.landmarkData != null);
                }

                ContainerSpecialDecoTable.Reposition();
            }

            LabelTimeReduce.text = L.Format("TimeReduce.1", timeReducePercent.ToString());

            if (Stars != null)
            {
                // Ranks above 3 wrap to lower star counts, so rank 5 shows 2 stars and rank 3
                // shows 3.
                int show = (int)data.Rank;
                if (show > 3)
                {
                    show -= 3;
                }

                for (int i = 0; i < Stars.Count; i++)
                {
                    Stars[i].gameObject.SetActive(i < show);
                }

                StartCoroutine(GridCoroutine(GridStar));
            }
        }

        IEnumerator GridCoroutine(UIGrid grid)
        {
            // Waits a frame so the star activations above take effect before the grid lays them
            // out.
            yield return null;
            grid.Reposition();

            yield return null;
        }

        public void OnClickSlotLeft()
        {           
            // Jumps to the applied factory only if it is placed on the terrain and has a Factory
            // component; otherwise it falls through to the selection popup.
            if (isFacilityApplied && Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(decoModel.TimeReduceFacilityObjectId))
            {
                Facility facility = Melvator.Farm.Farm.Instance.Terrain.Facilities[decoModel.TimeReduceFacilityObjectId];
                Factory factoryScript = facility.gameObject.GetComponent<Factory>();    
                if (factoryScript != null)
                {
                    // 시간 감축 공장으로 이동
                    Hide();
                    factoryScript.OnClickFromSRareDeco();
                    return;
                }
            }

            // 팝업 팝업 띄우고 공장 선택하게 해주고 끌 수 있도록 버튼도 제공
            OnShowSelectUI();
        }

        public void OnClickLevelUp()
        {
            if (this.landmarkData != null)
            {
                // Max level counts as reached when Exp is 0 or the landmark table has no row for
                // the next level. For example, level 3 with no level 4 row for the same DataId
                // opens the max-level screen.
                if(this.landmarkData.Exp == 0 || Melvator.Data.ConstData.Instance.Landmark.Find(t => t.DataId == this.landmarkData.DataId && t.Level == this.landmarkData.Level + 1) == null)
                {
                    // 최대레벨에 도달
                    Melvator.UI.small.LandmarkLevelMaxUI ui = 
                            UIManager.Instance.Open<Melvator.UI.small.LandmarkLevelMaxUI>();

                    if(ui != null)
                    {
                        ui.Init(objectId);
                    }
                    
                }
                else
                {
                    Melvator.UI.Large.LandmarkInfoUI ui =
                            UIManager.Instance.Open<Melvator.UI.Large.LandmarkInfoUI>();

                    if (ui != null)
                    {
                        ui.InitExp(objectId);
                    }
                }
            }
        }

        public void OnShowSelectUI()
        {
            // Passes the cached models and reduction percent, so it depends on an earlier refresh
            // of the special-decoration block.
            Melvator.UI.Large.FacilityTimeReduceSelectUI ui = UIManager.Instance.Open<Melvator.UI.Large.FacilityTimeReduceSelectUI>();

            if (ui != null)
            {
                ui.Init(objectId, 
                        this.decoModel, 
                        this.appliedFactoryModel, 
                        timeReducePercent);
            }
        }
    }
}
