/*
 * Lets the player clear an obstacle facility on the farm. A click is ignored in edit mode, when
 * the tutorial blocks this object, or while visiting; otherwise it plays a touch effect. It then
 * either passes the click to the expansion object of an unexpanded area or opens a floating menu
 * with the one item the obstacle's data names. Dragging that item onto the obstacle removes it at
 * once, or first opens a purchase dialog when the user lacks the item. Removal sends a destroy
 * request; on success the obstacle leaves the terrain, a destroy effect carrying the earned
 * experience appears in its place, and the object is hidden.
 */
using Melvator.Action;
using Melvator.Effect;
using Melvator.GameAction.Obstacle;
using Melvator.Response;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Melvator.Farm
{
    public class Obstacle : Facility
    {
        /// <summary>
        /// Touch effect that is currently playing. Destroy on a timer makes it compare equal to
        /// null once it is gone (Unity's overloaded ==), which lets a later click create a new one.
        /// </summary>
        private GameObject effect;

        /// <summary>
        /// 撤去されます。 請求數 → 撤去 → 破壊エフェクト → 地形・施設から削除 → 後処理
        /// </summary>
        private void OnClick()
        {
            if (Farm.Instance.EditModeMgr.IsOnEditMode() || !Tutorial.Tutorial.Instance.IsEnable(this) || User.Instance.IsVisiting)
            {
                return;
            }
            // An obstacle needs at least one string parameter, the required item, and must not
            // already be marked deleted.
            if (Data.StrParams.Count <= 0 || Model.DeletedAt > 0)
            {
                return;
            }

            // The touch effect plays before the area and landability checks, so it shows even when
            // the click ends up doing nothing else.
            TouchEffect();

            string areaId = string.Empty;
            // Adjust the lock area （O▲● or ●▲O or O■● or ●■O) to use the extension fund.
            if (User.Instance.IsOnUnexpandedArea(Col, Row, ColSize, RowSize, out areaId))
            {
                TryOnClickArea(areaId);
                return;
            }

            if (!User.Instance.IsLandable(Col, Row, ColSize, RowSize, ObjectId, Data))
            {
                return;
            }

            List<string> items = new List<string>();
            items.Add(Data.StrParams[0]); // Items required to condition clearance.

            FloatingUI floatingUI = FloatingUI.Instance;
            FloatingMenu menu = floatingUI.menu;
            // The menu lists only the first string parameter, and OnMenuDragOver later accepts
            // only that same item.
            menu.Show(this, ObjectId, items);

            PlaySoundByClick();
        }

        private void TryOnClickArea(string areaId)
        {
            AreaManager areaManager = Farm.Instance.AreaManager;
            // Each lookup step returns quietly when the manager, its dictionary, the entry or the
            // AreaExtend component is missing.
            if (null == areaManager || null == areaManager.areaObject || false == areaManager.areaObject.ContainsKey(areaId))
            {
                return;
            }

            GameObject areaObject = areaManager.areaObject[areaId];
            if (null == areaObject)
            {
                return;
            }

            AreaExtend areaExtend = areaObject.GetComponent<AreaExtend>();
            if (null == areaExtend)
            {
                return;
            }

            areaExtend.OnClickByObstacle();
        }

        /// <summary>
        /// Handles an item dragged from the floating menu onto this obstacle. It acts only when the
        /// menu targets this object and the item equals the first string parameter.
        /// </summary>
        private void OnMenuDragOver(string itemId)
        {
            FloatingMenu menu = FloatingUI.Instance.menu;
            if (false == menu.IsTarget(ObjectId))
            {
                return;
            }

            if (0 == Data.StrParams.Count)
            {
                return;
            }

            string item = Data.StrParams[0];
            if (item != itemId)
            {
                return;
            }

            // Without one unit of the item, a purchase dialog opens with Remove as its completion
            // callback, so buying the item leads straight to removal; otherwise removal starts
            // now.
            if (false == User.Instance.CheckSpendItem(item, 1))
            {
                Melvator.UI.small.BuyResourceUI ui = UIManager.Instance.Open<Melvator.UI.small.BuyResourceUI>();
                if (null != ui)
                {
                    ui.SetInfo(null, Remove);
                    ui.Show(item, 1, "Obstacle.Remove");
                }
                return;
            }
            Remove(null);
        }

        /// <summary>
        /// The item id is ignored; the parameter lets this method serve as the purchase dialog's
        /// callback.
        /// </summary>
        private void Remove(string itemId)
        {
            StartCoroutine(RemoveAsync());
        }

        private IEnumerator RemoveAsync()
        {
            // Only the text before the first colon of the object id is sent, e.g. "abc:3" gives
            // "abc"; an id without a colon is sent whole.
            string dataIdWithIdx = ObjectId.Split(':')[0];
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new ObstacleDestroyAction(User.Instance.Context, dataIdWithIdx, Col, Row));
            helper.Action.GameObject = gameObject;

            yield return helper.StartCoroutine((response) =>
            {
                // On success the order is: hide menus, pick the destroy effect path, remove from
                // the terrain, spawn the effect, hide this object.
                FloatingUI.Instance.HideAll();
                // エフェクト〜地形から削除まで
                string effectPath;

                // ツリー系のデータ化が完了するまで特例。
                if (DataId.Equals(Define.ObstacleBushId) || DataId.Equals(Define.ObstacleTreeId) || DataId.Equals(Define.ObstacleMarshId))
                {
                    int idx = 0;
                    string name = gameObject.name;
                    // "ganyu08_2" idx == 2
                    if (name.Contains("_"))
                    {
                        string[] sp = name.Trim().Split('_');
                        // A name without an underscore, or one whose second part is not a number,
                        // leaves idx at 0. Only the part after the first underscore is read, so
                        // "a_3_b" gives 3.
                        int.TryParse(sp[1], out idx);
                    }
                    // Bush, tree and marsh obstacles use a per-variant path, e.g. idx 2 gives
                    // "facility/<DataId>_2_destroy.prefab".
                    effectPath = string.Format("facility/{0}_{1}_destroy.prefab", DataId, idx);
                }
                else
                {
                    effectPath = string.Format("facility/{0}_destroy.prefab", DataId);
                }
                Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);
                {
                    // The effect is placed at the obstacle's position and rotation and receives
                    // the experience and level from the response. If the prefab is missing, the
                    // effect is skipped and removal still completes.
                    GameObject go = Assets.Load<GameObject>(effectPath);
                    if ((null != go))
                    {
                        GameObject effect = Instantiate(go, transform.position, transform.rotation) as GameObject;
                        effect.GetComponent<DelayedDestroy>().SetExp(response.EarnedExp, response.EarnedLevel);
                    }
                }

                // エフェクトが残ってしまう問題への対処。
                // 施設側の親が　DestoryFacility: になっているみたいだが、配下と一緒の破棄される形。
                gameObject.SetActive(false);

                return true;
            }, (response) =>
            {
                FloatingUI.Instance.HideAll();
                // On failure the menus close and the server's result appears as a floating message
                // over the obstacle, which stays in place.
                FloatingMessage.Create(helper.Response.Result, gameObject);

                return false;
            });
        }

        /// <summary>
        /// Plays a short touch effect parented to the obstacle, only for obstacle-type data with
        /// the bush, tree or marsh id and only when no earlier effect is still alive. The lifetime
        /// passed to Destroy comes from the prefab: the particle emitter's minimum energy for bush
        /// and tree, the longest water animation for marsh, and 0 when that component is missing.
        /// </summary>
        private void TouchEffect()
        {
            if (Data.Type != Types.FacilityType.Obstacle)
            {
                return;
            }
            float minEnergy = 0.0f;
            Vector3 startPos = new Vector3();
            if (null == effect)
            {
                GameObject effectPrefab = null;
                if (DataId.Equals(Define.ObstacleBushId) || DataId.Equals(Define.ObstacleTreeId))
                {
                    string name = gameObject.name;
                    int idx = 0;
                    if (name.Contains("_"))
                    {
                        string[] sp = name.Trim().Split('_');
                        int.TryParse(sp[1], out idx);
                    }
                    // Bush and tree pick a prefab per variant, using the same name suffix parsing
                    // as RemoveAsync; e.g. suffix 2 gives tree_touch_effect_<DataId>_2.
                    effectPrefab = Assets.Load<GameObject>(string.Format("Effect/tree_touch_effect_{0}_{1}.prefab", DataId, idx));

                    if (null == effectPrefab)
                    {
                        return;
                    }

                    EllipsoidParticleEmitter emittermodel = effectPrefab.GetComponent<EllipsoidParticleEmitter>() as EllipsoidParticleEmitter;
                    minEnergy = emittermodel != null ? emittermodel.minEnergy : 0f;

                    if (DataId.Equals(Define.ObstacleBushId))
                    {
                        // Local offsets that place the effect relative to the obstacle; bush and
                        // tree differ only in height.
                        startPos = new Vector3(-0.73f, 1.8f, -0.789f);
                    }
                    else if (DataId.Equals(Define.ObstacleTreeId))
                    {
                        startPos = new Vector3(-0.73f, 3.3f, -0.789f);
                    }
                }
                else if (DataId.Equals(Define.ObstacleMarshId))
                {
                    effectPrefab = Assets.Load<GameObject>("Effect/water_touch.prefab");
                    if (null == effectPrefab)
                    {
                        return;
                    }

                    WaterEffect emittermodel = effectPrefab.GetComponent<WaterEffect>() as WaterEffect;

                    if (null != emittermodel)
                    {
                        minEnergy = emittermodel.GetAnimationLongestLength();
                    }
                    startPos = new Vector3(-1.325f, 0.59f, -1.388f);
                }
                else
                {
                    return;
                }

                if (null == effectPrefab)
                {
                    return;
                }

                GameObject touchEffectPrefab = GameObject.Instantiate(effectPrefab) as GameObject;

                if (null == touchEffectPrefab)
                {
                    return;
                }

                touchEffectPrefab.transform.SetParent(transform);
                touchEffectPrefab.transform.localPosition = startPos;
                effect = touchEffectPrefab;

                // The effect is removed after minEnergy seconds; with 0 it is removed at the end
                // of the current frame.
                MonoBehaviour.Destroy(effect, minEnergy);
            }
        }
    }
}
