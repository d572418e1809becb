/*
 * Keeps a speech bubble pinned near a 3D target on screen and forwards clicks on it to a callback.
 * Update follows the target every frame and destroys the bubble once the target is gone or
 * inactive. Only the first callback assignment adds a click collider.
 */
using Melvator.Farm;
using Melvator.UnityUtils;
using Melvator.Util;
using User = Melvator.Farm.User;

using UnityEngine;

namespace Melvator.UI.Screen {
    /// <summary>
    /// 吹き出しを制御するクラスです。
    /// </summary>
    public class FacilityIndicator : MonoBehaviour {
        /// <summary>
        /// コールバックに用いるデリゲート型です。
        /// </summary>
        public delegate void CallbackDelegate ();
        
        /// <summary>refをインスペクタからぶっこむ。/// </summary>
        public GameObject Target;

        /// <summary>refをインスペクタからぶっこむ。/// </summary>
        public GameObject Icon;

        /// <summary>/
        /// 表示のオフセット
        /// </summary>
        public Vector3 PositionOffset = Vector3.zero;
        
        private CallbackDelegate clickCallback;
        public CallbackDelegate ClickCallback {
            set {
                // Only the first assignment adds a BoxCollider and sizes it to the widget; later
                // assignments just replace the callback.
                if (null == clickCallback) {
                    // NOTE: OnClick がよばれるように BoxCollider を付ける
                    NGUITools.AddMissingComponent<BoxCollider>(gameObject);

                    // BoxCollider で吹き出しのサイズを指定しているので
                    // サイズを調整
                    UIWidget widget = GetComponent<UIWidget>();
                    widget.ResizeCollider();
                }

                clickCallback = value;
            }
        }

        public void Update() {
            // The bubble exists only as long as its target is set and active.
            if (null == Target || !Target.activeSelf) {
                Destroy(gameObject);
                return;
            }

            if (null == MainCamera.Instance) {
              return;
            }

            // 表示の位置は右上、3D世界で右上にあるアイコンに繋ぐのは無理なので、
            // 近辺へ行く。
            Vector3 worldPosition = Target.transform.position + PositionOffset;
            // The offset is added in world space before the point is projected into UI
            // coordinates.
            worldPosition = MainCamera.Instance.WorldToUIPoint(worldPosition);

            transform.position = worldPosition;
        }

        // NGUI の SendMessage(で飛んでくる)
        public void OnClick() {
            // 編集中には効果させない
            if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode()) {
              return;
            }

            // Clicks are ignored while the farm is in edit mode, and a click does nothing when no
            // callback has been set.
            if (null != clickCallback) {
                clickCallback();
            }
        }
    }
}
