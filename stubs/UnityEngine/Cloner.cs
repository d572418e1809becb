// Stand-in for UnityEngine: what Object.Instantiate does (not a Unity API). A GameObject is cloned with its
// whole hierarchy and components; references that point inside the cloned hierarchy are remapped to the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, SpawnPose pose)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (ReferenceEquals(go, null) && ReferenceEquals(component, null))
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = ReferenceEquals(go, null) ? component.gameObject : go;
            Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
            GameObject clone = CopyHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component from = pair.Key as Component;
                if (!ReferenceEquals(from, null) && !(from is Transform))
                {
                    CopyFields(from, pair.Value, from.GetType(), map, true);
                }
            }
            Transform t = clone.transform;
            if (!ReferenceEquals(parent, null))
            {
                t.SetParent(parent, false);
            }
            if (pose != null)
            {
                t.position = pose.position;
                t.rotation = pose.rotation;
            }
            if (clone.activeInHierarchy)
            {
                LifeCycle.HierarchyActiveChanged(clone, true);
            }
            return ReferenceEquals(go, null) ? (Object)map[component] : clone;
        }

        // New objects and components without any message sent yet; fields are copied afterwards.
        private static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.isPlaceholder = source.isPlaceholder;
            copy.m_ActiveSelf = source.activeSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.hideFlags = source.hideFlags;
            map[source] = copy;
            Transform from = source.transform;
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                if (c is Behaviour)
                {
                    ((Behaviour)cc).m_Enabled = ((Behaviour)c).m_Enabled;
                }
                copy.ComponentList.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in from.ChildList)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = to;
                to.ChildList.Add(childCopy.transform);
            }
            return copy;
        }

        // Copies the fields Unity would serialize (for the classes of this assembly, such as NGUI's, every field
        // not marked [NonSerialized]) value by value, as Unity's serializer does: arrays and lists are new, the
        // game's [Serializable] classes are copied member by member, references into the cloned hierarchy are
        // remapped, anything else is shared. Delegates keep what the constructor gave them.
        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, bool component)
        {
            IEnumerable<FieldInfo> fields = component ? Serialization.ScriptFields(type) : AllFields(type);
            foreach (FieldInfo field in fields)
            {
                bool engineField = field.DeclaringType.Assembly == Serialization.EngineAssembly && !field.IsNotSerialized;
                if (component && !Serialization.IsSerialized(field) && !engineField)
                {
                    continue;
                }
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
            }
        }

        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (!field.IsInitOnly && !field.IsLiteral)
                    {
                        yield return field;
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object || depth > 7)
            {
                return value;
            }
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (type.IsSerializable && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                object copy = memberwiseClone.Invoke(value, null);
                map[value] = copy;
                CopyFields(value, copy, type, map, false);
                return copy;
            }
            return value;
        }
    }
}
