using UnityEngine;

/// <summary>
/// A cell of the path-finding grid (TilePath's A*): whether units may walk over it, its place, and the costs and
/// parent of the last search that reached it.
/// </summary>
public class Node
{
    public bool blocked;
    public Vector3 position;
    public int gridX;
    public int gridY;

    public int gCost;
    public int hCost;
    public Node parent;

    public Node(bool blocked, Vector3 position, int gridX, int gridY)
    {
        this.blocked = blocked;
        this.position = position;
        this.gridX = gridX;
        this.gridY = gridY;
    }

    public int fCost
    {
        get
        {
            return this.gCost + this.hCost;
        }
    }

    /// <summary>
    /// The node's place in the Heap that holds it.
    /// </summary>
    public int HeapIndex { get; set; }

    /// <summary>
    /// Which of two nodes the search takes first: the lower total cost, then the lower distance to the target.
    /// </summary>
    public int CompareTo(Node other)
    {
        int compare = this.fCost.CompareTo(other.fCost);
        if (compare == 0)
        {
            compare = this.hCost.CompareTo(other.hCost);
        }
        return compare;
    }
}
