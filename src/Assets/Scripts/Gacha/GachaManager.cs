/*
 * Holds the gacha spot's scene objects and NPC. It offers two presentation steps: zooming the
 * camera onto the gacha object with its effect shown, and returning the NPC to its wait state.
 */
using UnityEngine;
using System;
using Melvator.Action;
using Melvator.UI;
using Melvator.Response;
using Melvator.Sound;
using Melvator.GameAction;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.Schema;
using Melvator.UnityUtils;
using Melvator.Farm.Npc;

namespace Melvator.Farm.Gacha {
    public class GachaManager : MonoBehaviour {
        public GameObject GachaObjectEffect;
        public GameObject GachaObject;
        public Npc.GachaNpcAniController Npc;

        [NonSerialized]
        public FacilityIndicator Indicator;

        public bool IsDoingGacha = false;

        // テスト的に初回ガチャフラグ
        public bool IsFirstShow = false;    // １回だけ表示判定用

        // 縮小処理(タップしたあと、周りを黒くしていく演出)
        public void TryToShowEffect(float zoom) {
            // Needs both objects. Without either, neither the effect nor the camera move happens.
            if (GachaObject == null || GachaObjectEffect == null)
                return;

            GachaObjectEffect.gameObject.SetActive(true);
            MainCamera.Instance.MoveTo(GachaObject.transform.position, zoom);
        }

        // NPCを待機状態に戻す
        public void HideGachaUI() {
            if (Npc != null) {
                Npc.ChangeNpcState(NPCSTATE.Wait, "npc_kapell_original03");
            }
        }
    }
}
