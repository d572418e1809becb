/*
 * Owns the farm's 2D tile grid and the TilePath pathfinder built on it. Facilities are registered
 * across their footprint by SetFacilityTile and removed by ClearFacilityTile. A separate per-tile
 * blocked flag, set through MarkWorld, feeds pathfinding, and CheckWorld fills it from user data:
 * unrepaired bridges, unexpanded areas, placed facilities and obstacles. The constructor order
 * matters: InitWorldInfo sets the sizes Check uses, CreateTiles fills Tiles, and TilePath keeps
 * that same array reference. MarkWorld and IsWalkable take (col, row) but index the blocked flags
 * as [row, col].
 */
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using UnityEngine;

public class TileMgr
{
  //길찾기

  private const float nodeRadius = 0.5f;
  /// <summary>
  /// Always 1 after InitWorldInfo, so grid indices and world units match.
  /// </summary>
  public float nodeDiameter { get; private set; }
  public int gridSizeX { get; private set; }
  public int gridSizeY { get; private set; }
  /// <summary>
  /// Capacity given to the A* open-set heap; for example, a 20x30 grid gives 600.
  /// </summary>
  public int MaxSize => this.gridSizeX * this.gridSizeY;

  public Tile[,] Tiles; // 농장 칸 배열
  public TilePath Path;

  // 농장 아이템 좌표 계산
  public Vector2 gridWorldSize;

  public TileMgr(int sizeX, int sizeY)
  {
    InitWorldInfo(sizeX, sizeY);
    CreateTiles(sizeX, sizeY);
    Path = new TilePath(this);
  }

  /// <summary>
  /// 월드정보 초기화
  /// </summary>
  public void InitWorldInfo(int sizeX, int sizeY)
  {
    gridWorldSize.x = sizeX;
    gridWorldSize.y = sizeY;
    this.nodeDiameter = 1;
    // With a diameter of 1 this is just the size; for example, sizeX 20 gives gridSizeX 20.
    gridSizeX = Mathf.RoundToInt(gridWorldSize.x / this.nodeDiameter);
    gridSizeY = Mathf.RoundToInt(gridWorldSize.y / this.nodeDiameter);
  }

  /// <summary>
  /// Tile 생성
  /// </summary>
  public void CreateTiles(int sizeX, int sizeY)
  {
    Tiles = new Tile[sizeX, sizeY];
    for (int i = 0; i < Tiles.GetLength(0); i++)
    {
      // Tile centres sit half a cell in: tile (2,3) lands at world (2.5, 0, 3.5). z restarts for
      // each column.
      float x = i * this.nodeDiameter + nodeRadius;
      float z = nodeRadius;
      for (int j = 0; j < Tiles.GetLength(1); j++)
      {
        var worldPoint = Vector3.zero;
        worldPoint.x = x;
        worldPoint.z = z;
        Tiles[i, j] = new Tile(false, worldPoint, i, j);
        z += this.nodeDiameter;
      }
    }
  }

  /// <summary>
  /// Key로 Tile 접근
  /// </summary>
  public Tile this[int key1, int key2] => GetTileByIndex(key1, key2);

  /// <summary>
  /// 월드 인덱스 좌표 => Tile
  /// </summary>
  public Tile GetTileByIndex(int col, int row)
  {
    // Out-of-range or empty entries give null, so the indexer needs no bounds check from callers.
    return IsValidTile(col, row) ? Tiles[col, row] : null;
  }

  /// <summary>
  /// 유효 타일?
  /// </summary>
  public bool IsValidTile(int col, int row)
  {
    if (Tiles != null && 0 <= col && Tiles.GetLength(0) > col && 0 <= row && Tiles.GetLength(1) > row && Tiles[col, row] != null)
      return true;

    return false;
  }

  /// <summary>
  /// Clear Mgr
  /// </summary>
  public void Clear()
  {
    if (Tiles == null)
      return;

    for (var col = 0; col < Tiles.GetLength(0); col++)
    {
      for (var row = 0; row < Tiles.GetLength(1); row++)
      {
        if (IsValidTile(col, row))
          Tiles[col, row].Clear();
      }
    }
  }

