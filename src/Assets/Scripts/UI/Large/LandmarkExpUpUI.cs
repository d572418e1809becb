using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Picks the stored landmarks (of the same kind) to feed to a landmark: each LandmarkExpUpSlot toggles its
    /// landmark with OnSelect; the screen shows the exp the choice gives and OK hands it to LandmarkInfoUI.
    /// </summary>
    public class LandmarkExpUpUI : UIBase
    {
        public UIGrid Grid;
        public GameObject SlotPrefab;
        public UIScrollView ScrollView;
        public GameObject LabelEmpty;
        public UILabel LabelExp;
        public UIProgressBar ProgressExp;
        public UIButton BtnOk;

        /// <summary>
        /// Exp that one fed landmark gives (the server counts the fed landmarks).
        /// </summary>
        private const int ExpPerLandmark = 1;

        private LandmarkInfoUI mainUI;
        private string objectId;
        private FacilityModel model;
        private LandmarkData landmarkData;
        private readonly List<string> candidates = new List<string>();
        private readonly List<string> selectedIds = new List<string>();

        public void Init(LandmarkInfoUI mainUI, string objectId)
        {
            this.mainUI = mainUI;
            this.objectId = objectId;

            if (!User.Instance.Facility.TryGetValue(objectId, out model) || !User.Instance.TryGetLandmarkData(model, out landmarkData))
            {
                OnClose();
                return;
            }

            candidates.Clear();
            foreach (var pair in User.Instance.Facility)
            {
                FacilityModel candidate = pair.Value;
                if (pair.Key == objectId || candidate == null || !candidate.IsStored || candidate.DataId != model.DataId)
                {
                    continue;
                }

                candidates.Add(pair.Key);
            }
            candidates.Sort(string.CompareOrdinal);

            foreach (string candidateId in candidates)
            {
                GameObject obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
                obj.SetActive(true);

                LandmarkExpUpSlot slot = obj.GetComponent<LandmarkExpUpSlot>();
                if (slot == null)
                {
                    continue;
                }

                slot.MainUI = this;
                slot.Id = candidateId;

                LandmarkData candidateData;
                int prefabIdx = User.Instance.TryGetLandmarkData(User.Instance.Facility[candidateId], out candidateData) ? candidateData.PrefabIdx : landmarkData.PrefabIdx;
                UIHelper.SetDecoIcon(slot.IconDeco, model.DataId, prefabIdx, 0.8f);
                slot.IconCheck.gameObject.SetActive(false);
            }

            LabelEmpty.SetActive(candidates.Count == 0);
            Refresh();
            StartCoroutine(UIHelper.RepositionList(Grid, ScrollView));
        }

        /// <summary>
        /// Toggles the landmark id; true if it is now selected.
        /// </summary>
        public bool OnSelect(string id)
        {
            if (string.IsNullOrEmpty(id) || !candidates.Contains(id))
            {
                return false;
            }

            bool isSelected;
            if (selectedIds.Contains(id))
            {
                selectedIds.Remove(id);
                isSelected = false;
            }
            else
            {
                selectedIds.Add(id);
                isSelected = true;
            }

            Refresh();
            return isSelected;
        }

        private int EarnedExp
        {
            get { return selectedIds.Count * ExpPerLandmark; }
        }

        private void Refresh()
        {
            int needExp = landmarkData != null ? landmarkData.Exp : 0;
            int exp = (model != null ? model.Exp : 0) + EarnedExp;

            LabelExp.text = needExp > 0 ? string.Format("{0}/{1} (+{2})", exp, needExp, EarnedExp) : string.Format("+{0}", EarnedExp);
            ProgressExp.value = needExp > 0 ? Mathf.Clamp01((float)exp / needExp) : 1f;
            BtnOk.isEnabled = selectedIds.Count > 0;
        }

        public void OnOk()
        {
            if (selectedIds.Count <= 0)
            {
                return;
            }

            List<string> ids = new List<string>(selectedIds);
            int earnedExp = EarnedExp;

            UIManager.Instance.Close(this);

            if (mainUI != null)
            {
                mainUI.ExpUp(ids, earnedExp);
            }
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
