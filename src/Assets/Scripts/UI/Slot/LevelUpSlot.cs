/*
 * Holds inspector references for one level-up reward entry: a new marker, an item icon and a count
 * label.
 */
using Melvator.Data;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class LevelUpSlot : MonoBehaviour
    {
        public GameObject iconNew;
        public UISprite iconItem;
        public UILabel labelCount;
    }
}
