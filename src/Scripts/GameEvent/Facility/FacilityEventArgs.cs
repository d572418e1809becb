/*
 * Event payload for a facility at a grid column and row, with flags for rotation and for a move.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class FacilityEventArgs : EventArgs
        {
            /// <summary>
            /// This four-argument form leaves IsMove false; use the five-argument form to mark a
            /// move.
            /// </summary>
            public FacilityEventArgs(string dataId, int col, int row, bool isRotate)
            {
                DataId = dataId;
                Col = col;
                Row = row;
                IsRotate = isRotate;
                IsMove = false;
            }
            public FacilityEventArgs(string dataId, int col, int row, bool isRotate, bool isMove)
            {
                DataId = dataId;
                Col = col;
                Row = row;
                IsRotate = isRotate;
                IsMove = isMove;
            }
            public string DataId { get; set; }
            public int Col { get; set; }
            public int Row { get; set; }
            public bool IsRotate { get; set; }
            public bool IsMove { get; set; }
        }
    }
}
