/*
 * Shows one prize of a gacha theme inside GachaContentSlot. SetInfo draws the icon, ownership
 * mark, filled or hollow rarity stars, the Srare effect and a dimmed background for unowned items.
 * A click sends the stored index back to the parent, which looks the item up in its sorted list.
 */
namespace Melvator.UI.Slot
{
    using Melvator.Animation;
    using Melvator.Analytics;
    using Melvator.Data;
    using Melvator.Farm;
    using Melvator.GameAction.Gacha;
    using Melvator.GameEvent;
    using Melvator.UI;
    using Melvator.UI.Large;
    using Melvator.UI.small;
    using Melvator.UnityUtils;
    using System.Collections.Generic;
    using UnityEngine;

    public class GachaContentDecoSlot : MonoBehaviour
    {
        public UISprite Bg;
        public UISprite DecoIcon;
        public GameObject OwnIcon;
        public List<GameObject> Star;
        public List<GameObject> StarNoOwn;
        public GameObject Effect;
        private GachaContentSlot slot;
        private int index;

        public void OnClickSlot()
        {
            this.slot.OnClickSlot(this.index);
        }

        public void SetInfo(GachaContentSlot slot, int index, GachaItemData gachaItemData, bool isOwn, int rarityCount)
        {
            this.slot = slot;
            this.index = index;
            UIHelper.SetDecoIcon(this.DecoIcon, gachaItemData.DataId, 5f / 6f, false, false);
            this.OwnIcon.SetActive(isOwn);
            // Star and StarNoOwn are indexed together, so StarNoOwn needs at least as many entries
            // as Star. With rarityCount 2 and isOwn false, the first two StarNoOwn entries show
            // and every Star entry hides.
            for (int i = 0; i < this.Star.Count; i++)
            {
                this.Star[i].SetActive(isOwn && (i < rarityCount));
                this.StarNoOwn[i].SetActive(!isOwn && (i < rarityCount));
            }
            this.Effect.SetActive(gachaItemData.Rarity == Melvator.Types.RarityType.Srare);
            this.Bg.alpha = isOwn ? ((float) 1) : ((float) 0.4f);
        }
    }
}
