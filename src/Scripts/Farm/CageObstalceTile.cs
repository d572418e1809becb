/*
 * Marks a cage obstacle: CheckInObstacle is true when a position lies strictly under 0.5 units
 * from this tile.
 */
using Melvator.Model;
using UnityEngine;

namespace Melvator.Farm
{
    public class CageObstalceTile : MonoBehaviour
    {
        public const float Distance = 0.5f;

        public bool CheckInObstacle(Vector3 pos)
        {
            if (Vector3.Distance(this.transform.position, pos) < Distance)
            {
                return true;
            }

            return false;
        }
    }
}
