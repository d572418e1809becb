/*
 * Holds only a reference to an item icon sprite and has no behaviour of its own.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.UI.Large;
using Melvator.Model;
using Melvator.Util;

namespace Melvator.UI.Slot {
	public class SpecialBonusSlot : MonoBehaviour {

        public UISprite iconItem;
	}
}
