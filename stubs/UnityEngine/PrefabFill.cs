// Stand-in for UnityEngine: blank placeholders for what the prefab would have set (not a Unity API).
// When a component is added, each serialized field that is null and whose type is GameObject or a
// component class of this assembly gets a new child object named after the field (with that component);
// serialized arrays and lists of what Unity serializes get empty ones, as Unity's serializer never leaves them null. Inside a prefab (a placeholder, see Resources, or a copy of one),
// the fields of the game's own component types are filled the same way, as the prefab's children would be, and
// refer to the prefab's object of that script when it has one already.
// Nothing else is filled.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PrefabFill
    {
        private const int MaxDepth = 5;

        internal static void Fill(Component component, int depth)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            Transform prefabRoot = null;
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                if (t.gameObject.isAsset || t.gameObject.isPlaceholder)
                {
                    prefabRoot = t;
                }
            }
            bool inPrefab = prefabRoot != null;
            foreach (FieldInfo field in Serialization.ScriptFields(component.GetType()))
            {
                if (!Serialization.IsSerialized(field) || field.GetValue(component) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (inPrefab && type.Assembly != Serialization.EngineAssembly && IsFillable(type, true)
                    && prefabRoot.gameObject.FindInChildren(type, true) != null)
                {
                    // the prefab's one object of that script, which its fields refer to
                    field.SetValue(component, prefabRoot.gameObject.FindInChildren(type, true));
                }
                else if (IsFillable(type, inPrefab))
                {
                    GameObject child = new GameObject(field.Name) { isPlaceholder = true };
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
                else if (type.IsArray && type.GetArrayRank() == 1 && IsSerializedElement(type.GetElementType()))
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializedElement(type.GetGenericArguments()[0]))
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        // Unity serializes lists of primitives, enums, strings, its own types and [Serializable] classes and structs.
        private static bool IsSerializedElement(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Assembly == Serialization.EngineAssembly
                || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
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
