// Stand-in for UnityEngine: which fields of a component Unity would serialize (not a Unity API).
// Used by Instantiate (what is copied) and by the prefab fill (what a prefab would have set).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        // The instance fields declared by the component's own classes, most derived first
        // (the engine's Object/Component/Behaviour/MonoBehaviour fields are not among them).
        internal static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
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

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // Unity's rule: public, or marked [SerializeField], and not [NonSerialized].
        internal static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized;
        }
    }
}
