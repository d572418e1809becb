/*
 * Shows a facility about to be placed and whether there is enough free DP for it, with a button to
 * jump to the shop. Init looks up the facility and shows its icon and name in the slot for its
 * type, Melvator or Factory. For a facility with negative GreenPoint it compares that cost with
 * the free DP in StaticObjects. OnShop opens the shop tab Init chose and closes every UI.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Types;
using Melvator.Util;
using Melvator.UI.Screen;

namespace Melvator.UI.small
{
    public class DPConfirmUI : UIBase
    {
        public UISprite IconFacility;
        public UILabel LabelNameFacility;

        public UISprite IconMelvator;
        public UILabel LabelNameMelvator;
        
        public GameObject IconDP;
        public UILabel LabelDPLack;
        public GameObject LabelDPDone;

        private ShopType shopType;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Init(string dataId)
        {
            FacilityData facilityData;
            // An unknown id closes the popup.
            if (!ConstData.Instance.Facility.TryGetValue(dataId, out facilityData))
            {
                OnClose();
                return;
            }

            // Default tab; switched to Deco only when DP is short.
            shopType = ShopType.UseDeco;

            if (facilityData.Type == FacilityType.Melvator)
            {
                IconMelvator.gameObject.SetActive(true);
                UIHelper.SetFacilityIcon(IconMelvator, dataId, 0.666f);
                LabelNameMelvator.text = L.Facility(dataId);
            }
            else if (facilityData.Type == FacilityType.Factory)
            {
                IconFacility.gameObject.SetActive(true);
                UIHelper.SetFacilityIcon(IconFacility, dataId);
                LabelNameFacility.text = L.Facility(dataId);
            }

            StaticObjects so = StaticObjects.Instance;

            // A negative GreenPoint is a DP cost; zero or positive hides the DP row.
            IconDP.SetActive(facilityData.GreenPoint < 0);
            if (facilityData.GreenPoint < 0)
            {
                int point = -facilityData.GreenPoint;
                int now = so.UsingDP;
                int max = so.TotalDP;
                // Example: GreenPoint -5, UsingDP 18, TotalDP 20 leaves 2 free; 2 < 5 is a lack,
                // so the label shows 3 and the shop tab becomes Deco.
                bool isLack = (max - now) < point;
                LabelDPDone.SetActive(!isLack);
                LabelDPLack.gameObject.SetActive(isLack);
                if (isLack)
                {
                    LabelDPLack.text = (point - (max - now)).ToString();
                    shopType = ShopType.Deco;
                }
            }
        }

        public void OnShop()
        {
            FarmUI.Instance.bottom.ShowShop(shopType);
            UIManager.Instance.CloseAll();
        }
    }
}
