using System.Collections.Generic;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.Farm
{
    /// <summary>
    /// The farm's grid (Tiles) and the facilities placed on it (Facilities, by object id). A placed facility stands on
    /// the cells of its size from (col, row), and the path grid of the walking units follows it: its cells are blocked
    /// but for those its model marks as walkable. Livestock and Melvators are registered but stand on no cell: they walk.
    /// </summary>
    public class FarmTerrain
    {
        private readonly int colSize;
        private readonly int rowSize;

        public FarmTerrain(int colSize, int rowSize)
        {
            this.colSize = colSize;
            this.rowSize = rowSize;
        }

        public TileMgr Tiles { get; private set; }

        public Dictionary<string, Facility> Facilities { get; private set; }

        /// <summary>
        /// Builds the empty grid.
        /// </summary>
        public void Init()
        {
            this.Tiles = new TileMgr(this.colSize, this.rowSize);
            this.Facilities = new Dictionary<string, Facility>();
        }

        /// <summary>
        /// Takes every facility off the farm and empties the grid (before another farm is drawn).
        /// </summary>
        public void Clear()
        {
            if (this.Facilities != null)
            {
                this.Facilities.Clear();
            }
            if (this.Tiles != null)
            {
                this.Tiles.Clear();
            }
        }

        /// <summary>
        /// Places the facility at (col, row) under its object id. A facility registered before under the same id (the
        /// object an upgrade replaces, or this one at its former place) is taken off first.
        /// </summary>
        public void AddFacility(string objectId, Facility facility, int col, int row)
        {
            if (string.IsNullOrEmpty(objectId) || facility == null)
            {
                return;
            }

            Facility registered;
            if (this.Facilities.TryGetValue(objectId, out registered) && !object.ReferenceEquals(registered, null))
            {
                this.TakeOffTiles(registered, registered.Col, registered.Row);
            }

            this.Facilities[objectId] = facility;

            if (!IsStanding(facility))
            {
                return;
            }

            this.Tiles.SetFacilityTile(col, row, facility);
            for (int i = col; i < col + facility.ColSize; i++)
            {
                for (int j = row; j < row + facility.RowSize; j++)
                {
                    Tile tile = this.Tiles.GetTileByIndex(i, j);
                    if (tile != null && object.ReferenceEquals(tile.Facility, facility))
                    {
                        this.Tiles.MarkWorld(facility, i, j, tile.IsBuildingBlocked);
                    }
                }
            }

            // the road cells of a decoration stay walkable
            Deco deco = facility as Deco;
            if (deco != null)
            {
                deco.MarkWorld();
            }
        }

        /// <summary>
        /// Takes the facility of the object id off the farm; (col, row) is where it stood.
        /// </summary>
        public void RemoveFacility(string objectId, int col, int row)
        {
            if (string.IsNullOrEmpty(objectId) || this.Facilities == null)
            {
                return;
            }

            Facility facility;
            if (!this.Facilities.TryGetValue(objectId, out facility))
            {
                return;
            }

            this.Facilities.Remove(objectId);
            if (!object.ReferenceEquals(facility, null))
            {
                this.TakeOffTiles(facility, col, row);
            }
        }

        /// <summary>
        /// Livestock and Melvators walk about and don't take their cells.
        /// </summary>
        private static bool IsStanding(Facility facility)
        {
            if (facility.Data == null)
            {
                return false;
            }
            return facility.Data.Type != FacilityType.Livestock && facility.Data.Type != FacilityType.Melvator;
        }

        /// <summary>
        /// Clears the cells of the facility from (col, row) (as far as its larger side, for it may have turned since) and
        /// frees them for walking, unless the world itself keeps units off them.
        /// </summary>
        private void TakeOffTiles(Facility facility, int col, int row)
        {
            if (facility.Data == null)
            {
                return;
            }

            int size = facility.ColSize > facility.RowSize ? facility.ColSize : facility.RowSize;
            for (int i = col; i < col + size; i++)
            {
                for (int j = row; j < row + size; j++)
                {
                    Tile tile = this.Tiles.GetTileByIndex(i, j);
                    if (tile != null && object.ReferenceEquals(tile.Facility, facility))
                    {
                        this.Tiles.MarkWorld(facility, i, j, this.IsWorldBlocked(i, j));
                    }
                }
            }

            this.Tiles.ClearFacilityTile(col, row, facility);
        }

        /// <summary>
        /// The cell belongs to a bridge not yet repaired or to an area not yet expanded of the farm on show.
        /// </summary>
        private bool IsWorldBlocked(int col, int row)
        {
            UserSchema user = Farm.Instance != null ? Farm.Instance.user : null;
            if (user == null || user.Area == null)
            {
                return false;
            }

            foreach (KeyValuePair<string, FarmBridgeData> pair in ConstData.Instance.FarmBridge)
            {
                FarmBridgeData bridge = pair.Value;
                if (bridge == null || user.Area.IsRepairedBridge(pair.Key))
                {
                    continue;
                }
                if (col >= bridge.AreaCol && col < bridge.AreaCol + bridge.AreaColSize && row >= bridge.AreaRow && row < bridge.AreaRow + bridge.AreaRowSize)
                {
                    return true;
                }
            }

            foreach (KeyValuePair<string, FarmAreaData> pair in ConstData.Instance.FarmArea)
            {
                if (pair.Value == null || pair.Value.Positions == null || (user.Area.ExpandedAreas != null && user.Area.ExpandedAreas.Contains(pair.Key)))
                {
                    continue;
                }
                foreach (AreaPositionData position in pair.Value.Positions)
                {
                    if (position.Col == col && position.Row == row)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
