using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace Melvator.Farm.Unit
{
    /// <summary>
    /// Base component for farm units: turning, stepping toward a point, optional push away from
    /// nearby units, and a tweened hop.
    /// </summary>
    public class FarmUnit : MonoBehaviour
    {
        public float radius = 0.5f;                     // Radius for our hover/repulse behavior
        public float minMoveDistance = 0.2f;            // Min distance to keep moving towards the destination
        public float moveSpeed;                         // Movement speed.
        public float turnSpeed;                         // Turn speed.
        public float weight = 1.0f;                     // Weight to make some units "weigh" more than others
        public IList neighbors;                         // Other nearby Units that can influence our behavior
        public bool UseForce { get; set; }              // If true, the unit will be nudged away from other units

        public string currentState;                     // The current state that we are in
        protected GameObject _shadow;
        protected Animator _ani;                        // Animator
        /** 
         * Update animator
         */
        public void SetAnimator(Animator ani)
        {
            _ani = ani;
        }
        /**
         * Create shadow object.
         */
        public void CreateShadow()
        {
            GameObject shadow = Assets.Load<GameObject>("common/shadow.prefab");
            if (null == shadow)
            {
                Debug.LogError("Resources.Load failed", shadow);
                if (null != _shadow)
                {
                    _shadow.SetActive(false);
                }
                return;
            }
            _shadow = Instantiate(shadow) as GameObject;
            _shadow.transform.parent = transform;
            _shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            _shadow.transform.localPosition = new Vector3(0, 0.005F, 0);
        }
        /**
         * Play state
         */
        public void SetState(Enum state)
        {
            // StopCoroutine by name only stops coroutines started by that same string, which is
            // how StartCoroutine is called below. The enum value's name must match a coroutine
            // method on this component.
            if (!string.IsNullOrEmpty(currentState))
            {
                StopCoroutine(currentState);
            }
            currentState = state.ToString();
            StartCoroutine(currentState);
        }
        /** 
         * Play animation
         */
        public virtual void PlayAni(string aniName)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            if (null == _ani)
            {
                return;
            }
            _ani.Play(aniName);
        }
        /**
         * Is the animation playing now?
         */
        public bool IsAni(string aniName)
        {
            if (null == _ani)
            {
                // With no animator this reports true, so callers waiting on an animation are not
                // held up.
                return true;
            }
            return _ani.GetCurrentAnimatorStateInfo(0).IsName(aniName);
        }
        /** 
         * Turn to on the way to move a particular direction.
         * Returns true if the heading direction is done is being changed.
         */
        public bool Turn(Vector3 to)
        {
            // A zero direction has no heading, so it is treated as no turn needed.
            if (to == Vector3.zero)
            {
                return false;
            }

            float angle = Vector3.Angle(to, transform.forward);
            // Within 10 degrees the unit snaps to face the target and reports the turn as
            // finished.
            if (angle < 10)
            {
                transform.rotation = Quaternion.LookRotation(to);
                return false;
            }
            // RotateTowards takes radians, so for example turnSpeed 3 at 0.02 s per frame turns at
            // most 0.06 rad this frame.
            float singleStep = turnSpeed * Time.deltaTime;
            Vector3 newDirection = Vector3.RotateTowards(transform.forward, to, singleStep, 0.0f);
            transform.rotation = Quaternion.LookRotation(newDirection);
            return true;
        }
        /**
         * Move to.
         * Return false if moving is done
         */
        public virtual bool Move(Vector3 to)
        {
            Vector3 prev = transform.position;
            // Position only changes once facing is within 10 degrees. A frame spent turning never
            // moves the unit.
            if (Turn(to - prev))
            {
                return true;
            }

            float moveStep = moveSpeed * Time.deltaTime;
            if (UseForce)
            {
                // Figure out where we need to go from here to avoid steering
                Vector3 vForce = CalculateForce();
                // The push shifts the target point rather than the velocity, so the destination
                // moves by up to weight units.
                to += vForce;
            }

            // Checked after the push, so a push can end the move early or keep it going.
            if (Vector3.Distance(prev, to) < minMoveDistance)
            {
                return false;
            }
            transform.position = Vector3.MoveTowards(prev, to, moveStep);
            return true;
        }
        /**
         * Jump
         */
        public void Jump(float duration)
        {
            float height = 0.3f;
            // Rise and fall each take 30% of duration. With duration 1, the rise takes 0.3 s and
            // the fall starts at 0.3 s.
            float second = duration*0.3f;
            HOTween.To(transform, second,
                "position", transform.TransformPoint(0, height, 0),
                false,
                EaseType.EaseOutCirc, 0);
            HOTween.To(transform, second,
                "position", transform.position,
                false,
                EaseType.EaseInCirc, second);
            if (null != _shadow)
            {
                Vector3 pos = _shadow.transform.localPosition;
                // The shadow is a child, so lowering it by the hop height while the parent rises
                // keeps it on the ground.
                pos.y -= height;
                HOTween.To(_shadow.transform, second,
                        "localPosition", pos,
                        false,
                        EaseType.EaseOutCirc, 0);
                HOTween.To(_shadow.transform, second,
                    "localPosition", _shadow.transform.localPosition,
                    false,
                    EaseType.EaseInCirc, second);
            }
        }
        /**
         * Implements a simple rule to govern individual behavior (within a certain radius):
         * 1) Steer away from neighbors we are too close to
         * 
         * The result is a vector representing a desired steering force
         */
        protected Vector3 CalculateForce()
        {
            Vector3 v = Vector3.zero;
            int count = 0;
            if (neighbors == null)
            {
                return v;
            }

            for (int i = 0; i < neighbors.Count; i++)
            {
                // Entries that are not FarmUnit are ignored.
                FarmUnit unit = neighbors[i] as FarmUnit;
                if (null == unit)
                {
                    continue;
                }
                if (unit == this)
                {
                    continue;
                }

                // Only neighbors strictly inside radius count.
                if (Vector3.Distance(unit.gameObject.transform.position, transform.position) < radius)
                {
                    v += CalculateNeighborContribution(unit);
                    count++;
                }
            }
            if (count > 0)
            {
                // Averaging then normalizing gives a unit direction, so the returned length is
                // weight however many neighbors are close.
                v /= count;
                v.Normalize();
            }
            return v * weight;
        }
        /**
        * Calculate amount to steer away from our neighbors
        */
        protected Vector3 CalculateNeighborContribution(FarmUnit other)
        {
            Vector3 vBetween = other.transform.position - transform.position;
            float dot = Vector3.Dot(vBetween, vBetween);

            // Dividing by the negative squared distance points away from the neighbor with length
            // 1/distance. A neighbor 0.25 away contributes length 4.
            Vector3 vContribution = vBetween / -dot;

            return vContribution;
        }
        /**
         * Draw debug lines in editor if the unit gizmo is selected 
         */
        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireSphere(transform.position, radius);
        }

        public static T NewComponent<T>(GameObject go) where T : Component
        {
            if (go.GetComponent<T>() != null)
            {
                // Replaces any existing T so the caller gets a fresh component with default
                // values.
                Destroy(go.GetComponent<T>());
            }
            return go.AddComponent<T>();
        }
    }
}
