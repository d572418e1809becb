using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Tests
{
    /// <summary>
    /// The screens' prefabs are blank placeholders: a test adds to one what the real prefab holds beyond blank widgets.
    /// </summary>
    public static class TestScreens
    {
        // The screen's prefab, made once and copied at each Open.
        public static T Prefab<T>() where T : Component
        {
            return Assets.Load<GameObject>(string.Format("UI/Prefab/UI/{0}.prefab", typeof(T).Name)).GetComponent<T>();
        }

        public static void AddWidgets<T>(Component prefab, List<T> list, int count) where T : Component
        {
            for (int i = 0; i < count; i++)
            {
                list.Add(Child(prefab.gameObject, typeof(T).Name + i).AddComponent<T>());
            }
        }

        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
