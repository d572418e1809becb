using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Factory;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Picks the factory that a special decoration or landmark speeds up: lists the farm's factories, lets the player
    /// check one (or uncheck the current one) and applies the choice with FactorySetTimeReduceAction.
    /// </summary>
    public class FacilityTimeReduceSelectUI : UIBase
    {
        public UILabel LabelTimeReduce;
        public UIGrid Grid;
        public GameObject SlotPrefab;
        public UIScrollView ScrollView;
        public UIButton BtnOk;

        private string decoObjectId;
        private FacilityModel decoModel;
        private string appliedObjectId = string.Empty;
        private string selectedObjectId = string.Empty;

        private readonly List<Facility> factories = new List<Facility>();
        private readonly List<FacilityTimeReduceSlot> slots = new List<FacilityTimeReduceSlot>();

        private bool isSending = false;

        public void Init(string decoObjectId, FacilityModel decoModel, FacilityModel appliedFactoryModel, int timeReducePercent)
        {
            this.decoObjectId = decoObjectId;
            this.decoModel = decoModel;
            this.appliedObjectId = (decoModel != null && !string.IsNullOrEmpty(decoModel.TimeReduceFacilityObjectId) && appliedFactoryModel != null)
                ? decoModel.TimeReduceFacilityObjectId : string.Empty;
            this.selectedObjectId = this.appliedObjectId;

            LabelTimeReduce.text = L.Format("TimeReduce.1", timeReducePercent.ToString());

            factories.Clear();
            foreach (var pair in Farm.Farm.Instance.Terrain.Facilities)
            {
                Facility facility = pair.Value;
                if (facility == null || facility.Data == null || facility.Model == null || facility.Model.IsStored)
                {
                    continue;
                }

                if (facility.Data.Type != FacilityType.Factory || facility.Data.Track != FactoryTrackType.First)
                {
                    continue;
                }

                factories.Add(facility);
            }
            factories.Sort((x, y) => string.CompareOrdinal(x.DataId, y.DataId));

            for (int i = 0; i < factories.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
                obj.SetActive(true);

                slots.Add(obj.GetComponent<FacilityTimeReduceSlot>());
            }

            Refresh();
            StartCoroutine(UIHelper.RepositionList(Grid, ScrollView));
        }

        /// <summary>
        /// A factory slot was touched: check it, or uncheck it if it was the checked one.
        /// </summary>
        public void OnClickSlot(int index, string facilityObjectId, string facilityDataId)
        {
            if (index < 0 || index >= factories.Count || factories[index].ObjectId != facilityObjectId)
            {
                return;
            }

            selectedObjectId = (selectedObjectId == facilityObjectId) ? string.Empty : facilityObjectId;
            Refresh();
        }

        private void Refresh()
        {
            string decoDataId = decoModel != null ? decoModel.DataId : string.Empty;
            bool isDisabledSelect = User.Instance.IsVisiting;

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == null)
                {
                    continue;
                }

                Facility facility = factories[i];
                slots[i].SetInfo(this, i, decoObjectId, decoDataId, facility, isDisabledSelect, facility.ObjectId == selectedObjectId);
            }
        }

        public void OnOk()
        {
            if (isSending)
            {
                return;
            }

            if (selectedObjectId == appliedObjectId || string.IsNullOrEmpty(decoObjectId))
            {
                OnClose();
                return;
            }

            isSending = true;
            StartCoroutine(SetTimeReduceCoroutine());
        }

        private IEnumerator SetTimeReduceCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var action = new FactorySetTimeReduceAction(User.Instance.Context, decoObjectId, selectedObjectId) { GameObject = gameObject };
            yield return new ActionHelper<ResponseBase>(action).StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();

                var decoInfo = Melvator.UI.FloatingUI.FloatingUI.Instance.DecoInfo;
                if (decoInfo != null)
                {
                    decoInfo.Refresh();
                }

                OnClose();
                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                return false;
            });

            isSending = false;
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
