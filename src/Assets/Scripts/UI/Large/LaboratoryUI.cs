using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    /// <summary>
    /// The laboratory: lists the player's factories that the laboratory can upgrade, each in a LaboratoryFacilitySlot
    /// showing its level, effects and next upgrade cost (its upgrade button opens LaboratoryUpgradeUI).
    /// </summary>
    public class LaboratoryUI : UIBase
    {
        public UILabel LabelTitle;
        public UIGrid Grid;
        public GameObject SlotPrefab;
        public UIScrollView ScrollView;

        void Start()
        {
            LabelTitle.text = L.Facility(Define.LaboratoryId);

            List<string> dataIds = new List<string>();
            foreach (var pair in ConstData.Instance.FacilityUpgradeCost)
            {
                string dataId = pair.Value.DataId;
                if (string.IsNullOrEmpty(dataId) || dataIds.Contains(dataId) || dataId == Define.FishFarmId)
                {
                    continue;
                }

                FacilityData data;
                if (!ConstData.Instance.Facility.TryGetValue(dataId, out data) || data.Type != FacilityType.Factory)
                {
                    continue;
                }

                dataIds.Add(dataId);
            }
            dataIds.Sort(string.CompareOrdinal);

            List<FacilityModel> facilities = new List<FacilityModel>();
            foreach (string dataId in dataIds)
            {
                string objectId = User.Instance.GetFacilityObjectId(dataId);
                FacilityModel model;
                if (objectId == null || !User.Instance.Facility.TryGetValue(objectId, out model))
                {
                    continue;
                }

                facilities.Add(model);
            }

            for (int i = 0; i < facilities.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
                obj.SetActive(true);

                LaboratoryFacilitySlot slot = obj.GetComponent<LaboratoryFacilitySlot>();
                if (slot != null)
                {
                    slot.Init(i, facilities[i], null, null);
                }
            }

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
