using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.UI.Screen;
using Melvator.UnityUtils;

namespace Melvator.Util
{
    /// <summary>
    /// The objects and flags of the scene that the farm, its objects and the screens share: the scene's UI root and
    /// farm root, the loaded atlases, fonts, textures and preloaded prefabs, the locks of the produce and gather
    /// drags, the selection of the edit mode, pools, and the remaining times of the events.
    /// </summary>
    public class StaticObjects : MonoBehaviour
    {
        private static StaticObjects instance;
        private static UIRoot uiRoot;

        // Set in the scene.
        public GameObject FarmObj;
        public GameObject PreloadContainer;
        public UIPanel FloatingProductPanel;
        public Material MaskMaterial;
        public int butterflyLimit = 5;

        public static StaticObjects Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<StaticObjects>();
                    if (instance == null)
                    {
                        instance = new GameObject("StaticObjects").AddComponent<StaticObjects>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The NGUI root of the scene, under which the screens and the floating UI live (made if the scene has none).
        /// </summary>
        public static UIRoot UIRoot
        {
            get
            {
                if (uiRoot == null)
                {
                    uiRoot = FindObjectOfType<UIRoot>();
                    if (uiRoot == null)
                    {
                        uiRoot = new GameObject("UI Root").AddComponent<UIRoot>();
                    }
                }
                return uiRoot;
            }
        }

        // Atlases and font loaded by UIHelper.
        public UIAtlas UIAtlas { get; set; }
        public UIAtlas ItemAtlas { get; set; }
        public UIAtlas FacilityAtlas { get; set; }
        public UIAtlas DecoAtlas { get; set; }
        public Font CurrentFont { get; set; }

        /// <summary>
        /// UIHelper.Init has loaded the atlases.
        /// </summary>
        public bool UIHelperInit
        {
            get
            {
                return this.UIAtlas != null && this.ItemAtlas != null && this.FacilityAtlas != null;
            }
        }

        // Preloaded assets.
        public Dictionary<string, GameObject> UnloadPrefabs { get; private set; }
        public Dictionary<string, Texture> LoadedTextures { get; private set; }
        public Dictionary<string, Shader> ShaderCache { get; set; }
        public GameObject FarmUIPreload { get; set; }
        public bool IsLoaded { get; set; }
        public int CacheHelperRetryCount { get; set; }

        // Locks of the produce and gather drags over fields and livestock, and the count of the dragged item left.
        public bool FieldProduceLock { get; set; }
        public bool FieldGatherLock { get; set; }
        public bool LivestockProduceLock { get; set; }
        public bool LivestockGatherLock { get; set; }
        public bool FirstProduce { get; set; }
        public int FieldLivestockUsingCount { get; set; }

        // Edit mode.
        public List<FacilityEditInfo> FacilitySelected { get; set; }
        public HashSet<string> FacilitySelectedObjectId { get; private set; }
        public GameObject SelectedObj { get; set; }
        public List<Fence> FenceList { get; set; }
        public int TotalDP { get; set; }
        public int UsingDP { get; set; }

        // Pools and effects.
        public List<DropItem> DropItemPool { get; private set; }
        public int DropItemCount { get; set; }
        public List<Effect.Effect> EffectList { get; private set; }
        public List<GameObject> butterflyList { get; private set; }

        // Happy seconds.
        public HappySecondsObject HappySecondsObject { get; set; }
        public List<HappySecondsIndicator> HappySecondsIndicatorList { get; set; }
        public HappySecondsReceiveAllButton HappySecondsReceiveAllButton { get; set; }
        public int happySecondsSoundCount { get; set; }

        // Adventure and other screens.
        public long AdvRemainTime { get; set; }
        public bool IsAdvDoingAction { get; set; }
        public bool IsExpWithdrawStarted { get; set; }
        public bool IsFarmPaused { get; set; }
        public int LastPamphletPage { get; set; }
        public bool TerrainSyncTest { get; set; }

        /// <summary>
        /// The open web page (ShowWebView), or null.
        /// </summary>
        public GameObject WebviewObject { get; private set; }

        public StaticObjects()
        {
            this.UnloadPrefabs = new Dictionary<string, GameObject>();
            this.LoadedTextures = new Dictionary<string, Texture>();
            this.FacilitySelected = new List<FacilityEditInfo>();
            this.FacilitySelectedObjectId = new HashSet<string>();
            this.FenceList = new List<Fence>();
            this.DropItemPool = new List<DropItem>();
            this.EffectList = new List<Effect.Effect>();
            this.butterflyList = new List<GameObject>();
            this.HappySecondsIndicatorList = new List<HappySecondsIndicator>();
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// The time left of the weekly event quest, or empty when there is none.
        /// </summary>
        public string EventQuestWeeklyRemainTimeStr
        {
            get
            {
                User user = User.Instance;
                return user.EventQuestWeekly == null ? string.Empty : RemainTimeString(user.EventQuestWeekly.EndAt);
            }
        }

        /// <summary>
        /// The time left of the monthly event quest, or empty when there is none.
        /// </summary>
        public string EventQuestMonthlyRemainTimeStr
        {
            get
            {
                User user = User.Instance;
                return user.EventQuestMonthly == null ? string.Empty : RemainTimeString(user.EventQuestMonthly.EndAt);
            }
        }

        /// <summary>
        /// The time left of the newbie event (it lasts "EventNewbieDuration" seconds of SettingData from its start),
        /// or empty when there is none or it has no end.
        /// </summary>
        public string EventNewbieRemainTimeStr
        {
            get
            {
                User user = User.Instance;
                int duration = SettingData.GetSettingValueAsInteger("EventNewbieDuration", 0);
                if (user.EventNewbie == null || user.EventNewbie.IsCompleted || duration <= 0)
                {
                    return string.Empty;
                }
                return RemainTimeString(user.EventNewbie.StartedAt + duration);
            }
        }

        private static string RemainTimeString(long endAt)
        {
            long remains = endAt - Timer.GetTimestamp();
            if (remains < 0)
            {
                return string.Empty;
            }
            return Timer.ToString(remains);
        }

        /// <summary>
        /// Shows the page over the game; there is no in-app browser here, so the page is handed to the system
        /// (Application.OpenURL) and WebviewObject stands for it until DestroyWebView.
        /// </summary>
        public void ShowWebView(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            DestroyWebView();

            this.WebviewObject = new GameObject("WebView");
            this.WebviewObject.transform.parent = UIRoot.transform;
            Application.OpenURL(url);
        }

        public void DestroyWebView()
        {
            if (this.WebviewObject != null)
            {
                Destroy(this.WebviewObject);
            }
            this.WebviewObject = null;
        }
    }
}
