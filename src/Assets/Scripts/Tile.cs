using Melvator.Farm;
using UnityEngine;

/// <summary>
/// A cell of the farm's grid (TileMgr): the building and the floor that stand on it, and, as a path-finding node,
/// whether units may walk over it. A facility also says for each of its cells whether units may walk there
/// (SetLandable); FarmTerrain marks the path grid from it.
/// </summary>
public class Tile : Node
{
    public Tile(bool blocked, Vector3 position, int gridX, int gridY) : base(blocked, position, gridX, gridY)
    {
    }

    /// <summary>
    /// The building on the cell (any facility but a floor).
    /// </summary>
    public Facility Facility { get; private set; }

    /// <summary>
    /// The floor decoration on the cell.
    /// </summary>
    public Facility Floor { get; private set; }

    /// <summary>
    /// Units may not walk over this cell of the building that stands on it (a floor never keeps them off).
    /// </summary>
    public bool IsBuildingBlocked { get; private set; }

    public void SetBuilding(Facility facility)
    {
        if (facility == null)
        {
            return;
        }

        if (EditModeBase.IsFloorType(facility.Data))
        {
            this.Floor = facility;
        }
        else
        {
            this.Facility = facility;
        }
    }

    public Facility GetBuilding(bool isFloor = false)
    {
        return isFloor ? this.Floor : this.Facility;
    }

    /// <summary>
    /// Takes the facility off the cell (its building or its floor).
    /// </summary>
    public void ClearBuilding(Facility facility)
    {
        if (facility == null)
        {
            return;
        }

        if (object.ReferenceEquals(this.Facility, facility))
        {
            this.Facility = null;
            this.IsBuildingBlocked = false;
        }
        if (object.ReferenceEquals(this.Floor, facility))
        {
            this.Floor = null;
        }
    }

    /// <summary>
    /// The facility stands on this cell.
    /// </summary>
    public bool IsInExist(Facility facility)
    {
        return facility != null && (object.ReferenceEquals(this.Facility, facility) || object.ReferenceEquals(this.Floor, facility));
    }

    /// <summary>
    /// Records whether units may walk over this cell of the building (a floor records nothing). cellIndex is the cell's
    /// number among the facility's cells (the n of its model's "Walk{n}" markers), from which the caller has found
    /// blocked. Answers false when the facility doesn't stand on the cell, so that the caller counts only its cells.
    /// </summary>
    public bool SetLandable(Facility facility, bool blocked, int cellIndex)
    {
        if (!this.IsInExist(facility))
        {
            return false;
        }

        if (object.ReferenceEquals(this.Facility, facility))
        {
            this.IsBuildingBlocked = blocked;
        }
        return true;
    }

    /// <summary>
    /// Empties the cell: no building, no floor, free to walk over.
    /// </summary>
    public void Clear()
    {
        this.Facility = null;
        this.Floor = null;
        this.IsBuildingBlocked = false;
        this.blocked = false;
        this.gCost = 0;
        this.hCost = 0;
        this.parent = null;
    }
}
