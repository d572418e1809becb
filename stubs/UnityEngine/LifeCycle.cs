// Stand-in for UnityEngine: the engine's side of the MonoBehaviour life cycle (not a Unity API):
// finding message methods by name, activation of hierarchies, and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class LifeCycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        private static readonly Type[] boolParameter = { typeof(bool) };

        internal static Messages For(Type type)
        {
            Messages messages;
            if (!cache.TryGetValue(type, out messages))
            {
                messages = new Messages
                {
                    Awake = FindMethod(type, "Awake", Type.EmptyTypes),
                    OnEnable = FindMethod(type, "OnEnable", Type.EmptyTypes),
                    Start = FindMethod(type, "Start", Type.EmptyTypes),
                    Update = FindMethod(type, "Update", Type.EmptyTypes),
                    LateUpdate = FindMethod(type, "LateUpdate", Type.EmptyTypes),
                    OnDisable = FindMethod(type, "OnDisable", Type.EmptyTypes),
                    OnDestroy = FindMethod(type, "OnDestroy", Type.EmptyTypes),
                    OnApplicationPause = FindMethod(type, "OnApplicationPause", boolParameter),
                    OnApplicationQuit = FindMethod(type, "OnApplicationQuit", Type.EmptyTypes),
                };
                cache[type] = messages;
            }
            return messages;
        }

        // The most derived instance method of that name and those parameters, public or not,
        // declared by the script's classes (MonoBehaviour itself declares none).
        internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, flags, null, parameters, null);
                if (method != null && !method.IsGenericMethodDefinition)
                {
                    return method;
                }
            }
            return null;
        }

        // A SendMessage receiver: the method with no parameter, or with one that takes the value.
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 0)
                    {
                        return method;
                    }
                    if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        // Calls a message; an exception is logged and does not reach the caller, as in Unity.
        internal static object Call(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, behaviour);
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
            }
            return null;
        }

        internal static void Send(MonoBehaviour behaviour, MethodInfo method)
        {
            if (method == null || behaviour.destroyed)
            {
                return;
            }
            object result = Call(behaviour, method, null);
            // Start (and any other message) may be a coroutine.
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.StartCoroutine(routine);
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root.transform, list);
            return list;
        }

        private static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.ChildList.ToArray())
            {
                AddSubtree(child, list);
            }
        }

        // Sends Awake/OnEnable (becoming active) or OnDisable (becoming inactive) through a hierarchy.
        internal static void HierarchyActiveChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject go in Subtree(root))
            {
                if (go.destroyed)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (ReferenceEquals(behaviour, null) || behaviour.destroyed)
                    {
                        continue;
                    }
                    if (nowActive && go.activeInHierarchy)
                    {
                        behaviour.Activate();
                    }
                    else if (!nowActive)
                    {
                        behaviour.Deactivate();
                    }
                }
            }
        }

        internal static void DestroyGameObject(GameObject root)
        {
            if (root.destroyed)
            {
                return;
            }
            List<GameObject> subtree = Subtree(root);
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (!ReferenceEquals(behaviour, null) && !behaviour.destroyed)
                    {
                        behaviour.Deactivate();
                    }
                }
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (!ReferenceEquals(behaviour, null) && !behaviour.destroyed && behaviour.awoken)
                    {
                        Send(behaviour, For(behaviour.GetType()).OnDestroy);
                    }
                    EngineLoop.StopCoroutines(behaviour, null);
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            Transform parent = root.transform.parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.ChildList.Remove(root.transform);
                root.transform.m_Parent = null;
            }
        }

        internal static void DestroyComponent(Component component)
        {
            if (component.destroyed)
            {
                return;
            }
            if (component is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (!ReferenceEquals(behaviour, null))
            {
                behaviour.Deactivate();
                if (behaviour.awoken)
                {
                    Send(behaviour, For(behaviour.GetType()).OnDestroy);
                }
                EngineLoop.StopCoroutines(behaviour, null);
            }
            component.destroyed = true;
            if (!ReferenceEquals(component.gameObject, null))
            {
                component.gameObject.ComponentList.Remove(component);
            }
        }
    }
}
