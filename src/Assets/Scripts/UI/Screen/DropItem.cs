/*
 * Animates reward and cost icons on the farm screen. The static Earn* helpers pick a destination
 * widget and sounds, and an instance then flies from a source object to that widget, refreshing
 * the user state and storage gauge when it lands. SpendItem and SpendMaterials instead fly icons
 * onto a target and fade them out without any refresh. Create hands out the first inactive entry
 * of StaticObjects.Instance.DropItemPool or instantiates the prefab and adds it there, and Unuse
 * hides an instance so Create can give it out again. StaticObjects.Instance.DropItemCount goes up
 * in Create and down in Unuse.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Holoville.HOTween;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;
using User = Melvator.Farm.User;

namespace Melvator.UI.Screen {
    /// <summary>
    /// 畑画面で、作物を収穫したときなどにあがるアイテム
    /// </summary>
    public class DropItem : MonoBehaviour {
        /// <summary> アイテムスプライト </summary>
        public UISprite sprite;
        /// <summary> 個数表記など </summary>
        public UILabel label;
        /// <summary>
        /// 一定時間後に獲得して、もろもろ更新するか
        /// </summary>
        private bool      needUpdateUI = false;
        /// <summary> 獲得対象アイテムID </summary>
        private string    itemId;
        /// <summary> ストレージゲージを表示するか </summary>
        private bool      showGauge;
        /// <summary> DP獲得のためのなにか？ </summary>
        private bool      isForDP  = false;
        /// <summary> 減算対象DP </summary>
        private int       deltaDP  = 0;
        /// <summary> アイテムか？ </summary>
        private bool      isItem   = true;
        /// <summary> 横に飛ぶか？ </summary>
        private bool      horizontal = true;

        /// <summary>
        /// 獲得位置を算出するための元オブジェクトを指定
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        protected static Vector3 CalcPosition(GameObject target) {
            // Zero offsets, so the result is the target's own position in UI space.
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
            // Objects on the game UI layer are already in UI space, so the offset is applied
            // unchanged in their local space.
            if (target.layer == Define.GameUILayer) {
                position = target.transform.TransformPoint(addX, addY, addZ);
            } else {
                // For other objects the offset is divided by 50 before TransformPoint. Spend's
                // offset of (0, 100, 0) thus becomes a local (0, 2, 0), and MainCamera then
                // projects the world point into UI space.
                position = target.transform.TransformPoint(addX / 50f,
                                                                      addY / 50f,
                                                                      addZ / 50f);
                position = MainCamera.Instance.WorldToUIPoint(position);
            }
            return position;
        }

        /// <summary>
        /// 経験値獲得時の動き
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnExp(GameObject from, int count) {
            // A null source means the flight has no start point, so no instance is taken from the
            // pool.
            if (null == from) {
                return;
            }
            DropItem item = Create();
            // Experience flies to the user state's dropExp widget. "clover" is passed as the item
            // ID that SetItemIcon and the storage gauge receive.
            GameObject to = FarmUI.Instance.userState.dropExp.gameObject;
            item.Earn("clover", from, to, count, "se048_advent_exp.ogg", "se049_get_exp.ogg");
        }

        /// <summary>
        /// ゲーム内通貨獲得時の動き
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnGameMoney(GameObject from, int count) {
            if (null == from) {
                return;
            }
            DropItem item = Create();
            // Same flight as EarnExp, but to the game-money widget and with its own create and
            // landing sounds.
            GameObject to = FarmUI.Instance.userState.dropGameMoney.gameObject;
            item.Earn("10100000", from, to, count, "se046_advent_gamemoney.ogg", "se047_get_gamemoney.ogg");
        }

        /// <summary>
        /// 現金獲得時の動き
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnCash(GameObject from, int count) {
            if (null == from) {
                return;
            }
            DropItem item = Create();
            // Cash flies to the dropCash widget with its own pair of sounds.
            GameObject to = FarmUI.Instance.userState.dropCash.gameObject;
            item.Earn("10200000", from, to, count, "se044_advent_cash.ogg", "se045_get_cash.ogg");
        }

        /// <summary>
        /// QlTonポイント獲得時の動き
        /// </summary>
        /// <param name="itemId">獲得対象アイテムID</param>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnMelvatorPoint(string itemId, GameObject from, int count) {
            // Unlike the exp, money and cash helpers, this one also returns when the user state
            // has no dropMelvatorPoint widget. It passes no create or landing sound.
            if (null == from || null == FarmUI.Instance.userState.dropMelvatorPoint) {
                return;
            }
            DropItem item = Create();
            GameObject to = FarmUI.Instance.userState.dropMelvatorPoint.gameObject;
            item.Earn(itemId, from, to, count, null, null);
        }

        /// <summary>
        /// スロットチケット獲得時の動き
        /// </summary>
        /// <param name="itemId">獲得対象アイテムID</param>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnSlotTicket(string itemId, GameObject from, int count) {
            // Same pattern for slot tickets: nothing happens when the dropSlotTicket widget is
            // absent.
            if (null == from || null == FarmUI.Instance.userState.dropSlotTicket) {
                return;
            }
            DropItem item = Create();
            GameObject to = FarmUI.Instance.userState.dropSlotTicket.gameObject;
            item.Earn(itemId, from, to, count, null, null);
        }

        /// <summary>
        /// アイテム獲得時の動き
        /// </summary>
        /// <param name="itemId">獲得対象アイテムID</param>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        /// <param name="type">種別</param>
        public static void EarnItem(string itemId, GameObject from, int count, ItemType type, bool showGauge, bool showBonus, GameObject to = null) {
            if (null == from) {
                return;
            }
            DropItem item = Create();
            // With no explicit destination the item flies to the generic dropItem widget. A
            // destination supplied by the caller forces showGauge to true, whatever argument was
            // passed.
            if (to == null) {
                to = FarmUI.Instance.userState.dropItem.gameObject;
            } else {
                showGauge = true;
            }

            // The create sound depends on the item type: expansion materials, feed or food, and
            // Melvator items each get one, and any other type plays none. No landing sound is
            // passed for any type.
            if (type == ItemType.StorageExpansionMaterial ||
                type == ItemType.LandExpansionMaterial) {
                item.Earn(itemId, from, to, count, "se052_get_material.ogg", null, showGauge, showBonus);
            } else if (type == ItemType.LivestockFeed ||
                       type == ItemType.Food) {
                item.Earn(itemId, from, to, count, "se051_get_cooking.ogg", null, showGauge, showBonus);
            } else if (type == ItemType.Melvator) {
                item.Earn(itemId, from, to, count, "se050_get_melvator.ogg", null, showGauge, showBonus);
            } else {
                item.Earn(itemId, from, to, count, null, null, showGauge, showBonus);
            }
        }

        /// <summary>
        /// DP獲得時の動き
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="deltaDP">獲得量</param>
        public static void EarnDP(int deltaDP, GameObject from) {
            // A zero change produces neither an update nor an animation.
            if (null == from || deltaDP == 0) {
                return;
            }

            // A loss is applied to the bottom bar at once and is not animated.
            if (deltaDP < 0) {
                FarmUI.Instance.bottom.UpdateDP(1, deltaDP);
            }

            // A gain is animated. The item flies vertically to the user state background, whose
            // object name is used as the icon name, and OnEarn applies deltaDP once it lands.
            if (0 < deltaDP) {
                DropItem item = Create();
                item.horizontal = false;
                item.isForDP = true;
                item.deltaDP = deltaDP;
                GameObject to = FarmUI.Instance.userState.Bg;
                item.Earn(to.name, from, to, deltaDP, null, null);
            }
        }

        /// <summary>
        /// その他のなにか獲得時の動き
        /// </summary>
        /// <param name="itemId">獲得対象アイテムID</param>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnEtc(string itemId, GameObject from, int count) {
            if (null == from) {
                return;
            }
            DropItem item = Create();
            // The label is filled before Earn runs. With a count of 0, Earn leaves this "+0" in
            // place, because it only writes the label for positive counts.
            item.label.text = string.Format("+{0}", count);
            // For item ID "10900000" with a count of 1 or less, the count label is hidden. For
            // example, count 1 hides it and count 2 shows "+2".
            bool isShowCountLabel = !(itemId == "10900000" && count <= 1);
            item.label.gameObject.SetActive(isShowCountLabel);
            // These items fly vertically to the exp widget.
            GameObject to = FarmUI.Instance.userState.dropExp.gameObject;
            item.horizontal = false;
            item.Earn(itemId, from, to, count, null, null);
        }

        /// <summary>
        /// コラボレートクエストの貢献度獲得時の動き
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnEventCoworkEP(GameObject from, int count) {
            if (null == from) {
                return;
            }
            DropItem item = Create();
            item.label.text = string.Format("+{0}", count);
            GameObject to = FarmUI.Instance.EventCowork;
            item.horizontal = false;
            // With isItem false, Earn looks up "contribution" through UIHelper.SetIcon instead of
            // SetItemIcon.
            item.isItem = false;
            item.Earn("contribution", from, to, count, null, null);
            // Earn sets needUpdateUI to true. The flight coroutine has normally already yielded by
            // this point, so this false is what OnEarn sees on landing, and it skips the user
            // state and gauge refresh.
            item.needUpdateUI = false;
        }


        /// <summary>
        /// おうちからの帰宅で何か獲得時の動き
        /// </summary>
        /// <param name="from">From オブジェクト</param>
        /// <param name="count">獲得量</param>
        public static void EarnHome(string itemId, GameObject from, int count) {
            if (null == from) {
                return;
            }
            DropItem item = Create();
            item.label.text = string.Format("+{0}", count);
            // Home rewards fly to the friend state's home button effect instead of a user state
            // widget.
            GameObject to = FarmUI.Instance.friendState.homeBtnEffect.gameObject;
            item.Earn(itemId, from, to, count, null, null);
        }
        
        /// <summary>
        /// 獲得時の演出
        /// </summary>
        /// <param name="spriteName">獲得対象アイテムID</param>
        /// <param name="from">From オブジェクト</param>
        /// <param name="to">To オブジェクト</param>
        /// <param name="count">獲得量</param>
        /// <param name="dropitemcreatesoundname">演出再生時再生される音</param>
        /// <param name="dropitemendmotionsoundname">演出終了時再生される音</param>
        protected void Earn(string spriteName, GameObject from, GameObject to, int count, string dropitemcreatesoundname, string dropitemendmotionsoundname) {
            // Defaults to no storage gauge and no bonus display.
            Earn(spriteName, from, to, count, dropitemcreatesoundname, dropitemendmotionsoundname, false, false);
        }

        /// <summary>
        /// 獲得時の演出
        /// </summary>
        /// <param name="spriteName">獲得対象アイテムID</param>
        /// <param name="from">From オブジェクト</param>
        /// <param name="to">To オブジェクト</param>
        /// <param name="count">獲得量</param>
        /// <param name="dropitemcreatesoundname">演出再生時再生される音</param>
        /// <param name="dropitemendmotionsoundname">演出終了時再生される音</param>
        /// <param name="showGauge">ストレージゲージを表示するか</param>
        /// <param name="showBonus">ボーナス表示をするか</param>
        protected void Earn(string spriteName, GameObject from, GameObject to, int count, string dropitemcreatesoundname, string dropitemendmotionsoundname, bool showGauge, bool showBonus) {
            // A missing source or destination aborts before any sound plays.
            if (null == from || null == to) {
                return;
            }
            if (dropitemcreatesoundname != null) {
                SoundManager.Instance.PlaySound(dropitemcreatesoundname, SoundType.E_EFFECT_TYPE);
            }
            // The inhale sound plays on every earn, in addition to the optional create sound.
            SoundManager.Instance.PlaySound("se055_inhale.ogg", SoundType.E_EFFECT_TYPE);

            // Marks this flight for the refresh in OnEarn. Helpers that must skip the refresh
            // clear the flag after this call returns.
            needUpdateUI = true;
            transform.position = CalcPosition(from);
            // The item starts at half size, with alpha already zeroed by Create, so the tweens
            // below grow it and fade it in.
            transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            // Create resets isItem to true, so only callers that clear it get the generic icon
            // lookup.
            if (isItem) {
                UIHelper.SetItemIcon(sprite, spriteName);
            } else {
                UIHelper.SetIcon(sprite, spriteName);
            }
            // Zero or negative counts keep the label text set by Create or by the helper.
            if (0 < count) {
                label.text = string.Format("+{0}", count);
            }
            // Kept for OnEarn, which passes it to the storage gauge together with showGauge.
            itemId = spriteName;
            this.showGauge = showGauge;

            // Flight time in seconds. A bonus flight lasts 2.5 s and replaces the count label with
            // the "Item.Bonus" text from L.Get.
            float duration = 1.1f;
            if (showBonus) {
                duration = 2.5f;
                label.text = L.Get("Item.Bonus");
            }
            // The destination is sampled once here, so the flight does not follow the target if it
            // moves later.
            Vector3 toPosition = CalcPosition(to);
            // The movement coroutine and the three tweens run in parallel. Scale goes from 0.5 to
            // 1 over 0.6 s and sprite and label alpha go to 1 over 0.3 s, while the flight lasts
            // the full duration.
            StartCoroutine(MoveEarn(toPosition, duration, dropitemendmotionsoundname));
            HOTween.To(transform, 0.6f, "localScale", Vector3.one, false, EaseType.EaseOutCubic, 0.0f);
            HOTween.To(sprite, 0.3f, "alpha", 1f, false, EaseType.EaseOutCubic, 0f);
            HOTween.To(label, 0.3f, "alpha", 1f, false, EaseType.EaseOutCubic, 0f);
        }

        /// <summary>
        /// 獲得演出のコルーチン
        /// </summary>
        /// <param name="toPosition">移動先座標</param>
        /// <param name="duration">時間(秒)</param>
        /// <param name="soundName">演出終了時再生される音</param>
        private System.Collections.IEnumerator MoveEarn(Vector3 toPosition, float duration, string soundName) {
            Vector3 fromPosition = transform.position;
            Vector3 deltaPosition = toPosition - fromPosition;
            Vector3 pos = transform.position;
            // When isForDP is set and the DP display is still locked, the movement loop is
            // skipped. The item lands at once and OnEarn still applies deltaDP.
            float time = 0f;

            // コイン以外は移動対象以外
            if (!isForDP || Melvator.Farm.User.Instance.IsDisplayDpUnlocked) {
                while (true) {
                    // 時間について
                    float t = time / duration;
                    // t runs from 0 toward 1 over the flight, and the loop below leaves Weight1 as
                    // t^5 and Weight2 as t^4.
                    float Weight1 = 1f;
                    float Weight2 = 1f;
                    float WeightLoopCount = 5f; //固定にしておく
                    for (int i = 0; i < WeightLoopCount; i++) {
                        Weight1 *= t;           //t の WeightLoopCount 乗
                        if (i != WeightLoopCount - 1f) {
                            Weight2 *= t;       //t の WeightLoopCount-1 乗
                        }
                    }

                    // 横方向なら
                    if (horizontal) {
                        // In a horizontal flight, y covers deltaY·t^5 while x covers
                        // deltaX·t^4·(2−t), so x leads. At t = 0.5, x has covered 0.0625·1.5 ≈
                        // 9.4% of its distance and y 3.1%; at t = 0.8 about 49% and 33%; at t = 1
                        // both factors are 1.
                        pos.y = deltaPosition.y * Weight1 + fromPosition.y;
                        pos.x = -deltaPosition.x * Weight2 * (t - 2) + fromPosition.x;
                    } else { // 縦方向なら
                        // A vertical flight swaps the roles, so y leads and x trails.
                        pos.x = deltaPosition.x * Weight1 + fromPosition.x;
                        pos.y = -deltaPosition.y * Weight2 * (t - 2) + fromPosition.y;
                    }

                    transform.position = pos;
                    // Time accumulates Time.deltaTime, so the flight length does not depend on
                    // frame rate. The loop ends on the first frame where time reaches duration.
                    time += Time.deltaTime;
                    if (time >= duration) {
                        break;
                    }
                    yield return null;
                }
            }

            // The landing sound plays only after the flight, followed by the UI refresh and the
            // return to the pool.
            if (soundName != null) {
                SoundManager.Instance.PlaySound(soundName, SoundType.E_EFFECT_TYPE);
            }
            OnEarn();
            // Deactivates the instance and decrements DropItemCount, so the next Create can hand
            // it out again.
            Unuse(this);
        }

        // 消すとき
        private void OnSoundDropItemEndMotion(TweenEvent tweenevent) {
            // Plays the sound named by the tween event's first parameter; a null parameter means
            // no sound.
            if (null == tweenevent.parms[0]) {
                return;
            }
            SoundManager.Instance.PlaySound((string)tweenevent.parms[0], SoundType.E_EFFECT_TYPE);
        }
        /// <summary>
        /// 交換素材を消費演出
        /// </summary>
        /// <param name="materials">消費素材</param>
        /// <param name="target">対象オブジェクト</param>
        public static void SpendMaterials(List<CountData> materials, GameObject target) {
            if (null == target) {
                return;
            }
            // Each material's icon starts 0.3 s after the previous one, giving delays of 0, 0.3
            // and 0.6 s for three entries.
            float delay = 0.0f;
            foreach (CountData data in materials) {
                SpendItem(data.DataId, target, data.Count, delay);
                delay += 0.3f;
            }
        }

        /// <summary>
        /// 交換素材を消費演出
        /// </summary>
        /// <param name="materials">消費素材</param>
        /// <param name="target">対象オブジェクト</param>
        public static void SpendMaterials(List<DataInfo> materials, GameObject target) {
            if (null == target) {
                return;
            }
            // Same staggering for a DataInfo list.
            float delay = 0.0f;
            foreach (DataInfo data in materials) {
                SpendItem(data.DataId, target, data.Count, delay);
                delay += 0.3f;
            }
        }

        /// <summary>
        /// 素材を消費演出
        /// </summary>
        /// <param name="itemId">対象素材ID</param>
        /// <param name="target">対象オブジェクト</param>
        /// <param name="count">減算数</param>
        /// <param name="delay">遅延時間</param>
        public static void SpendItem(string itemId, GameObject target, int count, float delay = 0f) {
            if (null == target) {
                return;
            }
            // Spend animations take their instance from the same pool as the earn flights.
            DropItem item = Create();
            item.Spend(itemId, target, count, delay);
        }

        /// <summary>
        /// 素材を消費演出
        /// </summary>
        /// <param name="itemId">対象素材ID</param>
        /// <param name="target">対象オブジェクト</param>
        /// <param name="count">消費数</param>
        /// <param name="delay">遅延時間</param>
        protected void Spend(string itemId, GameObject target, int count, float delay) {
            if (null == target) {
                return;
            }
            // Spending never refreshes the UI: needUpdateUI is false, and UpdateSpend ends with
            // Unuse without calling OnEarn.
            needUpdateUI = false;
            // The icon appears 100 UI units above the target (2 local units for a non-UI target,
            // after CalcPosition divides by 50) and then drops onto it.
            transform.position = CalcPosition(target, 0, 100, 0);
            UIHelper.SetItemIcon(sprite, itemId);
            if (0 < count) {
                // Shows the count with a minus sign; for example, count 3 gives "-3".
                label.text = string.Format("-{0}", count);
            }
            this.itemId = itemId;
            // Alpha stays at 0 from Create until the coroutine's delay ends, so staggered items
            // stay invisible while they wait.
            StartCoroutine(UpdateSpend(target, delay));
        }

        /// <summary>
        /// 消費演出のコルーチン
        /// </summary>
        /// <param name="target">演出対象オブジェクト</param>
        /// <param name="delay">遅延時間</param>
        protected System.Collections.IEnumerator UpdateSpend(GameObject target, float delay) {
            // Waits for this item's stagger, set by SpendMaterials.
            yield return new WaitForSeconds(delay);

            // Shrinks to half size over 1 s after a 0.1 s delay, and fades sprite and label out
            // over 0.8 s after a 0.2 s delay.
            HOTween.To(transform, 1.0f, "localScale", new Vector3(0.5f, 0.5f, 0.5f), false, EaseType.EaseOutCubic, 0.1f);
            HOTween.To(sprite, 0.8f, "alpha", 0f, false, EaseType.EaseOutCubic, 0.2f);
            HOTween.To(label, 0.8f, "alpha", 0f, false, EaseType.EaseOutCubic, 0.2f);

            // The target is checked again because it may have been destroyed during the wait;
            // Unity's null comparison is true for destroyed objects.
            if (null == target) {
                yield break;
            }

            // The item becomes visible at full alpha here, and the fade tweens above then take it
            // back toward 0.
            sprite.alpha = 1f;
            label.alpha = 1f;
            Vector3 toPosition = CalcPosition(target);
            // Moves onto the target over 1 s while shrinking and fading. The 1 s wait matches this
            // move before the instance goes back to the pool.
            HOTween.To(transform, 1.0f, "position", toPosition, false, EaseType.EaseOutCubic, 0.0f);
            yield return new WaitForSeconds(1.0f);
            Unuse(this);
        }
        
        /// <summary>
        /// DropItem Object を生成
        /// </summary>
        protected static DropItem Create() {
            // Without a UI root, no item is produced and null is returned.
            UIRoot root = StaticObjects.UIRoot;
            if (null == root) {
                return null;
            }
            // An inactive pooled instance is reused before anything new is instantiated.
            DropItem item = Reuse();
            // 使いまわしができなかった場合、生成を行う
            if (null == item) {
                string PrefabPath = "UI/Prefab/UI/DropItem.prefab";
                // 以前に読み込んでいない場合、ロードを行う
                if (!StaticObjects.Instance.UnloadPrefabs.ContainsKey(PrefabPath)) {
                    // LoadAndInstantiate is called only when UnloadPrefabs has no entry for this
                    // path, and the next line reads the prefab from that dictionary.
                    Melvator.Util.Preload.LoadAndInstantiate(PrefabPath, false);
                }
                GameObject prefab = StaticObjects.Instance.UnloadPrefabs[PrefabPath];
                if (null == prefab) {
                    return null;
                }
                GameObject instance = Instantiate(prefab) as GameObject;
                if (null == instance) {
                    return null;
                }
                // The font change is applied on creation and again on every reuse.
                UIHelper.ChangeFont(instance);

                // A new instance is made only when none is inactive, so the pool grows to the
                // largest number of items that have been active at the same time.
                item = instance.GetComponent<DropItem>();

                // プールに追加
                StaticObjects.Instance.DropItemPool.Add(item);
            } else {
                UIHelper.ChangeFont(item.gameObject);
            }
            // 初期化
            item.isItem = true;
            // Per-use flags return to their defaults: item icon, horizontal flight, no DP.
            // needUpdateUI, itemId and showGauge are not reset here; Earn or Spend sets them.
            item.horizontal = true;
            item.isForDP = false;
            item.deltaDP = 0;
            item.gameObject.SetActive(true);
            // Parented beside the storage gauge, so the items share its place in the UI hierarchy.
            item.gameObject.transform.parent = FarmUI.Instance.storageGauge.transform.parent;
            item.gameObject.transform.localScale = Vector3.one;
            // Starts at alpha 0 with an empty label, so helpers that preset label text must do it
            // after Create.
            item.sprite.alpha = 0f;
            item.label.alpha = 0f;
            item.label.text = string.Empty;
            item.label.gameObject.SetActive(true);
            // Counts instances handed out; Unuse decrements it.
            StaticObjects.Instance.DropItemCount += 1;            
            return item;
        }

        /// <summary>
        /// 再利用可能な DropItem オブジェクトを取得
        /// </summary>
        protected static DropItem Reuse() {
            int count = StaticObjects.Instance.DropItemPool.Count;
            // Linear scan in which the first non-null inactive entry wins, so destroyed entries
            // are passed over.
            for (int ix = 0; ix < count; ++ix) {
                DropItem item = StaticObjects.Instance.DropItemPool[ix];
                if (null != item && !item.gameObject.activeSelf) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// DropItem Object を再利用可能な状態にする
        /// </summary>
        /// <param name="item">
        /// 再利用可能な状態にする対象の DropItem オブジェクト
        /// </param>
        protected static void Unuse(DropItem item) {
            // The instance is only hidden, not destroyed, so Reuse can return it.
            item.gameObject.SetActive(false);
            StaticObjects.Instance.DropItemCount -= 1;
        }

        /// <summary>
        /// 獲得後の演出
        /// </summary>
        private void OnEarn() {
            // Spend animations, and flights whose helper cleared needUpdateUI, end here without
            // side effects.
            if (!needUpdateUI) {
                return;
            }

            // DPが獲得対象かつDP情報がセット済みの場合
            if (null != FarmUI.Instance.bottom && isForDP) {
                // Applies the DP gain deferred by EarnDP, then clears the DP fields so the reused
                // instance does not carry them.
                FarmUI.Instance.bottom.UpdateDP(1, deltaDP);
                isForDP = false;
                deltaDP = 0;
            }

            if (null != FarmUI.Instance.userState) {
                // Refreshes the user state display once the item has landed.
                FarmUI.Instance.userState.Refresh();
            }
            if (null != FarmUI.Instance.storageGauge) {
                // Passes the landed item ID and whether the storage gauge should be shown.
                FarmUI.Instance.storageGauge.Refresh(itemId, showGauge);
            }
            
            // Restarts the gauge icon's scale tween from its beginning, so each landing plays it
            // again.
            TweenScale s = FarmUI.Instance.storageGauge.iconTween;
            if (null != s) {
                s.ResetToBeginning();
                s.PlayForward();
            }
        }

    }
}
