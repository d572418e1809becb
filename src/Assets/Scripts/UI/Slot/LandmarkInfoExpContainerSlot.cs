/*
 * Variant of the buy panel for a landmark the user already owns. Init takes a user facility key,
 * looks up its model in User.Instance.Facility and reuses GetLandmarkData with the model's DataId.
 * It compares the row for the current level (left) with the row for the next level (right), then
 * shows experience progress. If the model or either row is missing, MainUI is closed, so a
 * landmark with no next level never reaches the fill steps.
 */
using Melvator.Farm;
using Melvator.Model;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class LandmarkInfoExpContainerSlot : LandmarkInfoBuyContainerSlot
    {
        public UILabel LabelExp;
        public UISprite IconBottom;
        public UIProgressBar ProgressExp;

        private Data.LandmarkData curData;
        private Data.LandmarkData nextData;
        private FacilityModel model;

        public override void Init(string Id)
        {
            objectId = Id;

            if (!User.Instance.Facility.TryGetValue(objectId, out model))
            {
                UIManager.Instance.Close(MainUI, string.Empty);
                return;
            }

            dataId = model.DataId;
            GetLandmarkData();

            // Both rows are matched by exact level. Example: model level 3 needs rows for levels 3
            // and 4.
            curData = landmarkList.Find(t => t.Level == model.Level);
            nextData = landmarkList.Find(t => t.Level == model.Level + 1);

            if (curData == null || nextData == null)
            {
                UIManager.Instance.Close(MainUI, string.Empty);
                return;
            }

            LabelTitle.text = L.Format("Landmark.Info.Title", model.Level, L.Facility(model.DataId));

            FillLeft(curData);
            FillRight(nextData);
            FillProgress();
        }

        private void FillProgress()
        {
            UIHelper.SetDecoIcon(IconBottom, curData.DataId, curData.PrefabIdx, 0.75f);
            
            // An Exp of 0 would divide by zero, so it shows a full bar with no text.
            if (curData.Exp == 0 || nextData == null)
            {
                ProgressExp.value = 1.0f;
                LabelExp.text = string.Empty;
            }
            else
            {
                // Example: model.Exp 30 with curData.Exp 120 gives a bar value of 0.25 and the
                // text "30/120".
                ProgressExp.value = (float)model.Exp / curData.Exp;
                LabelExp.text = string.Format("{0}/{1}", model.Exp, curData.Exp);
            }
        }
    }
}
