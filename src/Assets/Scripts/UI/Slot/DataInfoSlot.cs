/*
 * Displays one item or decoration choice with an icon, a count, a selection marker and an optional
 * star rank. ObjectType has to be set before DataId, since the DataId setter uses it to choose the
 * icon loader and ignores the value for any other type. Selected reads and writes the marker's
 * active state, and DecoRank turns a rank into a number of visible stars.
 */
using System.Collections.Generic;

using UnityEngine;

using Melvator.Struct;
using Melvator.UI.small;
using Melvator.Types;

namespace Melvator.UI.Slot
{
    public class DataInfoSlot : ScrollListItem
    {
        public UISprite selected;
        public UISprite icon;
        public UIButton btn;
        public UILabel labelCount;
        public UIGrid GridStar;

        public List<GameObject> Star;

        private string dataId;

        public int SlotIdx;

        public bool Selected
        {
            get
            {
                return this.selected.gameObject.activeSelf;
            }
            set
            {
                this.selected.gameObject.SetActive(value);
            }
        }

        public ItemGiftType ItemGiftType { get; set; }

        public ObjectType ObjectType { get; set; }

        public string DataId
        {
            get
            {
                return this.dataId;
            }
            set
            {
                // The icon's sprite name is copied to the button's normal sprite so the button
                // shows the icon. For other object types, dataId and the icon are left unchanged.
                if (ObjectType == ObjectType.Item)
                {
                    this.dataId = value;
                    UIHelper.SetItemIcon(this.icon, this.dataId, 0.5f);
                    this.btn.normalSprite = this.icon.spriteName;
                }
                else if (ObjectType == ObjectType.Deco)
                {
                    this.dataId = value;
                    UIHelper.SetDecoIcon(this.icon, this.dataId, 0.74999994f);
                    this.btn.normalSprite = this.icon.spriteName;
                }
            }
        }

        public int Count
        {
            set
            {
                labelCount.text = value.ToString();
            }
        }

        /// <summary>
        /// Ranks 1 to 3 and any unlisted value give 0 stars, 4 gives 1, 5 gives 2 and 6 gives 3.
        /// The first decoRank entries of Star are shown, null entries are skipped, and the grid is
        /// then re-laid out; rank 5 shows Star[0] and Star[1].
        /// </summary>
        public int DecoRank
        {
            set
            {
                // Without a star grid the setter does nothing.
                if (null == GridStar)
                {
                    return;
                }

                int decoRank = 0;
                switch (value)
                {
                    case 1:
                    case 2:
                    case 3:
                        {
                            decoRank = 0;
                        }
                        break;
                    case 4:
                        {
                            decoRank = 1;
                        }
                        break;
                    case 5:
                        {
                            decoRank = 2;
                        }
                        break;
                    case 6:
                        {
                            decoRank = 3;
                        }
                        break;
                    default:
                        {
                            decoRank = 0;
                        }
                        break;
                }

                for (int i = 0; i < Star.Count; ++i)
                {
                    if (null == Star[i])
                    {
                        continue;
                    }

                    Star[i].SetActive(decoRank > i);
                }

                GridStar.Reposition();
            }
        }
    }
}
