// Stand-in for HOTween: the runner (not a HOTween API): a hidden behaviour on a DontDestroyOnLoad game
// object, made by the first tween, that advances every tween by Time.deltaTime in its Update. When the
// object is destroyed (EngineLoop.Reset) its tweens go with it and the next tween makes a new one.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;

        private readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tweener)
        {
            if (!instance)
            {
                GameObject go = new GameObject("HOTween");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(tweener);
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            // Tweens made by a completion callback start in the next frame.
            foreach (Tweener tweener in tweens.ToArray())
            {
                tweener.Step(deltaTime);
            }
            tweens.RemoveAll(t => t.finished);
        }

        private void OnDestroy()
        {
            tweens.Clear();
            if (ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }
    }
}
