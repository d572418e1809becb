/*
 * Traces the border of one farm area on a column/row grid of area ids. For each other area id it
 * counts how many border checks that id blocked. The walk starts at the topmost cell of the start
 * column, heading in direction 1, and follows the border by trying a left turn, straight ahead, a
 * right turn and a reversal in that order. Cells outside the grid read as WALL. Areas found in
 * obstacleInfoDict are linked both ways, so OnExpand can make every linked area drop this area's
 * blocked count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;

namespace Melvator.Struct
{
    /// <summary>
    /// 영역 Id와 이웃 정보를 가진다.
    /// 밭 확장에서 이웃을 파괴하는 경우, 이웃과의 관계를 리프레시 하는 용도로 사용한다.
    /// </summary>
    public class AreaNeighborInfo
    {
        /// <summary>
        /// Direction indices for ColOffset and RowOffset: 0 raises row, 1 raises col, 2 lowers row
        /// and 3 lowers col. Rotate cycles through them in that order.
        /// </summary>
        private static readonly int Up = 0;
        private static readonly int Down = 2;
        private static readonly int Left = 3;

        private static readonly int DirectionMax = 4;

        private static readonly string WallId = "WALL";

        private string _areaId;
        /// <summary>
        /// Net number of border checks that hit a cell not belonging to this area, whether another
        /// area, WALL or an empty (null) cell.
        /// </summary>
        private int _edgeLength = 0;

        private static readonly ReadOnlyCollection<int> ColOffset = new ReadOnlyCollection<int> (new List<int> { 0, 1, 0, -1 });

        private static readonly ReadOnlyCollection<int> RowOffset = new ReadOnlyCollection<int>( new List<int> { 1, 0, -1, 0});

        // [key : areaId, value : edgeLength]
        private Dictionary<string, int> _blockedLengthDict = new Dictionary<string, int>();
        
        // 이 Area와 인접에 있는 Area들
        private List<AreaNeighborInfo> _neighborList = new List<AreaNeighborInfo>();

        public AreaNeighborInfo(string areaId, int startCol, int startRow, string[, ] arrAreaId, Dictionary<string, AreaNeighborInfo> obstacleInfoDict)
        {
            _areaId = areaId;
            Init(startCol, startRow, arrAreaId, obstacleInfoDict);
        }

        /// <summary>
        /// 정보를 초기화한다.
        /// </summary>
        private void Init(int startCol, int startRow, string[, ] arrAreaId, Dictionary<string, AreaNeighborInfo> obstacleInfoDict)
        {
            // FindEdge overwrites startCol and startRow, so the walk's start and its stopping
            // point are the top of the column.
            FindEdge(startCol, startRow, arrAreaId, out startCol, out startRow);

            var currentDirection = 1;
            // When true, the first return to the start cell is skipped and the walk stops only at
            // the second return.
            var secondTime = CanBackToStartPosition(startCol, startRow, arrAreaId);

            var currentCol = startCol;
            var currentRow = startRow;

            while (true)
            {
                int nextDirection = 0;
                CheckNeighbor(currentDirection, currentCol, currentRow, arrAreaId, obstacleInfoDict, out nextDirection);
                currentDirection = nextDirection;

                currentCol += ColOffset[currentDirection];
                currentRow += RowOffset[currentDirection];

                if (startCol == currentCol && startRow == currentRow)
                {
                    if (secondTime == true)
                    {
                        secondTime = false;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 시작점을 변의 끝으로 이동시킨다.
        /// </summary>
        private void FindEdge(int col, int row, string[, ] arrAreaId, out int startCol, out int startRow)
        {
            // Climbs by row + 1 while the next cell still belongs to this area. Off-grid cells
            // read as WALL, so the climb stops at the grid edge at the latest.
            while (true)
            {
                var newCol = col + ColOffset[Up];
                var newRow = row + RowOffset[Up];

                var areaId = GetAreaId(newCol, newRow, arrAreaId);
                if (areaId != _areaId)
                {
                    break;
                }

                col = newCol;
                row = newRow;
            }

            startCol = col;
            startRow = row;
        }

        /// <summary>
        /// 시작점을 벗어나도 시작점으로 돌아올 수 있는지 확인한다.
        /// </summary>
        private bool CanBackToStartPosition(int col, int row, string[, ]arrAreaId)
        {
            var areaIdUp = GetAreaId(col, row, Up, arrAreaId);
            var areaIdDown = GetAreaId(col, row, Down, arrAreaId);
            var areaIdLeft = GetAreaId(col, row, Left, arrAreaId);

            // Matches a start cell with other areas above and below and this area to its left.
            return (areaIdUp != _areaId && areaIdDown != _areaId && areaIdLeft == _areaId);
        }

        private string GetAreaId(int col, int row, int direction, string[, ] arrAreaId)
        {
            col += ColOffset[direction];
            row += RowOffset[direction];

            return GetAreaId(col, row, arrAreaId);
        }

        private string GetAreaId(int col, int row, string[, ] arrAreaId)
        {
            // Any coordinate outside the grid reads as WALL, so the grid edge counts as a blocked
            // border.
            if (col >= Define.FarmColSize ||
                row >= Define.FarmRowSize ||
                col < 0 ||
                row < 0)
            {
                return WallId;
            }

            return arrAreaId[col, row];
        }

        /// <summary>
        /// 좌/직/우 순서로 인접한 블럭들을 체크하며 이웃을 판정한다.
        /// </summary>
        private void CheckNeighbor(int direction, int col, int row, string[, ] arrAreaId, Dictionary<string, AreaNeighborInfo> obstacleInfoDict, out int nextDirection)
        {
            // 좌우를 체크할 방향, -2는 사용하지 않음
            int directionSearch = 0;

            // i runs -1, 0, 1, 2, meaning left turn, straight, right turn and back. Each try first
            // counts one edge, and that count is undone when the try lands on this area's own
            // cell, which becomes the next step. Example: heading 1, the tries are directions 0,
            // 1, 2 and 3.
            for (int i = -1; i <= 2; i++)
            {
                _edgeLength++;
                directionSearch = Rotate(direction, i);

                var currentCol = col + ColOffset[directionSearch];
                var currentRow = row + RowOffset[directionSearch];

                var isCancelEdge = CheckPosition(currentCol, currentRow, arrAreaId, obstacleInfoDict);
                if (isCancelEdge == true)
                {
                    _edgeLength--;
                    break;
                }
            }

            // If no try hits this area, the last tried direction, the reversal, is returned.
            nextDirection = directionSearch;
        }

        /// <summary>
        /// 이웃 여부를 판단한다.
        /// </summary>
        private bool CheckPosition(int currentCol, int currentRow, string[, ] arrAreaId, Dictionary<string, AreaNeighborInfo> obstacleInfoDict)
        {
            var areaId = GetAreaId(currentCol, currentRow, arrAreaId);
            
            if (areaId == _areaId)
            {
                return true;
            }
            
            // A null id is an empty cell. It stays counted in _edgeLength but is never added to
            // the blocked counts, and that difference is what IsExpandable measures.
            if (areaId != null)
            {
                AreaNeighborInfo obstacleNeighborInfo = null;
                if (obstacleInfoDict.TryGetValue(areaId, out obstacleNeighborInfo) == true)
                {
                    List<AreaNeighborInfo> obstacleNeighborList = obstacleNeighborInfo._neighborList;

                    // The Contains checks keep each link single, even though a neighbor is met at
                    // many border cells.
                    if (obstacleNeighborList.Contains(this) == false)
                    {
                        obstacleNeighborList.Add(this);
                    }

                    if (_neighborList.Contains(obstacleNeighborInfo) == false)
                    {
                        _neighborList.Add(obstacleNeighborInfo);
                    }
                }
                
                // Counts one blocked edge per check against this id, including WALL.
                if (_blockedLengthDict.ContainsKey(areaId))
                {
                    _blockedLengthDict[areaId]++;
                }
                else
                {
                    _blockedLengthDict.Add(areaId, 1);
                }
            }

            return false;
        }

        private int Rotate(int direction, int offset)
        {
            // Adding DirectionMax keeps the value non-negative for offset -1. Example: (0 - 1 + 4)
            // % 4 = 3.
            return (direction + offset + DirectionMax) % DirectionMax;
        }

        /// <summary>
        /// 밭 확장이 가능한지 확인한다.
        /// </summary>
        public bool IsExpandable()
        {
            var totalLength = 0;

            foreach (var pair in _blockedLengthDict)
            {
                totalLength += pair.Value;
            }

            // The blocked counts are a subset of the edge count, so the difference is the number
            // of checks that saw an empty cell. Example: 12 edges with 10 blocked by WALL and 2 by
            // an obstacle gives 0, so false. After that obstacle's OnExpand removes its 2, the
            // result is 12 - 10 = 2, so true.
            int expandableLength = _edgeLength - totalLength;

            if (expandableLength > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 밭 확장에 의해 장애물이 파괴된 경우 호출한다.
        /// </summary>
        public void OnExpand()
        {
            // Each linked neighbor removes this area's id from its blocked counts. This object's
            // own counts stay unchanged.
            for (int i = 0; i < _neighborList.Count; i++)
            {
                AreaNeighborInfo neighbor = _neighborList[i];
                neighbor.OnNeighborDestroy(_areaId);
            }
        }

        private void OnNeighborDestroy(string areaId)
        {
            _blockedLengthDict.Remove(areaId);
        }
    }
}
