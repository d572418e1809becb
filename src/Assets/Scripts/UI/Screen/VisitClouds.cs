using System.Collections;
using UnityEngine;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// The clouds that cover the screen while the game moves between farms (and leaves the title), with a tip and
    /// the loading percent. Create makes them (or takes the ones on screen), Close covers the screen, Open parts the
    /// clouds over the loaded farm and removes them.
    /// </summary>
    public class VisitClouds : MonoBehaviour
    {
        private const string PrefabPath = "UI/Prefab/UI/VisitClouds.prefab";

        public GameObject Clouds;
        public GameObject Tip;
        public UILabel LabelTip;
        public GameObject LoadingPercent;
        public UILabel LabelLoadingPercent;
        public float AnimationTime = 0.5f;

        /// <summary>
        /// The clouds on screen, or null.
        /// </summary>
        public static VisitClouds Instance { get; private set; }

        /// <summary>
        /// The visited farm has happy seconds in progress (set by FriendFarmUI, cleared back on the own farm).
        /// </summary>
        public static bool HasHappySeconds { get; set; }

        private int percent;

        /// <summary>
        /// Makes the clouds, or takes the ones on screen; closed: they cover the screen at once.
        /// </summary>
        public static VisitClouds Create(bool closed = false)
        {
            if (Instance == null)
            {
                UIRoot root = StaticObjects.UIRoot;
                GameObject prefab = Assets.Load<GameObject>(PrefabPath);
                if (root == null || prefab == null)
                {
                    return null;
                }

                GameObject go = NGUITools.AddChild(root.gameObject, prefab);
                go.name = "VisitClouds";
                VisitClouds clouds = go.GetComponent<VisitClouds>();
                if (clouds == null)
                {
                    clouds = go.AddComponent<VisitClouds>();
                }
                UIHelper.ChangeFont(go);
                Instance = clouds;
            }

            Instance.StopAllCoroutines();
            Instance.SetClosed(closed);
            return Instance;
        }

        /// <summary>
        /// The clouds cover the screen (drifting in when animated).
        /// </summary>
        public static void Close(bool animated)
        {
            if (Instance == null)
            {
                return;
            }

            Instance.StopAllCoroutines();
            if (animated && Instance.gameObject.activeInHierarchy)
            {
                Instance.StartCoroutine(Instance.CloseCoroutine());
            }
            else
            {
                Instance.SetClosed(true);
            }
        }

        /// <summary>
        /// The clouds part over the farm and are removed; on the first load they wait until the farm is drawn.
        /// </summary>
        public static void Open(bool isFirstLoad, bool isVisiting)
        {
            if (Instance == null)
            {
                return;
            }

            if (!isVisiting)
            {
                HasHappySeconds = false;
            }

            Instance.StopAllCoroutines();
            if (Instance.gameObject.activeInHierarchy)
            {
                Instance.StartCoroutine(Instance.OpenCoroutine(isFirstLoad));
            }
            else
            {
                Instance.Remove();
            }
        }

        public static void ShowTip()
        {
            if (Instance == null)
            {
                return;
            }

            if (Instance.LabelTip != null && L._TipScriptList != null && L._TipScriptList.Count > 0)
            {
                Instance.LabelTip.text = L._TipScriptList[Random.Range(0, L._TipScriptList.Count)];
            }
            if (Instance.Tip != null)
            {
                Instance.Tip.SetActive(true);
            }
        }

        public static void HideTip()
        {
            if (Instance != null && Instance.Tip != null)
            {
                Instance.Tip.SetActive(false);
            }
        }

        public static void SetActiveLoadingPercent(bool active)
        {
            if (Instance == null)
            {
                return;
            }

            if (active)
            {
                Instance.SetPercent(0);
            }
            if (Instance.LoadingPercent != null)
            {
                Instance.LoadingPercent.SetActive(active);
            }
        }

        public static void ProgressLoadingPercent(int percent)
        {
            if (Instance != null)
            {
                Instance.SetPercent(percent);
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void SetPercent(int value)
        {
            this.percent = Mathf.Clamp(value, 0, 100);
            if (this.LabelLoadingPercent != null)
            {
                this.LabelLoadingPercent.text = string.Format("{0}%", this.percent);
            }
        }

        private void SetClosed(bool closed)
        {
            if (this.Clouds != null)
            {
                this.Clouds.SetActive(closed);
            }
        }

        private IEnumerator CloseCoroutine()
        {
            if (this.Clouds != null)
            {
                this.Clouds.SetActive(true);
            }
            yield return new WaitForSeconds(this.AnimationTime);
            SetClosed(true);
        }

        private IEnumerator OpenCoroutine(bool isFirstLoad)
        {
            while (isFirstLoad && Farm.Farm.Instance != null && !Farm.Farm.Instance.IsFarmLoaded)
            {
                yield return null;
            }

            HideTip();
            SetActiveLoadingPercent(false);
            yield return new WaitForSeconds(this.AnimationTime);
            SetClosed(false);
            Remove();
        }

        private void Remove()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            Destroy(gameObject);
        }
    }
}
