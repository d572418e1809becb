/*
 * Shows a landmark's experience before and after a gain, then returns the player to the landmark
 * info screen. Init looks up the facility model and its landmark data by object id, and if either
 * lookup fails it closes at once. Closing always reopens the info screen for the same object id.
 */
using System;
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class LandmarkExpUpResultUI : UIBase
    {
        public UISprite IconDeco;
        public UILabel LabelLeftExp;
        public UILabel LabelRightExp;

        FacilityModel model;
        LandmarkData landmarkData;
        string objectId;

        public void Init(string objectId, int oldExp)
        {
            this.objectId = objectId;

            if (!User.Instance.Facility.TryGetValue(objectId, out model) || !User.Instance.TryGetLandmarkData(model, out landmarkData))
            {
                OnClose();
                return;
            }

            // The left label shows the old value passed in by the caller, and the right label
            // shows the model's Exp as it is when Init runs.
            LabelLeftExp.text = String.Format("{0}", oldExp);
            LabelRightExp.text = String.Format("{0}", model.Exp);

            UIHelper.SetDecoIcon(IconDeco, landmarkData.DataId, landmarkData.PrefabIdx, 1.5f);
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            // This popup closes before the info screen opens, so the back button and both failure
            // paths in Init all end on that screen.
            UIManager.Instance.Close(this);

            var infoUi = UIManager.Instance.Open<Large.LandmarkInfoUI>();
            if (infoUi != null)
            {
                infoUi.InitExp(this.objectId);
            }
        }
    }
}
