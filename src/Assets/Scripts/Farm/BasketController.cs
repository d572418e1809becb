/*
 * Drives the quest NPC, its baskets and the cushion for one quest slot. Init sets the scene at
 * once from the current quest, while Visit, Leave and ShowBasket start coroutines that share the
 * isMoving flag: each waits until the flag is clear, sets it, and clears it at the end, so only
 * one runs its body at a time and Init leaves the scene alone meanwhile. The NPC walks InPath or
 * OutPath by an advancing path parameter, and baskets are revealed or taken with staggered
 * animations. UpdateCushion picks the fixed or broken cushion and toggles a help marker and a
 * repair effect, which a polling coroutine removes once the quest's StartedAt passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Model;
using Melvator.Util;
using Melvator.UI.Screen;

namespace Melvator.Farm
{
    public class BasketController : MonoBehaviour
    {
        public GameObject BrokenCushion;
        public GameObject FixedCushion;

        /// <summary>
        /// The last point's p1 of InPath is where the NPC stands while the quest is active.
        /// </summary>
        public BezierPath InPath;
        public BezierPath OutPath;

        public GameObject Npc;
        public List<Basket> Baskets;

        // npc
        Animator npcAnimator;
        GameObject shadow;
        FacilityIndicator indicator;

        // 퀘스트 이벤트 도우미
        GameObject helpMelvator;
		/// <summary>
		/// Local offset of the help effect under BrokenCushion.
		/// </summary>
		public Vector3 HelpMelvatorPosition = new Vector3(0.62f, 0.1f, 2.14f);
        GameObject repairAnimObj;
		/// <summary>
		/// Coroutine name; Unity's StopCoroutine(string) only stops coroutines started by the same
		/// string, so SetRepairAnim must start it by name too.
		/// </summary>
		readonly string SetRepairAnimCoroutineStr = "SetRepairAnimCoroutine";

        /// <summary>
        /// Set for the whole body of Visiting, Leaving and ShowBasketCoroutine; Init returns early
        /// while it is set.
        /// </summary>
        bool isMoving;
        public bool IsMoving { get { return isMoving; } }

        public void Init(int questIdx, NpcQuestModel quest)
        {
            // While visiting, the flag is cleared so Init always applies; the walking loops also
            // stop as soon as IsVisiting is true.
            if(User.Instance.IsVisiting)
                isMoving = false;

            if (true == isMoving)
            {
                return;
            }

            UpdateCushion(questIdx, quest);

            if (null == quest)
            {
                if (null != Npc)
                {
                    Npc.SetActive(false);
                }

                for (int i = 0; i < Baskets.Count; i++)
                {
                    Baskets[i].gameObject.SetActive(false);
                }

                return;
            }

            var now = Timer.GetTimestamp();
            // Once StartedAt is reached the NPC is placed at the end of InPath, turned to a yaw of
            // -90 and put in the landed state with a shadow.
            var isFinished = now >= quest.StartedAt;
            Npc.SetActive(isFinished);
            if (isFinished)
            {
				var position = InPath.points.Last().p1;
				Npc.transform.position = position;
				Npc.transform.localRotation = Quaternion.Euler(0, -90, 0);

                if (null == npcAnimator)
                {
					npcAnimator = Npc.GetComponentInChildren<Animator>();
                }

                npcAnimator.SetTrigger("Land");

                CreateShadow();
            }

            // On the player's own farm a quest with a reward shows only the indicator and no
            // baskets; otherwise the baskets are filled and the indicator shows only when someone
            // helped.
            if (false == User.Instance.IsVisiting && quest.HasReward())
            {
                ClearBasketsAll();
                SetIndicator(true);
            }
            else
            {
                InitBaskets(questIdx, quest);
                SetIndicator(false == User.Instance.IsVisiting && quest.SomeoneHelped());
            }
        }

        private void ClearBasketsAll()
        {
            for (int i = 0; i < Baskets.Count; i++)
            {
                Baskets[i].Clear();
                Baskets[i].gameObject.SetActive(false);
            }
        }

        public void UpdateCushion(int questIdx, NpcQuestModel quest)
        {
            bool isFixed = false;
            bool isRepairing = false;
            if (null != quest)
            {
				var now = Timer.GetTimestamp();
				var isFinished = now >= quest.StartedAt;

                // Only a quest with Id 1 or lower that has not started yet leaves the cushion
                // broken and repairing; e.g. Id 1 before StartedAt is broken, while Id 2 is fixed
                // either way.
                isFixed = !(quest.Id <= 1 && 0 == (isFinished ? 1 : 0));

                isRepairing = !isFixed;
            }

            FixedCushion.SetActive(isFixed);
            BrokenCushion.SetActive(!isFixed);

            // Neither repairing nor fixed happens only with a null quest, so only then is the help
            // marker offered.
            SetHelpMelvator(questIdx, !isRepairing && !isFixed);
            SetRepairAnim(questIdx, isRepairing);
        }

        public void InitBaskets(int questIdx, NpcQuestModel quest)
        {
            var now = Timer.GetTimestamp();
            var isFinished = now >= quest.StartedAt;
			var originPos = Farm.Instance.NpcQuestManager.OriginPos;
            for (int i = 0; i < Baskets.Count; i++)
            {
				// Positions come from the quest manager's OriginPos when it has an entry for this
				// index; scale is reset because ShowBasketCoroutine shrinks baskets to zero for
				// its reveal.
				if (null != originPos && i < originPos.Count)
				{
					Baskets[i].transform.localPosition = originPos[i];
				}
				Baskets[i].transform.localScale = Vector3.one;

				// Baskets past the quest's box list get a null box, which makes Basket.Init hide
				// them.
				var box = (null != quest.Box && i < quest.Box.Count) ? quest.Box[i] : null;
                Baskets[i].Init(isFinished, box, quest.GetHelpedSlot(questIdx, i));
            }
        }

        private IEnumerator PlayBasketAniCoroutine(bool isTake)
        {
            // take
            if (isTake)
            {
                // Taking runs from the last basket to the first, reversing each visible one with a
                // 0.15 s stagger.
                for (int i = Baskets.Count - 1; i >= 0; i--)
                {
                    if (false == Baskets[i].gameObject.activeSelf)
                    {
                        continue;
                    }

                    Baskets[i].PlayBasketAni(-1);
                    yield return new WaitForSeconds(0.15f);
                }

                // After a further 0.57 s every basket is hidden, whether it was animated or not.
                yield return new WaitForSeconds(0.57f);
                for (int i = Baskets.Count - 1; i >= 0; i--)
                {
                    Baskets[i].gameObject.SetActive(false);
                }
            }
            // show
            else
            {
                // Showing runs first to last, playing each visible basket forward with the same
                // 0.15 s stagger.
                for (int i = 0; i < Baskets.Count; i++)
                {
                    if (false == Baskets[i].gameObject.activeSelf)
                    {
                        continue;
                    }

                    Baskets[i].PlayBasketAni(1);
                    yield return new WaitForSeconds(0.15f);
                }
            }
        }

        public void Visit(int questIdx)
        {
            StartCoroutine(Visiting(questIdx));
        }

        IEnumerator Visiting(int questIdx)
        {
            // can't do move onmove
            while (isMoving)
            {
                yield return null;
            }

            isMoving = true;

            Npc.SetActive(true);

            CreateShadow();

            if (null == npcAnimator)
            {
				npcAnimator = Npc.GetComponentInChildren<Animator>();
            }
            npcAnimator.Play("Walk");

            var destination = InPath.points.Last().p1;
            float time = 0f;
            while (true)
            {
                // stop moving
                if (User.Instance.IsVisiting)
                {
                    break;
                }

                // update deltatime
                time += Time.deltaTime;
                // The path parameter grows by 0.4 per second, e.g. 1.0 after 2.5 s of walking.
                var speed = 0.4f * time;

                // update position
                var p0 = InPath.GetPositionByT(speed);
                Vector3 oldPos = Npc.transform.position;
                Npc.transform.position = p0;

                // update look
                var look = p0 - oldPos;
                // The walk ends on reaching the destination or on a frame with no movement, which
                // also keeps a zero vector out of LookRotation.
                if (p0 == destination || look == Vector3.zero)
                {
                    break;
                }
                else
                {
                    Npc.transform.localRotation = Quaternion.LookRotation(look);
                }

                yield return null;
            }

            npcAnimator.SetTrigger("Land");

            // 물건이 아직 쌓일 것인가?
            if (false == User.Instance.IsVisiting)
            {
                var npcQuest = User.Instance.NpcQuest;
                // The quest is read again on arrival, with the index checked against the list,
                // because it may have changed during the walk.
                NpcQuestModel quest = (null != npcQuest && questIdx < npcQuest.Count) ? npcQuest[questIdx] : null;
                var isCompleted = null != quest && quest.HasReward();
                if (isCompleted)
                {
                    // 퀘스트 완료 / 퀘스트 달성시 에는 인디케이터 표시
                    SetIndicator(true);
                }
                else
                {
                    // This starts while isMoving is still true, so the reveal coroutine waits
                    // until the flag is cleared at the end of this method.
                    ShowBasket(questIdx); // 방문되어 왔는데, 안 쌓이면 무조건 모습 보여주기
                }
            }

            isMoving = false;
        }

        public void Leave()
        {
            StartCoroutine(Leaving());
        }

        IEnumerator Leaving()
        {
            // can't do move onmove
            while (isMoving)
            {
                yield return null;
            }

            isMoving = true;

            Npc.SetActive(true);

            DestroyIndicator();

            // Baskets are taken before the NPC leaves, and the walk waits for that nested
            // coroutine.
            yield return PlayBasketAniCoroutine(true);

            if (null == npcAnimator)
            {
				npcAnimator = Npc.GetComponentInChildren<Animator>();
            }
            npcAnimator.Play("Ok");

            npcAnimator.SetTrigger("Leave");
            // After the Leave trigger, movement starts only once layer 0 has entered the Walk
            // state.
            while (false == npcAnimator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
            {
                yield return null;
            }

            var destination = OutPath.points.Last().p1;
            float time = 0f;
            while (true)
            {
                // stop moving
                if (User.Instance.IsVisiting)
                {
                    break;
                }

                // update deltatime
                time += Time.deltaTime;
                var speed = 0.4f * time;

                // update position
                var p0 = OutPath.GetPositionByT(speed);
                Vector3 oldPos = Npc.transform.position;
                Npc.transform.position = p0;

                // update look
                var look = p0 - oldPos;
                if (p0 == destination || look == Vector3.zero)
                {
                    break;
                }
                else
                {
                    Npc.transform.localRotation = Quaternion.LookRotation(look);
                }

                yield return null;
            }

            // The NPC is reset to Wait and hidden, and its shadow removed, so the next visit
            // starts clean.
            npcAnimator.Play("Wait");
            Npc.SetActive(false);

            DestroyShadow();

            isMoving = false;
        }

        public void ShowBasket(int questIdx)
        {
            StartCoroutine(ShowBasketCoroutine(questIdx));
        }

        IEnumerator ShowBasketCoroutine(int questIdx)
        {
            while (isMoving)
            {
                yield return null;
            }

            isMoving = true;

            DestroyIndicator();

            var npcQuest = User.Instance.NpcQuest;
            NpcQuestModel quest = (null != npcQuest && questIdx < npcQuest.Count) ? npcQuest[questIdx] : null;

            // With no quest or no boxes, the count is 0 and every basket is hidden.
            var boxCount = (null != quest && null != quest.Box) ? quest.Box.Count : 0;
            for (int i = 0; i < Baskets.Count; i++)
            {
                // box 정보 업데이트
                var basket = Baskets[i];
                basket.Clear();

                var basketObject = basket.gameObject;
				// Scale zero keeps each basket invisible until its reveal animation runs.
				basketObject.transform.localScale = Vector3.zero;
                basketObject.SetActive(i < boxCount);
				if (i < boxCount)
				{
					var box = (null != quest.Box && i < quest.Box.Count) ? quest.Box[i] : null;
					// Shown baskets count as in progress whatever StartedAt says.
					basket.Init(true, box, quest.GetHelpedSlot(questIdx, i));
				}
			}

            // 세부표시
            yield return StartCoroutine(PlayBasketAniCoroutine(false));

            isMoving = false;
        }

        void CreateShadow()
        {
            // At most one shadow exists per controller; a missing prefab leaves the NPC without
            // one.
            if (null != shadow)
            {
                return;
            }
            var shadowPrefab = Assets.Load<GameObject>("common/shadow.prefab");
            if (null == shadowPrefab)
            {
                return;
            }

            shadow = Instantiate(shadowPrefab) as GameObject;
            shadow.transform.SetParent(Npc.transform);
            shadow.transform.localPosition = Vector3.zero;

            var shadowScale = 1.0f;
            // Scale depends on the NPC's name; names not listed keep 1.0, and z stays 1.
            switch (Npc.name)
            {
            case "Honey":
                shadowScale = 1.0f;
                break;
            case "Cactus":
                shadowScale = 0.7f;
                break;
            case "Ice":
                shadowScale = 0.9f;
                break;
            case "Palm":
                shadowScale = 1.0f;
                break;
            }
            shadow.transform.localScale = new Vector3(shadowScale, shadowScale, 1);
        }
        void DestroyShadow()
        {
            if (null == shadow)
            {
                return;
            }

            Destroy(shadow);
            shadow = null;
        }

        public void SetIndicator(bool isQuestCompleted)
        {
            // False destroys any existing indicator; true creates one only if none exists.
            if (false == isQuestCompleted)
            {
                if (null != indicator)
                {
                    Destroy(indicator.gameObject);
                    indicator = null;
                }
                return;
            }

            if (null != indicator)
            {
                return;
            }

            var indicatorPrefab = Assets.Load<GameObject>("UI/Prefab/UI/NpcQuestIndicator.prefab");
            if (null == indicatorPrefab)
            {
                return;
            }

            var indicatorObj = Instantiate(indicatorPrefab) as GameObject;
            if (null == indicatorObj)
            {
                return;
            }

            // The prefab is expected to carry a FacilityIndicator, which is pointed at the NPC.
            indicator = indicatorObj.GetComponent<FacilityIndicator>();
            indicator.Target = Npc;
            indicator.Icon.SetActive(true);
        }
        private void DestroyIndicator()
        {
            if (null == indicator)
            {
                return;
            }

            Destroy(indicator.gameObject);
            indicator = null;
        }
        public void SetHelpMelvator(int questIdx, bool active)
        {
            Data.NpcQuestData questData;
            // Hidden while visiting, when not requested, when no quest data exists for questIdx +
            // 1 (e.g. index 0 reads key 1), or when that data's level is above the user's.
            if (User.Instance.IsVisiting ||
                    false == active ||
                    ConstData.Instance.NpcQuest.TryGetValue(questIdx + 1, out questData) == false ||
                    questData.Level > (int)User.Instance.Info.Level)
            {
                if (null != helpMelvator)
                {
                    helpMelvator.SetActive(false);
                }
                return;
            }

            if (null == helpMelvator)
            {
                var objPrefab = Assets.Load<GameObject>("Effect/HelpMelvator2.prefab");
                if (null == objPrefab)
                {
                    return;
                }

                helpMelvator = Instantiate(objPrefab) as GameObject;
                if (null == helpMelvator)
                {
                    return;
                }
                // Parented under BrokenCushion so it appears and disappears with the broken
                // cushion.
                helpMelvator.transform.parent = BrokenCushion.transform;
                helpMelvator.transform.localPosition = HelpMelvatorPosition;
            }
            if (null != helpMelvator)
            {
                helpMelvator.SetActive(true);
            }
        }

        private void SetRepairAnim(int questIdx, bool isRepairing)
        {
            // Any earlier repair watcher is stopped first so only one polls at a time.
            StopCoroutine(SetRepairAnimCoroutineStr);
            if (User.Instance.IsVisiting || !isRepairing)
            {
                if (null != repairAnimObj)
                {
                    repairAnimObj.SetActive(false);
                }
                return;
            }

            // An out-of-range index leaves the effect as it is and starts no watcher.
            if (null == User.Instance.NpcQuest || questIdx >= User.Instance.NpcQuest.Count)
            {
                return;
            }

            StartCoroutine(SetRepairAnimCoroutineStr, questIdx);
        }

        IEnumerator SetRepairAnimCoroutine(int questIdx)
        {
            if (null == repairAnimObj)
            {
                var prefab = Assets.Load<GameObject>("Effect/sitting_mat_repair.prefab");
                if (null == prefab)
                {
                    yield break;
                }
                repairAnimObj = Instantiate(prefab) as GameObject;
                if (null == repairAnimObj)
                {
                    yield break;
                }
                repairAnimObj.transform.parent = BrokenCushion.transform;
                repairAnimObj.transform.localPosition = new Vector3(0.19f, 0f, 0.16f);
            }
            if (null != repairAnimObj)
            {
                repairAnimObj.SetActive(true);
            }

            var quest = User.Instance.NpcQuest[questIdx];
            // Polls once a second; when StartedAt is reached the effect is destroyed, while
            // entering a visit ends the loop and leaves it for the next SetRepairAnim call to
            // hide.
            while (false == User.Instance.IsVisiting)
            {
                var now = Timer.GetTimestamp();
                var remains = quest.StartedAt - now;
                if (remains <= 0)
                {
                    if (null != repairAnimObj)
                    {
                        Destroy(repairAnimObj);
                    }
                    repairAnimObj = null;
                    break;
                }
                yield return new WaitForSeconds(1);
            }
        }
    }
}
