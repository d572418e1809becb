/*
 * Keeps the farm's expansion areas and bridges in step with the user's area data on each farm
 * render. DrawArea finds the area objects under AreaGroup and hides those already expanded. It
 * writes every unexpanded area, plus area "0", into a column-by-row grid. Neighbour info is then
 * built from that grid for each area whose first cell still holds its id, and IsExpandableArea
 * reads that info. DrawBridge creates one object per configured bridge on first use and re-inits
 * each with its repaired flag. ExpandArea opens an area at once and drops its neighbour info.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Trv;
using Melvator.Util;
using Melvator.Data;
using Melvator.Sound;

using Coordinate = Melvator.Farm.Coordinate;
using Define = Melvator.Define;

namespace Melvator.Farm {
    public class AreaManager : MonoBehaviour {
        public List<GameObject> Bridges;
        public GameObject AreaGroup;
        /// <summary>
        /// Maps an area id to its scene object. InitArea fills it lazily, and Clear empties it so
        /// the next render rebuilds it.
        /// </summary>
        public Dictionary< string, GameObject > areaObject;
        /// <summary>
        /// Neighbour info per area id. IsExpandableArea reads it, and ExpandArea removes an area's
        /// entry.
        /// </summary>
        private Dictionary<string, Melvator.Struct.AreaNeighborInfo> weedNeighborInfo;
        public List<GameObject> HelpMelvator;
        /// <summary>
        /// Maps a bridge id to its AreaBridge component. Entries are created once and kept.
        /// </summary>
        private Dictionary<string, AreaBridge> areaBridge = new Dictionary<string, AreaBridge>();

        private void Awake() {
			areaObject = new Dictionary<string, GameObject>();
            weedNeighborInfo = new Dictionary<string, Melvator.Struct.AreaNeighborInfo>();
        }
        void Start() {
            GameEvent.GameEvent.FarmRender += Draw;
        }

        void OnDestroy() {
            GameEvent.GameEvent.FarmRender -= Draw;
        }

        public void TryToFocusBridge(object sender, GameEvent.CommonEventArgs e)
        {
            // Iterates a sorted copy, so bridges are tried in key order.
            var dict = new SortedDictionary<string, AreaBridge>(areaBridge);
            foreach (var kvp in dict)
            {
                kvp.Value.TryToFocus();
            }
        }
		public void Clear()
		{
			if (null == areaObject) {
				areaObject = new Dictionary<string, GameObject>();
            }
			areaObject.Clear ();
            if (null == weedNeighborInfo) {
                weedNeighborInfo = new Dictionary<string, Melvator.Struct.AreaNeighborInfo>();
            }
            weedNeighborInfo.Clear();
        }
        /// <summary>
        /// 描画処理.
        /// </summary>
        void Draw(object sender, GameEvent.CommonEventArgs e) {
            DrawArea();
            DrawBridge();
        }

        void InitArea()
        {
			for (int i = 0; i < AreaGroup.transform.childCount; ++i) {
				var area = AreaGroup.transform.GetChild(i);
				area.gameObject.SetActive(true);
				// Every child gets a ColorObject, but only children with an AreaExtend are
				// indexed, under their AreaId.
				NGUITools.AddMissingComponent<ColorObject>(area.gameObject);
				var comp = area.GetComponent<AreaExtend>();
				if (null != comp) {
					areaObject[comp.AreaId] = area.gameObject;
				}
			}
        }

        /// <summary>
        /// エリア描画.
        /// </summary>
        void DrawArea() {
			// Init data
			if( areaObject.Count <= 0 ) {
				InitArea();
			}
            var area = Farm.Instance.user.Area;
            var data = ConstData.Instance.FarmArea;
            // Cells left null belong to expanded areas or to no area.
            var areaMap = new string[Define.FarmColSize, Define.FarmRowSize];

            foreach (var item in data) {    // 全領域
                var key = item.Key;
                var s = item.Value;

                // No scene object is toggled here for area "0", and it always stays on the grid.
                var isZeroArea = key.Equals("0");
                var isExpanded = (area != null && area.ExpandedAreas != null && area.ExpandedAreas.Contains(key));

                if (!isZeroArea && areaObject.ContainsKey(key)) {
                    // 未開拓は地面を表示、開拓済みはエフェクトを表示
                    areaObject[key].SetActive(!isExpanded);
                }
                // 未開拓のエリアのみ地図に表示する
                if (isZeroArea || !isExpanded) {
                    foreach (var pos in s.Positions) {
                        areaMap[pos.Col, pos.Row] = key;
                    }
                }
            }

            // init neighborInfo
            foreach (var item in data) {    // 全領域
                var key = item.Key;
                var s = item.Value;
                if (s.Positions.Count == 0) continue;

                var pos = s.Positions[0];
                // An area whose first cell on the grid is not its own id, such as an expanded one,
                // gets no new neighbour info.
                if (areaMap[pos.Col, pos.Row] != key) continue;

                // The constructor receives the whole grid and the dictionary that is being filled.
                var info = new Melvator.Struct.AreaNeighborInfo(key, pos.Col, pos.Row, areaMap, weedNeighborInfo);
                weedNeighborInfo[key] = info;
            }
        }

        private void DrawBridge() {
            var prefab = null as GameObject;
            // Without the Bridge prefab, no bridge is created or updated.
            if (!StaticObjects.Instance.UnloadPrefabs.TryGetValue("Bridge", out prefab)) {
                Debug.LogError("Bridge Not Found");
                return;
            }
            if (null == prefab) {
                return;
            }
            var data = ConstData.Instance.FarmBridge;
            foreach (var pair in data) {
                var bridgeId = pair.Key;

                if (!areaBridge.ContainsKey(bridgeId)) {
                    InitBridge(bridgeId, pair.Value, prefab);
                }
                // Runs on every render, so each bridge picks up the current repaired state.
                areaBridge[bridgeId].Init(bridgeId, Farm.Instance.user.Area.IsRepairedBridge(bridgeId));
            }
        }

        private void InitBridge(string bridgeId, Data.FarmBridgeData data, GameObject prefab) {
            var bridgeObj = Instantiate(prefab) as GameObject;
            bridgeObj.SetActive(true);

            bridgeObj.transform.parent = this.AreaGroup.transform;
            bridgeObj.transform.position = Coordinate.CalcStructPosition(data.Col, data.Row, 3, 3);
            var bridge = bridgeObj.AddComponent<AreaBridge>();
            areaBridge.Add(bridgeId, bridge);
        }
        /// <summary>
        /// 開拓可能かを判定する.
        /// </summary>
        public bool IsExpandableArea(string areaId) {
            // An area with no neighbour info is not expandable. This includes one already expanded
            // or one skipped by the last DrawArea.
            return weedNeighborInfo.ContainsKey(areaId) && weedNeighborInfo[areaId].IsExpandable();
        }

        /// <summary>
        /// エリア開拓.
        /// </summary>
        public void ExpandArea(string areaId) {
            // 表示変更
            GameObject areaObj;
            // An unknown area id does nothing, and no sound plays.
            if (!areaObject.TryGetValue(areaId, out areaObj)) return;

            Melvator.Struct.AreaNeighborInfo info = null;
            if( weedNeighborInfo.TryGetValue(areaId, out info) ) {
                // The neighbour info is told of the expansion before it is removed.
                info.OnExpand();
                weedNeighborInfo.Remove(areaId);
            }

            var comp = areaObj.GetComponent< AreaExtend >();
            if( null != comp ) {
                comp.Open();
            }

            //開拓SE鳴らす
            SoundManager.Instance.PlaySound( "se005_farm_extend.ogg", SoundType.E_EFFECT_TYPE );

            // Hiding the object matches what DrawArea does for expanded areas.
            areaObj.SetActive(false);
        }
    }
}
