using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// On a followed friend's farm, marks the decorations worth touching for happy seconds: those still under their
    /// touch limit that reduce the most time, as many as the touches left today.
    /// </summary>
    public class HappySecondsRecommendIndicator
    {
        private const string PrefabPath = "UI/Prefab/UI/HappySecondsRecommendIndicator.prefab";

        private static HappySecondsRecommendIndicator instance;

        private readonly Dictionary<string, GameObject> indicators = new Dictionary<string, GameObject>();
        private readonly HashSet<string> touched = new HashSet<string>();

        public static HappySecondsRecommendIndicator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HappySecondsRecommendIndicator();
                }
                return instance;
            }
        }

        /// <summary>
        /// A farm has been loaded: forgets the touches of the previous farm and marks the decorations of this one.
        /// </summary>
        public void InitHappySecondsDecos()
        {
            this.touched.Clear();
            UpdateRecommendIndicators();
        }

        /// <summary>
        /// Marks the decorations again (after a touch, a follow or an unfollow).
        /// </summary>
        public void UpdateRecommendIndicators()
        {
            RemoveIndicators();

            User user = User.Instance;
            if (!user.IsVisiting || Farm.Farm.Instance == null || Farm.Farm.Instance.Terrain == null)
            {
                return;
            }

            if (!user.IsVisitingNpc && (user.Follows == null || !user.Follows.Contains(user.VisitingUserId)))
            {
                return;
            }

            int touchRemains = HappySecondsObject.Instance.TouchRemains;
            if (touchRemains <= 0)
            {
                return;
            }

            List<Facility> candidates = new List<Facility>();
            foreach (KeyValuePair<string, Facility> pair in Farm.Farm.Instance.Terrain.Facilities)
            {
                Facility facility = pair.Value;
                if (facility == null || facility.Data == null || facility.Model == null)
                {
                    continue;
                }

                if (facility.Data.Type != FacilityType.Deco || facility.Model.IsStored || this.touched.Contains(facility.ObjectId))
                {
                    continue;
                }

                if (!user.IsVisitingNpc && GetTouchCount(user, facility.ObjectId) >= facility.Data.HappySecondTouchLimitCnt)
                {
                    continue;
                }

                candidates.Add(facility);
            }

            foreach (Facility facility in candidates.OrderByDescending(x => HappySecondsHelper.CalcReduceTime(x.DataId)).Take(touchRemains))
            {
                CreateIndicator(facility);
            }
        }

        /// <summary>
        /// The decoration has been touched: it is no longer recommended.
        /// </summary>
        public void OnSuccessHappySeconds(string objectId)
        {
            this.touched.Add(objectId);
            UpdateRecommendIndicators();
        }

        /// <summary>
        /// The seconds that a touch on the decoration takes off the friend's production.
        /// </summary>
        public int GetReduceTime(string objectId)
        {
            Facility facility;
            if (Farm.Farm.Instance == null || Farm.Farm.Instance.Terrain == null
                || !Farm.Farm.Instance.Terrain.Facilities.TryGetValue(objectId, out facility) || facility == null)
            {
                return 0;
            }

            return HappySecondsHelper.CalcReduceTime(facility.DataId);
        }

        /// <summary>
        /// Removes the marks and forgets the touches (the farm is being left).
        /// </summary>
        public void Clear()
        {
            RemoveIndicators();
            this.touched.Clear();
        }

        private static int GetTouchCount(User user, string objectId)
        {
            IEnumerable<HappySecondsInfo> received = user.VisitingUserReceivedHappySeconds;
            if (received == null)
            {
                return 0;
            }

            return received.Count(x => x.ObjectId == objectId);
        }

        private void CreateIndicator(Facility facility)
        {
            UIRoot root = StaticObjects.UIRoot;
            GameObject prefab = Assets.Load<GameObject>(PrefabPath);
            if (root == null || prefab == null)
            {
                return;
            }

            GameObject go = NGUITools.AddChild(root.gameObject, prefab);
            go.name = "HappySecondsRecommendIndicator";
            FacilityIndicator indicator = go.GetComponent<FacilityIndicator>();
            if (indicator == null)
            {
                indicator = go.AddComponent<FacilityIndicator>();
            }

            indicator.Target = facility.gameObject;
            indicator.PositionOffset.y = facility.Data.Height;
            this.indicators[facility.ObjectId] = go;
        }

        private void RemoveIndicators()
        {
            foreach (GameObject go in this.indicators.Values)
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
            this.indicators.Clear();
        }
    }
}
