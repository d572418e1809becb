/*
 * Explains green points for a pair of objects: a deco given by DecoId and a facility given by
 * FacilityId, both of which must be set before Start runs. Start closes the screen if either id is
 * absent from the facility table or has a GreenPoint of zero. Otherwise it shows each object's
 * icon, name and point amount, along with the player's total, used and remaining points. The two
 * move buttons open the matching shop and close every open UI; they are hidden and do nothing
 * while User.Instance.IsVisiting is set.
 */
using UnityEngine;
using Melvator.Farm;

namespace Melvator.UI.Large
{
    using Data;
    using Screen;

    public class DPGreenPointInfoUI : UIBase
    {
        public GameObject BtnMoveLeft;
        public GameObject BtnMoveRight;

        public UISprite IconDeco;
        public UILabel LabelDecoDP1;
        public UILabel LabelDecoName;
        public UILabel LabelDecoDesc;

        public UISprite IconFacility;
        public UILabel LabelFacilityDP1;
        public UILabel LabelFacilityName;
        public UILabel LabelFacilityDesc;

        public UILabel LabelTotalDP1;
        public UILabel LabelUsingDP1;
        public UILabel LabelRemainDP1;

        public string DecoId;
        public string FacilityId;

        #region UI Control

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        #endregion

        #region Unity Method

        void Start()
        {
            FacilityData deco;
            FacilityData facility;
            if (!ConstData.Instance.Facility.TryGetValue(DecoId, out deco) ||
                !ConstData.Instance.Facility.TryGetValue(FacilityId, out facility) ||
                deco.GreenPoint == 0 || facility.GreenPoint == 0)
            {
                Close();
                return;
            }

            if (BtnMoveLeft != null)
            {
                BtnMoveLeft.SetActive(!User.Instance.IsVisiting);
            }
            if (BtnMoveRight != null)
            {
                BtnMoveRight.SetActive(!User.Instance.IsVisiting);
            }

            UIHelper.SetDecoIcon(IconDeco, DecoId, 0.8f, false);
            // The sign is dropped for display, and the direction comes from the wording instead:
            // the deco uses the "Text.DP1.Incr" text and the facility uses "Text.DP1.Decr". For
            // example, a GreenPoint of -3 shows as 3.
            int decoDP1 = Mathf.Abs(deco.GreenPoint);
            LabelDecoDP1.text = decoDP1.ToString();
            LabelDecoName.text = L.Facility(DecoId);
            LabelDecoDesc.text = L.Format("Text.DP1.Incr", decoDP1);

            UIHelper.SetFacilityIcon(IconFacility, FacilityId, 0.8f);
            int fcDP1 = Mathf.Abs(facility.GreenPoint);
            LabelFacilityDP1.text = fcDP1.ToString();
            LabelFacilityName.text = L.Facility(FacilityId);
            LabelFacilityDesc.text = L.Format("Text.DP1.Decr", fcDP1);

            int total, using1;
            // GetDP fills the total and the amount in use, and the remainder is their difference.
            // For example, a total of 10 with 12 in use gives -2.
            User.Instance.GetDP(out total, out using1);

            LabelTotalDP1.text = total.ToString();
            LabelUsingDP1.text = using1.ToString();

            int remain = total - using1;
            // One color string is used for a remainder of zero or more and another for a negative
            // one, and both are passed into the "DP1.Remain" format together with the number.
            string positiveColor = (remain >= 0) ? "008506FF" : "E20000FF";
            LabelRemainDP1.text = L.Format("DP1.Remain", positiveColor, remain);
        }
        
        #endregion

        #region Click Event

        public void OnMove()
        {
            if (User.Instance.IsVisiting)
                return;

            // The shop is taken from the first SalesInformation entry whose ObjectId matches the
            // deco. If there is no match, no shop is opened but all UIs are still closed.
            SalesInformationData saleDataDeco = ConstData.Instance.SalesInformation.Find(x => (x.ObjectId == DecoId));
            if (saleDataDeco != null)
            {
                FarmUI.Instance.bottom.ShowShop(saleDataDeco.ShopType);
            }
            UIManager.Instance.CloseAll();
        }

        public void OnMoveBuy()
        {
            if (User.Instance.IsVisiting)
                return;

            // Same as OnMove, but looks up the shop for the facility id.
            SalesInformationData saleDataFacility = ConstData.Instance.SalesInformation.Find(x => (x.ObjectId == FacilityId));
            if (saleDataFacility != null)
            {
                FarmUI.Instance.bottom.ShowShop(saleDataFacility.ShopType);
            }
            UIManager.Instance.CloseAll();
        }

        #endregion
    }
}
