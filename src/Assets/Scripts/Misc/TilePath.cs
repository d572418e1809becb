/*
 * Runs A* over TileMgr's tile grid, using each tile as a Node with gCost, hCost and parent. These
 * search values are written directly onto the shared tile objects. GetNeighbours stops diagonal
 * moves past blocked orthogonal cells. A found route comes back as a linked WayPoint chain that
 * starts at the first step after the start and ends at the target.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 목적지까지 가는 경로
/// </summary>
public class WayPoint
{
  public Vector3 position;
  public WayPoint next;

  public WayPoint(Vector3 position, WayPoint next)
  {
    this.position = position;
    this.next = next;
  }
}

public class TilePath
{
  public Tile[,] Tiles;
  public TileMgr TileMgr;

  public TilePath(TileMgr tileMgr)
  {
    this.TileMgr = tileMgr;
    this.Tiles = tileMgr.Tiles;
  }

  //Get the neighbours of a node in the grid
  public List<Node> GetNeighbours(Node node)
  {
    if (this.TileMgr == null)
      return null;

    var neighbours = new List<Node>();
    // For each blocked orthogonal neighbour, its two side cells are collected and later removed
    // from the result. For node (5,5) with (5,6) blocked, this excludes (4,6) and (6,6), so the
    // path cannot cut that corner.
    var colliders = new List<Node>();

    for (var i = -1; i <= 1; i++)
    {
      if (i == 0)
        continue;

      var checkX = node.gridX;
      var checkY = node.gridY + i;

      if (this.TileMgr.Check(checkX, checkY) && Tiles[checkX, checkY].blocked)
      {
        for (var k = -1; k <= 1; k++)
        {
          if (k == 0)
            continue;

          if (this.TileMgr.Check(checkX + k, checkY) && !colliders.Contains(Tiles[checkX + k, checkY]))
            colliders.Add(Tiles[checkX + k, checkY]);
        }
      }
    }

    for (var i = -1; i <= 1; i++)
    {
      if (i == 0)
        continue;

      var checkX = node.gridX + i;
      var checkY = node.gridY;

      if (this.TileMgr.Check(checkX, checkY) && Tiles[checkX, checkY].blocked)
      {
        for (var k = -1; k <= 1; k++)
        {
          if (k == 0)
            continue;

          if (this.TileMgr.Check(checkX, checkY + k) && !colliders.Contains(Tiles[checkX, checkY + k]))
            colliders.Add(Tiles[checkX, checkY + k]);
        }
      }
    }

    for (var x = -1; x <= 1; x++)
    {
      for (var y = -1; y <= 1; y++)
      {
        if (x == 0 && y == 0)
          continue;

        var checkX = node.gridX + x;
        var checkY = node.gridY + y;

        if (this.TileMgr.Check(checkX, checkY))
        {
          neighbours.Add(Tiles[checkX, checkY]);
        }
      }
    }

    for (var i = 0; i < neighbours.Count; ++i)
    {
      if (colliders.Contains(neighbours[i]))
      {
        // Steps the index back so the element shifted into this slot is still checked.
        neighbours.RemoveAt(i);
        --i;
      }
    }

    return neighbours;
  }

  public Node NodeFromWorldPoint(Vector3 worldPosition)
  {
    if (this.TileMgr == null)
      return null;

    // World x/z becomes a clamped fraction of the grid, then a rounded index. On a 20-wide grid, x
    // = 2.5 gives 0.125, and RoundToInt(19 × 0.125 = 2.375) = 2. Points outside the grid snap to
    // edge tiles.
    float percentX = worldPosition.x / this.TileMgr.gridWorldSize.x;
    float percentY = worldPosition.z / this.TileMgr.gridWorldSize.y;

    percentX = Mathf.Clamp01(percentX);
    percentY = Mathf.Clamp01(percentY);

    int x = Mathf.RoundToInt((this.TileMgr.gridSizeX - 1) * percentX);
    int y = Mathf.RoundToInt((this.TileMgr.gridSizeY - 1) * percentY);

    return Tiles[x, y];
  }

  //Create the walkable path
  public WayPoint FindPath(Vector3 startPos, Vector3 targetPos)
  {
    if (this.TileMgr == null)
      return null;

    bool pathSuccess = false;

    Node startNode = NodeFromWorldPoint(startPos);
    Node targetNode = NodeFromWorldPoint(targetPos);

    // If the start or target is blocked, the search is skipped and null is returned.
    if (!startNode.blocked && !targetNode.blocked)
    {
      Heap<Node> openSet = new Heap<Node>(this.TileMgr.MaxSize);
      var closedSet = new HashSet<Node>();
      openSet.Add(startNode);
      while (openSet.Count > 0)
      {
        Node currentNode = openSet.RemoveFirst();
        closedSet.Add(currentNode);

        if (currentNode == targetNode)
        {
          pathSuccess = true;
          break;
        }

        foreach (Node neighbour in GetNeighbours(currentNode))
        {
          if (neighbour.blocked || closedSet.Contains(neighbour))
            continue;

          int distToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
          // A neighbour is relaxed when this route is cheaper or when it is not yet in the open
          // set. The heap is then re-sorted or extended to match.
          if (distToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
          {
            neighbour.gCost = distToNeighbour;
            neighbour.hCost = GetDistance(neighbour, targetNode);
            neighbour.parent = currentNode;
            if (!openSet.Contains(neighbour))
              openSet.Add(neighbour);
            else
              openSet.UpdateItem(neighbour);
          }
        }
      }
    }

    if (pathSuccess)
    {
      var path = RetracePath(startNode, targetNode);
      return path;
    }

    return null;
  }

  //Get the path (following the parent var of each node)
  private WayPoint RetracePath(Node startNode, Node endNode)
  {
    var path = new List<Vector3>();
    Node currentNode = endNode;

    // Follows parents back from the target, leaving out the start. When start and target are the
    // same tile, the list stays empty and null is returned.
    while (currentNode != startNode)
    {
      path.Add(currentNode.position);
      currentNode = currentNode.parent;
    }

    path.Reverse();

    WayPoint rootNode = null;

    // Built from the back so the head is the first step and each next points onward.
    for (int i = path.Count - 1; i >= 0; i--)
    {
      rootNode = new WayPoint(path[i], rootNode);
    }

    return rootNode;
  }

  private int GetDistance(Node nodeA, Node nodeB)
  {
    int distX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
    int distY = Mathf.Abs(nodeA.gridY - nodeB.gridY);

    // Diagonal steps cost 14 and straight steps cost 10, about 10 × √2 against 10. For dx = 3 and
    // dy = 1, the cost is 14 + 20 = 34.
    if (distX > distY)
      return 14 * distY + 10 * (distX - distY);

    return 14 * distX + 10 * (distY - distX);
  }
}
