/*
 * Animates a unit by stepping through cells of a sprite-sheet texture instead of using an
 * Animator. When enabled, it reads a FarmUnit2DInfo from its children, indexes the frame ranges by
 * state name, and starts a coroutine that writes the current cell's UV rectangle into the mesh.
 * PlayAni picks the range, and SetAniDir picks which of two horizontally swapped layouts is drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Farm.Unit
{
    public class FarmUnit2D : FarmUnit
    {
        private Dictionary<string, FarmUnit2DInfo.AniState> AniStates;
        private FarmUnit2DInfo.AniState CurAniState;
        private MeshFilter MeshFilter;

        private int HeightMaxFrame = 0;
        private int WidthMaxFrame = 0;
        private int CurrentFrame = 0;
        private bool IsLeft = false;

        public void OnEnable()
        {
            // Facing is reset to left on every enable.
            IsLeft = true;

            FarmUnit2DInfo info = gameObject.GetComponentInChildren<FarmUnit2DInfo>();
            // On a first enable, any early return leaves AniStates null and the coroutine
            // unstarted, so PlayAni does nothing.
            if (info == null)
            {
                return;
            }

            MeshFilter = info.MeshFilter;
            if (MeshFilter == null)
            {
                return;
            }

            if (info.AniStates == null)
            {
                return;
            }

            if (info.AniStates.Count <= 0)
            {
                return;
            }

            AniStates = new Dictionary<string, FarmUnit2DInfo.AniState>();
            for (int i = 0; i < info.AniStates.Count; i++)
            {
                // Keys are the StateType names that PlayAni looks up; a repeated StateType makes
                // Dictionary.Add throw.
                AniStates.Add(info.AniStates[i].StateType.ToString(), info.AniStates[i]);
            }

            HeightMaxFrame = info.HeightMaxFrame;
            WidthMaxFrame = info.WidthMaxFrame;

            StartCoroutine("UpdateCoroutine");
        }

        public void OnDisable()
        {
            StopCoroutine("UpdateCoroutine");
        }

        private IEnumerator UpdateCoroutine()
        {
            // Cell size is fixed when the coroutine starts, and both frame counts are expected to
            // be positive.
            Vector2 frameSize = new Vector2(1.0f / (float)WidthMaxFrame, 1.0f / (float)HeightMaxFrame);
            Vector2[] uvs = new Vector2[4];
            Vector2 prevUv = new Vector2();
            
            while (true)
            {
                if (CurAniState != null)
                {
                    Vector2 size = frameSize;

                    // Frames are numbered row by row: with 4 columns and 4 rows, frame 6 is row 1,
                    // column 2, giving prevUv (0.5, -0.25), so rows step down into negative v.
                    int hWeight = CurrentFrame / WidthMaxFrame;
                    int wWeight = CurrentFrame - (hWeight * WidthMaxFrame);
                    prevUv.x = wWeight * size.x;
                    prevUv.y = -hWeight * size.y;

                    ChangeUv(prevUv, size, uvs);
                    
                    yield return new WaitForSeconds(CurAniState.FrameWaitTime);

                    ++CurrentFrame;
                    // Loops within the range: StartFrame 4 and EndFrame 7 show 4, 5, 6, 7, 4, and
                    // so on.
                    if (CurrentFrame > CurAniState.EndFrame)
                    {
                        CurrentFrame = CurAniState.StartFrame;
                    }
                }
                else
                {
                    yield return null;
                }
            }
        }

        public override void PlayAni(string aniName)
        {
            if (AniStates == null)
            {
                return;
            }

            FarmUnit2DInfo.AniState aniState = null;

            if (!AniStates.TryGetValue(aniName, out aniState))
            {
                return;
            }

            if (aniState == null)
            {
                return;
            }

            // The coroutine reads the new state and frame at its next step.
            CurAniState = aniState;
            CurrentFrame = aniState.StartFrame;
        }

        public void SetAniDir(Vector3 dest)
        {
            Vector3 dir = dest - gameObject.transform.position;
            // With up (0,1,0), direct works out to dz - dx, so a target at +z gives 1 (left), one
            // at +x gives -1 (right), and a target on the diagonal counts as left.
            Vector3 side = Vector3.Cross(new Vector3(-1, 0, -1), dir);
            float direct = Vector3.Dot(side, gameObject.transform.up);
            
            IsLeft = (direct >= 0) ? true : false;
        }

        public void SetAniDir(bool isLeft)
        {
            IsLeft = isLeft;
        }

        public void ChangeUv(Vector2 prevPos, Vector2 size, Vector2 [] uvs)
        {
            // The other branch swaps the two u values, mirroring the cell; prevPos.y is the top
            // edge and prevPos.y - size.y the bottom.
            if (IsLeft)
            {
                uvs[0].x = prevPos.x;
                uvs[0].y = prevPos.y - size.y;
                uvs[1].x = prevPos.x + size.x;
                uvs[1].y = prevPos.y;
                uvs[2].x = prevPos.x + size.x;
                uvs[2].y = prevPos.y - size.y;
                uvs[3].x = prevPos.x;
                uvs[3].y = prevPos.y;
            }
            else
            {
                uvs[0].x = prevPos.x + size.x;
                uvs[0].y = prevPos.y - size.y;
                uvs[1].x = prevPos.x;
                uvs[1].y = prevPos.y;
                uvs[2].x = prevPos.x;
                uvs[2].y = prevPos.y - size.y;
                uvs[3].x = prevPos.x + size.x;
                uvs[3].y = prevPos.y;
            }

            // The mesh must have four vertices to accept this array, and MeshFilter must already
            // be set by OnEnable.
            MeshFilter.mesh.uv = uvs;
        }
    }
}
