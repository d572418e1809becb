/*
 * Converts between farm grid indices and positions on the ground plane. Columns run along z and
 * rows along x, with tiles of size 1 counted from the world origin. Screen conversions cast a ray
 * from the main camera down to y = 0 and floor the hit point into indices.
 */
using UnityEngine;

namespace Melvator.Farm
{
	public static class Coordinate
	{
		public const int tileSize = 1;
		public static readonly Vector3 origin = Vector3.zero;

		#region Calc Position

		/// <summary>
		/// Returns the centre of a block. For example, col 2, row 3 and size 2x1 give z = 3 and x =
		/// 3.5.
		/// </summary>
		public static Vector3 CalcStructPosition(int col, int row, int colSize, int rowSize)
		{
			var pos = origin;

			// Ï§ëÏã¨Ïóê Ïò§ÎèÑÎ°ù
			pos.z = (col + colSize * 0.5f) * tileSize;
			pos.x = (row + rowSize * 0.5f) * tileSize;

			return pos;
		}

		#endregion

		#region Point <-> Index

		public static void WorldToIndex(Vector3 worldPoint, out int col, out int row)
		{
			var point = worldPoint - origin;

			// Flooring maps negative coordinates to negative indices; for example, z = -0.2 gives
			// col -1.
			col = (int)Mathf.Floor(point.z / tileSize);
			row = (int)Mathf.Floor(point.x / tileSize);
		}

		public static Vector3 IndexToWorldPoint(int col, int row)
		{
			return CalcStructPosition(col, row, tileSize, tileSize);
		}

		// Screen Point Î•º Worldspace ÏõêÏ†êÏùÑ Í∏∞Ï§ÄÏúºÎ°ú Ïù∏Îç±Ïä§ Ï°∞ÌöåÌï®.
		public static void ScreenToIndex(Vector3 screenPoint, out int col, out int row)
		{
			// Camera Ray
			Ray r = Camera.main.ScreenPointToRay(screenPoint);
			// Y = 0ÏùÑ Í∏∞Ï§ÄÏúºÎ°ú Í∞úÏ≤¥ÍøîÍ∏∞ (ÍøîÍ∏∞ÏÉÅ Îã§Ï†ëÏúºÎ°ú...)
			var dist = Mathf.Abs((r.origin.y - origin.y) / r.direction.y);
			// dist is the distance along the ray at which it reaches the origin's height.
			var pos = r.origin + dist * r.direction;

			WorldToIndex(pos, out col, out row);
		}

		// Screenpoint -> XZ intersecion -> Index
		public static void GetIndexByScreenPoint(Vector3 vector, out int col, out int row)
		{
			var xzIntersection = GetXZIntersectByScreenPoint(vector);

			col = (int)Mathf.Floor(xzIntersection.z / tileSize);
			row = (int)Mathf.Floor(xzIntersection.x / tileSize);
		}

		public static void GetIndexByXZIntersect(Vector3 xzIntersect, out int col, out int row)
		{
			col = (int)Mathf.Floor(xzIntersect.z / tileSize);
			row = (int)Mathf.Floor(xzIntersect.x / tileSize);
		}

		public static Vector3 GetXZIntersectByScreenPoint(Vector3 vector)
		{
			var ray = Camera.main.ScreenPointToRay(vector);
			// Steps back along the ray by origin.y / direction.y, which lands at y = 0.
			var inter = ray.origin - ray.origin.y / ray.direction.y * ray.direction;
			return inter;
		}

		// World point -> Screen -> Index
		public static void GetIndexByWorldPoint(Vector3 vector, out int col, out int row)
		{
			var screenPos = Camera.main.WorldToScreenPoint(vector);
			GetIndexByScreenPoint(screenPos, out col, out row);
		}

		// World point half Size
		public static void GetIndexByWorldPoint(Vector3 vector, int colSize, int rowSize, out int col, out int row)
		{
			// Shifts from a block's centre to its corner, undoing CalcStructPosition. For example,
			// centre z = 3 with colSize 2 becomes 2, giving col 2.
			vector.z -= colSize * 0.5f * tileSize;
			vector.x -= rowSize * 0.5f * tileSize;

			var screenPos = Camera.main.WorldToScreenPoint(vector);
			GetIndexByScreenPoint(screenPos, out col, out row);
		}

		#endregion

		#region Neighbor

		/// <summary>
		/// Manhattan distance: (col 1, row 1) to (col 4, row 3) is 3 + 2 = 5.
		/// </summary>
		public static int IndexDistance(int col1, int row1, int col2, int row2)
		{
			int dist = row1 - row2;
			if (dist < 0) dist = -dist;

			int temp = col1 - col2;
			if (temp < 0) temp = -temp;
			dist += temp;

			return dist;
		}

		#endregion
	}
}
