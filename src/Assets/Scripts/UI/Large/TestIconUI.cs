using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Types;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Developer screen (cheat menu) that lays out the icon of every decoration, one per landmark level, labelled
    /// with its data id; a decoration without an icon shows the "red1" marker instead.
    /// </summary>
    public class TestIconUI : UIBase
    {
        public UIGrid Grid;
        public GameObject SlotPrefab;
        public UIScrollView ScrollView;

        IEnumerator Start()
        {
            List<string> decoIds = new List<string>();
            foreach (var pair in ConstData.Instance.Facility)
            {
                if (pair.Value.Type == FacilityType.Deco)
                {
                    decoIds.Add(pair.Key);
                }
            }
            decoIds.Sort(string.CompareOrdinal);

            foreach (string decoId in decoIds)
            {
                List<LandmarkData> levels = ConstData.Instance.Landmark.FindAll(x => x.DataId == decoId);
                if (levels == null || levels.Count <= 0)
                {
                    AddIcon(decoId, -1, decoId);
                    continue;
                }

                levels.Sort((x, y) => x.Level.CompareTo(y.Level));
                foreach (LandmarkData level in levels)
                {
                    AddIcon(decoId, level.PrefabIdx, string.Format("{0} Lv.{1}", decoId, level.Level));
                }
            }

            yield return null;
            Grid.Reposition();

            yield return null;
            ScrollView.ResetPosition();
        }

        private void AddIcon(string decoId, int prefabIdx, string text)
        {
            GameObject obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
            obj.SetActive(true);

            UISprite icon = obj.GetComponentInChildren<UISprite>();
            if (icon != null)
            {
                bool found = prefabIdx < 0 ? UIHelper.SetDecoIcon(icon, decoId, 1f) : UIHelper.SetDecoIcon(icon, decoId, prefabIdx, 1f);
                if (!found)
                {
                    UIHelper.SetItemIcon(icon, "red1", 0.6f);
                }
            }

            UILabel label = obj.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = text;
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