  /// <summary>
  /// Tile에 타입 존재시 제거
  /// </summary>
  public void ClearFacilityTile(int col, int row, Facility facility)
  {
    if (facility == null)
      return;

    // Scans a square whose side is the larger dimension, so a 2x3 facility scans 3x3 and either
    // rotation is covered. Only tiles that actually hold this facility are changed.
    var size = facility.ColSize > facility.RowSize ? facility.ColSize : facility.RowSize;
    for (var ij = col; ij < col + size; ij++)
    {
      for (var kl = row; kl < row + size; kl++)
      {
        if (IsValidTile(ij, kl) && Tiles[ij, kl].IsInExist(facility))
        {
          Tiles[ij, kl].SetLandable(facility, false, 0);
          Tiles[ij, kl].ClearBuilding(facility);
        }
      }
    }
  }

  public void ClearFacilityTile(string objectId)
  {
    // Columns are scanned in the outer loop, so the first match is the facility's lowest-column,
    // lowest-row tile, and its footprint is cleared from there. Facility is tested before Floor,
    // and the search stops after the first hit.
    for (var col = 0; col < Tiles.GetLength(0); col++)
    {
      for (var row = 0; row < Tiles.GetLength(1); row++)
      {
        if (IsValidTile(col, row))
        {
          var facility = Tiles[col, row].Facility;
          if (facility != null && facility.ObjectId.Equals(objectId))
          {
            ClearFacilityTile(col, row, facility);
            return;
          }

          facility = Tiles[col, row].Floor;
          if (facility != null && facility.ObjectId.Equals(objectId))
          {
            ClearFacilityTile(col, row, facility);
            return;
          }
        }
      }
    }
  }

  /// <summary>
  /// Tile 정보로 Facility 리턴
  /// </summary>
  public Facility GetBuilding(int col, int row, bool isFloor)
  {
    var tile = GetTileByIndex(col, row);
    if (tile == null)
      return null;

    return tile.GetBuilding(isFloor);
  }

  public void MoveFacilityTile(int prevCol, int prevRow, int newCol, int newRow, FacilityModel facilityModel)
  {
    if (facilityModel == null)
      return;

    // The live instance is looked up at the model's stored Col/Row, while the old footprint comes
    // from prevCol/prevRow. Nothing moves unless both positions are in range and the model matches
    // a facility or floor there.
    if (IsValidTile(newCol, newRow) && IsValidTile(facilityModel.Col, facilityModel.Row))
    {
      var facility = Tiles[facilityModel.Col, facilityModel.Row].Facility;
      var floor = Tiles[facilityModel.Col, facilityModel.Row].Floor;
      if (facility == null && floor == null)
        return;

      if (facility != null && facility.Model.Equals(facilityModel))
      {
        ClearFacilityTile(prevCol, prevRow, facility);
        SetFacilityTile(newCol, newRow, facility);
      }
      else if (floor != null && floor.Model.Equals(facilityModel))
      {
        ClearFacilityTile(prevCol, prevRow, floor);
        SetFacilityTile(newCol, newRow, floor);
      }
    }
  }

  /// <summary>
  /// Tile에 객체 등록
  /// </summary>
  public void SetFacilityTile(int col, int row, Facility newFacility)
  {
    // -1 in either index means the facility has no placement, so no tile is touched.
    if (col == -1 || row == -1)
      return;

    // The indices here count only tiles where SetLandable returned true, in column-major order:
    // index 0 is (col,row) and index 1 is (col,row+1). Tiles whose index appears in walkablePos
    // get false as the second argument. With children Walk0 and Walk2, the first and third counted
    // tiles get false.
    var walkablePos = GetWalkablePos(newFacility.gameObject, newFacility.Data);
    var walkableCount = 0;
    for (var i = col; i < col + newFacility.ColSize; i++)
    {
      for (var j = row; j < row + newFacility.RowSize; j++)
      {
        if (IsValidTile(i, j))
        {
          Tiles[i, j].SetBuilding(newFacility);
          var isWalkable = walkablePos != null && walkablePos.Contains(walkableCount);
          var isSetted = Tiles[i, j].SetLandable(newFacility, !isWalkable, walkableCount);
          if (isSetted)
            ++walkableCount;
        }
      }
    }

    // Decos also mark their own blocked state through MarkWorld.
    if (newFacility.Data.Type == FacilityType.Deco)
    {
      var deco = newFacility as Deco;
      if (deco != null)
        deco.MarkWorld();
    }
  }

