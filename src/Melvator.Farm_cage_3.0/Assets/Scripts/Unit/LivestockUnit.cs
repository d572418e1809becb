/*
 * Moves livestock without turning and always applies the neighbor-separation offset. It stops when
 * close to the target or when a step would leave the owning cage's accepted area.
 */
using UnityEngine;

namespace Melvator.Farm.Unit
{
    public class LivestockUnit : FarmUnit2D
    {
        public Cage OwnerCage { get; set; }

        public override bool Move(Vector3 to)
        {
            
            if (null == OwnerCage)
            {
                return false;
            }
            
            Vector3 prev = transform.position;

            float moveStep = moveSpeed * Time.deltaTime;

            Vector3 vForce = CalculateForce();
            
            // The raw target is kept so that arrival is judged without the separation offset.
            Vector3 dest = to;
            to += vForce;
           
            if (Vector3.Distance(prev, to) < minMoveDistance)
            {
                return false;
            }
            
            Vector3 current = Vector3.MoveTowards(prev, to, moveStep);

            if (Vector3.Distance(current, dest) < minMoveDistance)
            {
                return false;
            }

            transform.position = current;

            // A step outside the cage is undone and reported as finished.
            if (!OwnerCage.CheckDropAcceptPoint(transform.position))
            {
                transform.position = prev;
                return false;
            }
            
            return true;
        }
    }
}
