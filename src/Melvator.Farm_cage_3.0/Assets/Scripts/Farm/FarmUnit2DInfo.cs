/*
 * Holds the sprite-sheet data that FarmUnit2D reads: the mesh to retexture, the grid's column and
 * row counts, and a frame range for each state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FarmUnit2DInfo : MonoBehaviour
{
    [Serializable]
    public class AniState
    {
        public StateType StateType;
        public int StartFrame;
        public int EndFrame;
        public float FrameWaitTime;
    }

    public MeshFilter MeshFilter;

    public List<AniState> AniStates;
    public int WidthMaxFrame = 0;
    public int HeightMaxFrame = 0;
}
