/*
 * Holds references to one happy-seconds list row's widgets and has no logic of its own.
 */
using UnityEngine;

namespace Melvator.UI.Slot {
    public class HappySecondsListSlot : ScrollListItem {
        public UISprite profile;
        public UILabel labelLevel;
        public UILabel labelName;
        public UILabel labelTimes;
    }
}
