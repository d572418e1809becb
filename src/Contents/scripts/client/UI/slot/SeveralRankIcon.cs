/*
 * Acts as a switch over a set of child icons, one per ranking type. Only the child whose name
 * equals the enum name of the SeveralRankType stays active. The showBg flag picks a full-strength
 * look with a background or a half-transparent look without one.
 */
using UnityEngine;
using Melvator.Types;

namespace Melvator.UI.Slot {

    public class SeveralRankIcon : MonoBehaviour {

        public void SetType(SeveralRankType type, bool showBg = false) {
            for (int i = 0; i < this.transform.childCount; ++i) {
                var child = this.transform.GetChild(i);
                // Children are matched by exact name, so each child's name must equal an enum
                // member name.
                child.gameObject.SetActive(child.name.Equals(type.ToString()));
                var sprite = child.GetComponent<UISprite>();
                if(sprite != null) {
                    // The alpha and "Bg" settings are applied to every child, including hidden
                    // ones.
                    sprite.alpha = showBg ? 1.0f : 0.5f;
                }
                var bg = child.Find("Bg");
                if (null != bg) {
                    bg.gameObject.SetActive(showBg);
                }
            }
        }
    }
}
