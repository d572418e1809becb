/*
 * Plays a single flight of a White Day random box icon from a source object to the friend state's
 * home button effect. Create instantiates a fresh prefab under the UI root and sets its icon from
 * a setting. Earn plays sounds, positions the icon and starts MoveEarn with scale and alpha
 * tweens. The instance destroys itself at the end of the flight.
 */
using System.Collections;

using UnityEngine;

using Holoville.HOTween;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.UnityUtils;
using Melvator.Util;
using User = Melvator.Farm.User;

namespace Melvator.UI.Screen {
    /// <summary>
    /// 畑画面で、ホワイトデーイベントでランダムボックスをもらうときにあがる演出
    /// </summary>
    public class EventWhiteDayDropItem : MonoBehaviour {
        /// <summary> アイテムスプライト </summary>
        public UISprite sprite;
        
        /// <summary>
        /// 獲得位置を算出するための元オブジェクトを指定
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        protected static Vector3 CalcPosition(GameObject target) {
            return CalcPosition(target, 0, 0, 0);
        }
        
        /// <summary>
        /// 獲得位置を算出するための元オブジェクトを指定
        /// </summary>
        /// <param name="target">追加が入る元オブジェクト</param>
        /// <param name="addX">加算対象の x 座標</param>
        /// <param name="addY">加算対象の y 座標</param>
        /// <param name="addZ">加算対象の z 座標</param>
        /// <returns>座標</returns>
        protected static Vector3 CalcPosition(GameObject target, float addX, float addY, float addZ) {
            Vector3 position;
            if (target.layer == Define.GameUILayer) {
                position = target.transform.TransformPoint(addX, addY, addZ);
            } else {
                position = target.transform.TransformPoint(addX / 50f,
                                                           addY / 50f,
                                                           addZ / 50f);
                position = MainCamera.Instance.WorldToUIPoint(position);
            }
            return position;
        }
        
        /// <summary>
        /// ホワイトデーイベントでランダムボックスをもらうときの演出
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        public static void EarnWhiteDayRandomBox(GameObject from) {
            // Without a source no instance is created.
            if (null == from) {
                return;
            }
            EventWhiteDayDropItem item = Create();
            // The box always flies to the home button effect.
            GameObject to = FarmUI.Instance.friendState.homeBtnEffect;
            // A count of 0 is passed, since the box has no count label.
            item.Earn(from, to, 0, "se048_advent_exp.ogg", "se049_get_exp.ogg");
        }
        
        /// <summary>
        /// 獲得時の演出
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="to">To オブジェクト</param>
        /// <param name="count">獲得量</param>
        /// <param name="motionSoundName">演出終了時再生される音</param>
        protected void Earn(GameObject from, GameObject to, int count, string createSoundName, string motionSoundName) {
            // Both endpoints are required; otherwise no sound or motion starts.
            if (null == from || null == to) {
                return;
            }

            if (createSoundName != null) {
                SoundManager.Instance.PlaySound(createSoundName, SoundType.E_EFFECT_TYPE);
            }
            SoundManager.Instance.PlaySound("se055_inhale.ogg", SoundType.E_EFFECT_TYPE);

            // Starts at half size over the source; the icon was already set in Create.
            transform.position = CalcPosition(from);
            transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            
            // Fixed 1.1 s flight toward a destination that is sampled only once.
            float duration = 1.1f;
            Vector3 toPosition = CalcPosition(to);
            StartCoroutine(MoveEarn(toPosition, duration, motionSoundName));
            HOTween.To(transform, 0.6f, "localScale", Vector3.one, false, EaseType.EaseOutCubic, 0.0f);
            HOTween.To(sprite, 0.3f, "alpha", 1f, false, EaseType.EaseOutCubic, 0f);
        }
        
        /// <summary>
        /// 獲得演出のコルーチン
        /// </summary>
        /// <param name="toPosition">移動先座標</param>
        /// <param name="duration">時間(秒)</param>
        /// <param name="soundName">演出終了時再生される音</param>
        private IEnumerator MoveEarn(Vector3 toPosition, float duration, string soundName) {
            Vector3 fromPosition = transform.position;
            Vector3 deltaPosition = toPosition - fromPosition;
            Vector3 pos = transform.position;
            float time = 0f;
            
            // The path is always horizontal: x covers t^4·(2−t) of its distance and y covers t^5.
            // At t = 0.8, x has covered about 49% and y about 33%.
            while (true) {
                // 時間について
                float t = time / duration;
                float Weight1 = 1f;
                float Weight2 = 1f;
                float WeightLoopCount = 5f; //固定にしておく
                for (int i = 0; i < WeightLoopCount; i++) {
                    Weight1 *= t;           //t の WeightLoopCount 乗
                    if (i != WeightLoopCount - 1f) {
                        Weight2 *= t;       //t の WeightLoopCount-1 乗
                    }
                }
                pos.y = deltaPosition.y * Weight1 + fromPosition.y;
                pos.x = -deltaPosition.x * Weight2 * (t -2) + fromPosition.x;
                
                transform.position = pos;
                // The loop stops on the first frame where the accumulated time reaches duration.
                time += Time.deltaTime;
                if (time >= duration) {
                    break;
                }
                yield return null;
            }
            // The landing sound plays, then the object destroys itself.
            if (soundName != null) {
                SoundManager.Instance.PlaySound(soundName, SoundType.E_EFFECT_TYPE);
            }
            // 削除
            Destroy(gameObject);
        }
        
        /// <summary>
        /// DropItem Object を生成
        /// </summary>
        protected static EventWhiteDayDropItem Create() {
            UIRoot root = StaticObjects.UIRoot;
            if (null == root) {
                return null;
            }
            
            // プレハブ読み込み
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/WhiteDayDropItem.prefab");
            // A missing prefab or instance results in null.
            if (prefab == null){
                return null;
            }
            // 動的生成
            var instance = Instantiate(prefab) as GameObject;
            if (null == instance) {
                return null;
            }
            var item = instance.GetComponent<EventWhiteDayDropItem>();

            // 初期化
            item.gameObject.SetActive(true);
            // The icon ID comes from the "EventWhiteDayBoxDataId" setting, or "19100000" when the
            // setting is absent, and Trim removes surrounding whitespace.
            var dataId = SettingData.GetSettingValue("EventWhiteDayBoxDataId", "19100000").Trim();
            UIHelper.SetItemIcon(item.sprite, dataId);
            item.gameObject.transform.parent = root.transform;
            item.gameObject.transform.localScale = Vector3.one;
            // Starts at alpha 0, so Earn's tween fades the icon in.
            item.sprite.alpha = 0f;
            return item;
        }
    }
}
