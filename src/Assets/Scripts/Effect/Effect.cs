using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Util;

namespace Melvator.Effect
{
    /// <summary>
    /// An effect of the farm world (dust, sparkles, butterflies...): a prefab under Effect/ made at a world position.
    /// It removes itself after its duration; one with no duration loops until its owner destroys it. Effects can be
    /// preloaded (kept inactive in StaticObjects.PreloadContainer) and made from the preloaded copy.
    /// </summary>
    public class Effect : MonoBehaviour
    {
        private const string Folder = "Effect/";

        /// <summary>
        /// Seconds the effect plays; 0 or less: until it is destroyed.
        /// </summary>
        public float duration;

        private List<Effect> registry;

        /// <summary>
        /// Makes the effect Effect/{prefabName} at the position.
        /// </summary>
        public static Effect Create(string prefabName, Vector3 position)
        {
            GameObject prefab = Assets.Load<GameObject>(Folder + prefabName);
            if (prefab == null)
            {
                return null;
            }

            return Spawn(prefab, position);
        }

        /// <summary>
        /// Loads Effect/{prefabName} in the background and calls back with the effect made at the position.
        /// </summary>
        public static void CreateAsync(string prefabName, Vector3 position, Action<Effect> callback)
        {
            Assets.LoadAsync<GameObject>(Folder + prefabName, prefab =>
            {
                if (prefab == null)
                {
                    return;
                }

                Effect effect = Spawn(prefab, position);
                if (callback != null)
                {
                    callback(effect);
                }
            });
        }

        /// <summary>
        /// Loads the effect (path without ".prefab") and keeps an inactive copy of it in the container.
        /// </summary>
        public static void Preload(string path, GameObject container)
        {
            if (container == null || string.IsNullOrEmpty(path))
            {
                return;
            }

            GameObject kept;
            if (StaticObjects.Instance.UnloadPrefabs.TryGetValue(path, out kept) && kept != null)
            {
                return;
            }

            GameObject prefab = Assets.Load<GameObject>(path + ".prefab");
            if (prefab == null)
            {
                return;
            }

            GameObject copy = Instantiate(prefab) as GameObject;
            copy.name = prefab.name;
            copy.SetActive(false);
            copy.transform.parent = container.transform;
            StaticObjects.Instance.UnloadPrefabs[path] = copy;
        }

        /// <summary>
        /// Makes the effect from its preloaded copy, or null when it was not preloaded.
        /// </summary>
        public static Effect CreateWithPreload(string path, Vector3 position)
        {
            GameObject kept;
            if (!StaticObjects.Instance.UnloadPrefabs.TryGetValue(path, out kept) || kept == null)
            {
                return null;
            }

            return Spawn(kept, position);
        }

        /// <summary>
        /// Destroys every effect on the farm (the preloaded copies stay).
        /// </summary>
        public static void Clear()
        {
            GameObject container = StaticObjects.Instance.PreloadContainer;
            foreach (Effect effect in StaticObjects.Instance.EffectList.ToArray())
            {
                if (effect == null)
                {
                    continue;
                }

                if (container != null && IsUnder(effect.transform, container.transform))
                {
                    continue;
                }

                Destroy(effect.gameObject);
            }
            StaticObjects.Instance.EffectList.RemoveAll(x => x == null);
        }

        private static bool IsUnder(Transform child, Transform parent)
        {
            for (Transform t = child; t != null; t = t.parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        private static Effect Spawn(GameObject prefab, Vector3 position)
        {
            GameObject go = Instantiate(prefab, position, Quaternion.identity) as GameObject;
            go.name = prefab.name;
            go.SetActive(true);

            Effect effect = go.GetComponent<Effect>();
            if (effect == null)
            {
                effect = go.AddComponent<Effect>();
            }
            return effect;
        }

        void Awake()
        {
            this.registry = StaticObjects.Instance.EffectList;
            this.registry.Add(this);
        }

        void Start()
        {
            if (this.duration > 0f)
            {
                Destroy(gameObject, this.duration);
            }
        }

        void OnDestroy()
        {
            if (this.registry != null)
            {
                this.registry.Remove(this);
            }
        }
    }
}
