/*
 * Keeps a facility's speech-bubble indicator mirrored to match the facility's rotation. Start
 * takes the Facility component from the inherited Target and the UISprite from Icon, then applies
 * Flip. Flip can be called again later and does nothing until both components are found.
 */
using Melvator.Farm;
using Melvator.Util;
using User = Melvator.Farm.User;

namespace Melvator.UI.Screen {
    /// <summary>
    /// ストレージ拡張時の吹き出し
    /// </summary>
    public class ExpandStorageIndicator : FacilityIndicator {
        /// <summary> ファシリティ設定クラス </summary>
        private Facility facility;
        /// <summary> スプライト </summary>
        private UISprite sprite;

        void Start() {
            if (null != Target) {
                facility = Target.GetComponent<Facility>();
            }
            if (null != Icon) {
                sprite = Icon.GetComponent<UISprite>();
            }
            Flip();
        }

        /// <summary>
        /// ファシリティの回転状態にあわせてスプライトの反転設定を行う
        /// </summary>
        public void Flip() {
            if (null == sprite || null == facility) {
                return;
            }
            sprite.flip = facility.IsRotate ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
        }
    }
}
