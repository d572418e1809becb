/*
 * Places a beehive livestock object in its owning cage and drives its look from its production
 * state. Start attaches a LivestockUnit, caches the optional Normal and Complete child models,
 * then calls SetInfo. SetInfo either starts the inherited production coroutine or, when viewing
 * another user's farm, works out the state once from the model's production timestamp. The Idle,
 * InProgress and Complete overrides each choose an animation and which of the two child models is
 * shown.
 */
using System.Collections;
using UnityEngine;
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm.Unit;

namespace Melvator.Farm {
    /// <summary>
    /// ミツバチの養蜂箱
    /// </summary>
    public class LivestockBee : Livestock {
        /// <summary>
        /// Optional child models. They stay null when the child is missing, and every use checks
        /// for null.
        /// </summary>
        private GameObject normal;
        private GameObject complete;

        void Start() {
            // Unit
            unit = gameObject.AddComponent<LivestockUnit>();
            if (null != unit) {
                unit.OwnerCage = GetCage();
            }
            unit.SetAnimator(GetComponentInChildren<Animator>());
            if (transform.FindChild("Normal") != null) {
                normal = transform.FindChild("Normal").gameObject;
            }
            if (transform.FindChild("Complete") != null) {
                complete = transform.FindChild("Complete").gameObject;
            }
            SetInfo();
        }
        public void SetInfo() {
            // Clears any drag in progress before the object is moved back to its computed slot.
            dragSemaphore = 0;
            isDragging = false;
            transform.position = GetPosition();

            if (User.Instance.IsVisiting) {
                // 他のユーザーの場合：状態を更新する
                StopAllCoroutines();
                var itemData = null as ItemData;
                // Having no producing item counts as Idle. So does an item id that is missing from
                // the constant item table.
                if (Model.Producing.Count == 0 || !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData)) {
                    State = FacilityState.Idle;
                } else {
                    var currentTime = Melvator.Util.Timer.GetTimestamp();
                    var spendTime = (int)(currentTime - Model.ProducingAt);
                    // Example: ProductionTime 600 with ProducingAt 700 seconds ago gives 600 - 700
                    // = -100, so State becomes Complete. With ProducingAt 200 seconds ago it gives
                    // 400, so State becomes InProgress.
                    remainTime = itemData.ProductionTime - spendTime;
                    State = remainTime <= 0 ? FacilityState.Complete : FacilityState.InProgress;
                }
            } else {
                // それ以外の場合は作業開始
                StartCoroutine(CoroutineProducing);
            }
        }
        protected override IEnumerator Idle() {
            unit.PlayAni(StateType.Hungry.ToString());
            if (null != normal) normal.SetActive(true);
            if (null != complete) complete.SetActive(false);
            yield return null;
        }
        protected override IEnumerator InProgress() {
            unit.PlayAni(StateType.Idle1.ToString());
            if (normal != null) normal.SetActive(true);
            if (complete != null) complete.SetActive(false);
            yield return null;
        }
        protected override IEnumerator Complete() {
            unit.PlayAni(StateType.Hungry.ToString());
            // The finished state swaps the Normal model for the Complete one. The other two states
            // show Normal.
            if (normal != null) normal.SetActive(false);
            if (complete != null) complete.SetActive(true);
            yield return null;
        }
        /// <summary>
        /// 配置座標（暫定）
        /// </summary>
        protected override Vector3 GetPosition() {
            if (string.IsNullOrEmpty(Model.Cage)) {
                return new Vector3(0, -3, 0);
            }
            if (!Farm.Instance.Terrain.Facilities.ContainsKey(Model.Cage)) {
                return new Vector3(0, -3, 0);
            }
            var cage = Farm.Instance.Terrain.Facilities[Model.Cage];
            // The slot is this object's position in the cage's livestock id list. An id that is
            // not listed gives -1 and the fallback point.
            var index = cage.Model.Livestocks.IndexOf(ObjectId);
            if (index == -1) {
                return new Vector3(0, -3, 0);
            }
            // Slot offsets around the cage: index 0 is the centre, and indexes 1 to 4 are the four
            // diagonal corners one unit away on x and z. Example: index 2 gives cage position +
            // (-1, 0, 1).
            var lst_pos = new Vector3[] {
                new Vector3(0.0f,0,0f), 
                new Vector3(-1.0f, 0, -1.0f), 
                new Vector3(-1.0f, 0, 1.0f), 
                new Vector3(1.0f, 0, -1.0f), 
                new Vector3(1.0f, 0, 1.0f),
            };
            if (lst_pos.Length > index) {
                return cage.transform.position + lst_pos[index];
            }
            // A sixth or later animal has no slot. It gets the same fallback point as a missing
            // cage.
            return new Vector3(0, -3, 0);
        }
    }
}
