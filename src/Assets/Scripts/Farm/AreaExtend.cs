using Melvator.Data;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// An area of the farm not yet expanded (a child of AreaManager.AreaGroup, AreaId set in the scene). A tap on an
    /// obstacle standing on it opens the expansion of the area when it may be expanded now, else says that it can't be
    /// (at most once a second per area). Open frees the expanded area's cells for the walking units.
    /// </summary>
    public class AreaExtend : MonoBehaviour
    {
        private const float MessageInterval = 1.0f;

        public string AreaId;

        public void OnClickByObstacle()
        {
            if (string.IsNullOrEmpty(this.AreaId) || User.Instance.IsVisiting)
            {
                return;
            }

            AreaManager areaManager = Farm.Instance.AreaManager;
            if (areaManager != null && areaManager.IsExpandableArea(this.AreaId) && User.Instance.IsExpandableArea(this.AreaId))
            {
                AreaExtendUI ui = UIManager.Instance.Open<AreaExtendUI>();
                if (ui != null)
                {
                    ui.Show(this.AreaId);
                }
                return;
            }

            float shownAt;
            if (Farm.Instance.FloatingMessageTimeForAreaObstacle.TryGetValue(this.AreaId, out shownAt) && Time.time - shownAt < MessageInterval)
            {
                return;
            }
            Farm.Instance.FloatingMessageTimeForAreaObstacle[this.AreaId] = Time.time;
            FloatingMessage.Create(ResultType.NotAvailableArea, this.gameObject);
        }

        /// <summary>
        /// The area has been expanded: its cells are walkable but where a building (an obstacle) still stands.
        /// </summary>
        public void Open()
        {
            FarmAreaData areaData;
            if (Farm.Instance == null || Farm.Instance.Terrain == null || Farm.Instance.Terrain.Tiles == null
                || string.IsNullOrEmpty(this.AreaId) || !ConstData.Instance.FarmArea.TryGetValue(this.AreaId, out areaData) || areaData.Positions == null)
            {
                return;
            }

            TileMgr tiles = Farm.Instance.Terrain.Tiles;
            foreach (AreaPositionData position in areaData.Positions)
            {
                Tile tile = tiles.GetTileByIndex(position.Col, position.Row);
                bool blocked = tile != null && tile.Facility != null && tile.IsBuildingBlocked;
                tiles.MarkWorld(null, position.Col, position.Row, blocked);
            }
        }
    }
}
