/*
 * Holds inspector-assigned labels, objects and values for one cash shop row; it has no behaviour
 * of its own, so other code fills the labels and reads productId, index and amount.
 */
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.small;

namespace Melvator.UI.Slot
{
    public class CashShopSlot : MonoBehaviour
    {
        public UILabel labelName;
        public UILabel labelCount;
        public GameObject IconPrice;
        public UILabel labelPrice;
        public UILabel labelBonus;


        public GameObject cashGoods;
        public UILabel labelImpossible;
        public GameObject EventIcon;

        public string productId;

        public int index;

        public int amount;

        public GameObject CashShopEventPanel;

        public UILabel LabelBonusTicketCount;
    }
}
