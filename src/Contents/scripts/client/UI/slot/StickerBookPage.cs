/*
 * A book page that exposes the sticker slots placed on it.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Model;
using Melvator.UI.Large;

namespace Melvator.UI.Slot {
    public class StickerBookPage : UIBookPage {

        public List<StickerSlot> StickerList;
    }
}
