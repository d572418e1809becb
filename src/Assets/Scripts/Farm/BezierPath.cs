using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// A path of cubic Bezier curves set up in the scene (Aimit's and the baskets' flights). Each point is an anchor (p1)
    /// with its incoming (p0) and outgoing (p2) handle; t runs from 0 at the first anchor through 1, 2 ... at the next
    /// ones and stays at the last anchor beyond it.
    /// </summary>
    public class BezierPath : MonoBehaviour
    {
        [Serializable]
        public class BezierPoint
        {
            public Vector3 p0;
            public Vector3 p1;
            public Vector3 p2;
        }

        public List<BezierPoint> points = new List<BezierPoint>();

        public Vector3 GetPositionByT(float t)
        {
            if (this.points == null || this.points.Count == 0)
            {
                return this.transform.position;
            }

            int last = this.points.Count - 1;
            if (t <= 0f)
            {
                return this.points[0].p1;
            }
            if (t >= last)
            {
                return this.points[last].p1;
            }

            int segment = (int)t;
            float u = t - segment;
            BezierPoint from = this.points[segment];
            BezierPoint to = this.points[segment + 1];

            float v = 1f - u;
            return from.p1 * (v * v * v) + from.p2 * (3f * v * v * u) + to.p0 * (3f * v * u * u) + to.p1 * (u * u * u);
        }
    }
}