  /// <summary>
  /// Bounds are checked against gridSize rather than the array, which equal each other because
  /// InitWorldInfo and CreateTiles use the same sizes.
  /// </summary>
  public bool Check(int checkX, int checkY)
  {
    return (checkX >= 0 && checkX < this.gridSizeX && checkY >= 0 && checkY < this.gridSizeY);
  }

  //Mark a position as pathable or not
  public void MarkPosition(Facility facility, int gridX, int gridY, bool blocked)
  {
    // Melvator, Livestock and floor decos never change blocked flags. A null facility, as
    // CheckWorld passes, always marks.
    if (!IsPathMarkingType(facility))
      return;

    if (!Check(gridX, gridY))
      return;

    Tiles[gridX, gridY].blocked = blocked;
  }

  //Check if a position in the grid is pathable
  public bool PositionIsFree(int gridX, int gridY)
  {
    if (!Check(gridX, gridY))
      return false;
    return !Tiles[gridX, gridY].blocked;
  }

  /// <summary>
  /// 월드 충돌 처리
  /// </summary>
  public void CheckWorld()
  {
    var user = Farm.Instance.user;
    // Every bridge whose key is not repaired has its whole area rectangle blocked.
    var worldBridgeData = ConstData.Instance.FarmBridge.Where(x => !user.Area.IsRepairedBridge(x.Key)).Select(x => x.Value);
    foreach (var bridgeData in worldBridgeData)
    {
      MarkWorld(null, bridgeData.AreaCol, bridgeData.AreaRow, bridgeData.AreaColSize, bridgeData.AreaRowSize, true);
    }

    // Areas missing from ExpandedAreas, or all areas when that set is null, have each listed
    // position blocked.
    var worldAreaData = ConstData.Instance.FarmArea.Where(x => user.Area.ExpandedAreas == null || !user.Area.ExpandedAreas.Contains(x.Key)).SelectMany(x => x.Value.Positions);
    foreach (var areaData in worldAreaData)
    {
      MarkWorld(null, areaData.Col, areaData.Row, true);
    }

    var worldFacility = user.Facility.Select(x => new
    {
      Key = x.Key,
      Model = x.Value,
      Data = ConstData.Instance.Facility.GetValueOrDefault(x.Value.DataId)
    })
          .Where(x =>
          {
            // Only placed facilities count: a non-empty key, not deleted, not stored, with known
            // data, and not livestock or Melvator.
            return
            x.Key != string.Empty &&
            x.Model.DeletedAt <= 0 &&
            !x.Model.IsStored &&
            x.Data != null &&
            x.Data.Type != FacilityType.Livestock &&
            x.Data.Type != FacilityType.Melvator;
          })
          .Select(x => new
          {
            Col = x.Model.Col,
            Row = x.Model.Row,
            ColSize = x.Model.Rotate ? x.Data.RowSize : x.Data.ColSize,
            RowSize = x.Model.Rotate ? x.Data.ColSize : x.Data.RowSize,
          });

    foreach (var fData in worldFacility)
    {
      MarkWorld(null, fData.Col, fData.Row, fData.ColSize, fData.RowSize, true);
    }

    if (user.Obstacles != null)
    {
      // The data ID is the key text before the first underscore; "X_1" gives "X". Each coordinate
      // pair (key = col, value = row) is blocked at the data's unrotated size.
      var worldObstacles = user.Obstacles.Select(x => new
      {
        DataId = x.Key.Split('_')[0], // Data ID for {DataId}_1 format
        Coords = x.Value
      })
      .Where(x => x.Coords != null)
      .Select(x => new
      {
        DataId = x.DataId,
        Data = ConstData.Instance.Facility.GetValueOrDefault(x.DataId),
        Coords = x.Coords
      })
      .Where(x => x.Data != null)
      .Select(x => x.Coords.Select(coord => new
      {
        Col = coord.Key,
        Row = coord.Value,
        ColSize = x.Data.ColSize,
        RowSize = x.Data.RowSize
      })).SelectMany(x => x);

      foreach (var oData in worldObstacles)
      {
        MarkWorld(null, oData.Col, oData.Row, oData.ColSize, oData.RowSize, true);
      }
    }
  }

