using UnityEngine;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.Effect
{
    /// <summary>
    /// An effect of the UI (UI/Prefab/UIEffect/{name}.prefab) shown over a farm object or a widget, or flying from
    /// one point of the UI to another over its duration; it removes itself after its duration (one with no duration
    /// stays until it is destroyed).
    /// </summary>
    public class UIEffect : MonoBehaviour
    {
        private const string PathFormat = "UI/Prefab/UIEffect/{0}.prefab";

        /// <summary>
        /// Seconds the effect plays (and flies); 0 or less: until it is destroyed.
        /// </summary>
        public float duration;

        private Vector3 from;
        private Vector3 to;
        private float startTime;

        /// <summary>
        /// Shows the effect over the object (a farm object or a widget).
        /// </summary>
        public static UIEffect Create(string name, GameObject target)
        {
            if (target == null)
            {
                return null;
            }

            Vector3 position = ToUIPoint(target);
            return Create(name, position, position);
        }

        /// <summary>
        /// The effect flies from one object to the other (each a farm object or a widget).
        /// </summary>
        public static UIEffect Create(string name, GameObject from, GameObject to)
        {
            if (from == null || to == null)
            {
                return null;
            }

            return Create(name, ToUIPoint(from), ToUIPoint(to));
        }

        /// <summary>
        /// The effect flies between two points of the UI (the same point: it stays there).
        /// </summary>
        public static UIEffect Create(string name, Vector3 from, Vector3 to)
        {
            GameObject prefab = Assets.Load<GameObject>(string.Format(PathFormat, name));
            UIRoot root = StaticObjects.UIRoot;
            if (prefab == null || root == null)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(root.gameObject, prefab);
            go.name = name;

            UIEffect effect = go.GetComponent<UIEffect>();
            if (effect == null)
            {
                effect = go.AddComponent<UIEffect>();
            }

            effect.from = from;
            effect.to = to;
            effect.startTime = Time.time;
            go.transform.position = from;

            if (effect.duration > 0f)
            {
                Destroy(go, effect.duration);
            }
            return effect;
        }

        void Update()
        {
            if (this.duration <= 0f || this.from == this.to)
            {
                return;
            }

            float t = Mathf.Clamp01((Time.time - this.startTime) / this.duration);
            transform.position = this.from + (this.to - this.from) * t;
        }

        // A widget is already in the UI; a farm object is mapped through the farm camera.
        private static Vector3 ToUIPoint(GameObject target)
        {
            if (target.GetComponentInParent<UIRoot>() != null)
            {
                return target.transform.position;
            }

            return MainCamera.Instance.WorldToUIPoint(target.transform.position);
        }
    }
}
