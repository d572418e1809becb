// Stand-in for UnityEngine: blank placeholders for what the prefab would have set (not a Unity API).
// When a component is added, each serialized field that is null and whose type is GameObject or a
// component class of this assembly gets a new child object named after the field (with that component);
// arrays and lists of those types get empty ones. Inside a prefab (a placeholder asset, see Resources), the
// fields of the game's own component types are filled the same way, as the prefab's children would be.
// Nothing else is filled.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PrefabFill
    {
        private const int MaxDepth = 3;

        internal static void Fill(Component component, int depth)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            bool inPrefab = component.transform.root.gameObject.isAsset;
            foreach (FieldInfo field in Serialization.ScriptFields(component.GetType()))
            {
                if (!Serialization.IsSerialized(field) || field.GetValue(component) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (IsFillable(type, inPrefab))
                {
                    GameObject child = new GameObject(field.Name);
                    child.transform.SetParent(component.transform, false);
                    object value = child;
                    if (type == typeof(Transform))
                    {
                        value = child.transform;
                    }
                    else if (type != typeof(GameObject))
                    {
                        value = child.AddComponentInternal(type, depth + 1);
                    }
                    field.SetValue(component, value);
                }
                else if (type.IsArray && type.GetArrayRank() == 1 && IsFillable(type.GetElementType(), inPrefab))
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsFillable(type.GetGenericArguments()[0], inPrefab))
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        private static bool IsFillable(Type type, bool inPrefab)
        {
            if (type == typeof(GameObject))
            {
                return true;
            }
            return typeof(Component).IsAssignableFrom(type) && (inPrefab || type.Assembly == Serialization.EngineAssembly)
                && !type.IsAbstract && !type.ContainsGenericParameters && !Serialization.IsEngineBase(type);
        }
    }
}