  public bool IsPathMarkingType(Facility facility)
  {
    if (facility == null)
      return true;

    if (facility.Data.Type == FacilityType.Melvator
     || facility.Data.Type == FacilityType.Livestock
     || facility.Data.DecoType == DecoType.Floor)
      return false;

    return true;
  }

  public void MarkWorld(Facility facility, int col, int row, int colSize, int rowSize, bool blocked)
  {
    // Marks the rectangle from (col,row) to (col+colSize-1, row+rowSize-1).
    for (var i = 0; i < colSize; ++i)
    {
      for (var j = 0; j < rowSize; ++j)
      {
        MarkWorld(facility, col + i, row + j, blocked);
      }
    }
  }

  public void MarkWorld(Facility facility, int col, int row, bool blocked)
  {
    // Arguments are passed as (row, col), so blocked flags are stored transposed.
    MarkPosition(facility, row, col, blocked);
  }

  public bool IsWalkable(int col, int row)
  {
    // Reads with the same transposition MarkWorld uses for writing.
    return PositionIsFree(row, col);
  }

  /// <summary>
  /// Qltorn이 이동 가능한지 체크
  /// </summary>
  public bool IsWalkable(int col, int row, Melvator.Farm.Unit.FarmMelvator melvator)
  {
    // 지형지물 이동 가능 체크
    if (Farm.Instance.MelvatorManager == null || Farm.Instance.MelvatorManager.Qltons == null || !PositionIsFree(row, col))
      return false;

    // 꼴똥이들의 위치정보 체크
    for (int i = 0; i < Farm.Instance.MelvatorManager.Qltons.Count; ++i)
    {
      var obj = Farm.Instance.MelvatorManager.Qltons[i];
      if (obj == null || obj == melvator || !obj.gameObject.activeSelf)
        continue;

      // Any other active unit whose position, truncated to int, is this tile blocks it; the asking
      // unit itself was skipped above.
      if (col == (int)obj.col && row == (int)obj.row)
        return false;
    }

    return true;
  }

  public HashSet<int> GetWalkablePos(object sender, FacilityData data)
  {
    // Walk markers apply only when the third IntParams entry equals 1. Otherwise null is returned,
    // and every tile keeps the default landable value.
    if (data == null || data.IntParams == null || data.IntParams.Count < 3 || data.IntParams[2] != 1)
      return null;

    var go = sender as GameObject;
    if (go == null)
      return null;

    int pos;
    var hash = new HashSet<int>();
    var objList = new List<Transform>(go.GetComponentsInChildren<Transform>());
    for (int i = 0; i < objList.Count; ++i)
    {
      var obj = objList[i];
      // Matches child names like "Walk4", giving index 4. A name whose rest is not an integer,
      // such as "WalkA", is ignored. The root object is searched too.
      if (!obj.name.StartsWith("Walk"))
        continue;

      if (int.TryParse(obj.name.Replace("Walk", string.Empty), out pos))
      {
        if (!hash.Contains(pos))
          hash.Add(pos);
      }
    }

    return hash;
  }

  public WayPoint FindPath(int fromCol, int fromRow, int toCol, int toRow)
  {
    // Indices go to world points and back to tiles through NodeFromWorldPoint. The result is null
    // when there is no route.
    var pos1 = Coordinate.IndexToWorldPoint(fromCol, fromRow);
    var pos2 = Coordinate.IndexToWorldPoint(toCol, toRow);
    return Path.FindPath(pos1, pos2);
  }
}
