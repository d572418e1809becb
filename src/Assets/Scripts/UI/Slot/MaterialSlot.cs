/*
 * Shows one material requirement. It shows the item icon and a current/need count, colored red
 * when short and green when enough. It also shows the cash cost of buying the shortfall, and
 * switches between an "ok" and a "buy" marker. At max level it shows the count with "/-" and hides
 * both markers.
 */
using Melvator.Data;
using Melvator.Struct;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class MaterialSlot : MonoBehaviour
    {
        public UISprite bg;
        public UISprite icon;
        public UILabel labelCount;
        public GameObject ok;
        public GameObject buy;
        public UIButton btnBuy;
        public UILabel labelCash;
        /// <summary>
        /// Set by Init only when the id is in the item table; otherwise it keeps its last value.
        /// </summary>
        public int cashPrice;

        public void Init(string itemId, int current, int need, bool isMaxLevel = false)
        {
            UIHelper.SetItemIcon(icon, itemId);

            if (ConstData.Instance.Item.ContainsKey(itemId))
            {
                if (isMaxLevel)
                {
                    // The bracketed color tags color the current count and the rest of the text
                    // differently; at max level there is no target, so "-" replaces it.
                    labelCount.text = string.Format("[50BB2FFF]{0}[59382BFF]/-", current);
                    ok.SetActive(false);
                    buy.SetActive(false);
                    return;
                }

                if (current < need)
                {
                    // Short materials dim the background to alpha 102 of 255 (about 40%) and the
                    // icon to 127 (about 50%).
                    bg.color = new Color32(255, 255, 255, 102);
                    icon.color = new Color32(255, 255, 255, 127);
                    labelCount.text = string.Format("[FD0000FF]{0}[59382BFF]/{1}", current, need);
                }
                else
                {
                    bg.color = new Color32(255, 255, 255, 255);
                    icon.color = new Color32(255, 255, 255, 255);
                    labelCount.text = string.Format("[50BB2FFF]{0}[59382BFF]/{1}", current, need);
                }

                ItemData item = ConstData.Instance.Item[itemId];
                // Example: InstantCash 3 with need 10 and current 4 gives a cash price of 18.
                cashPrice = item.InstantCash * (need - current);
                labelCash.text = cashPrice.ToString();
            }

            // The markers are set even when the item id is missing from the table; then only the
            // icon and these two markers change.
            ok.SetActive(current >= need);
            buy.SetActive(current < need);
        }
    }
}
