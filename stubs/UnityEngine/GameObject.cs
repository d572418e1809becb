// Stand-in for UnityEngine: GameObject, a named node of the scene holding a Transform and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private readonly Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool dontDestroyOnLoad;
        // A prefab placeholder answered by Resources: it lives outside the scene, so nothing on it runs.
        internal bool isAsset;
        // A placeholder prefab, a copy of one, or an object the prefab fill made: a component that the prefab's
        // object would have carried is added when the game first asks for it (see GetComponent).
        internal bool isPlaceholder;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            ComponentList.Add(m_Transform);
            if (!asset)
            {
                EngineLoop.Register(this);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || destroyed)
                {
                    return false;
                }
                Transform parent = m_Transform.parent;
                return ReferenceEquals(parent, null) ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (wasActive != activeInHierarchy)
            {
                LifeCycle.HierarchyActiveChanged(this, !wasActive);
            }
        }

        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains("/"))
            {
                // A path: its first part names a root object, the rest is found under it.
                string trimmed = name.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                foreach (GameObject go in EngineLoop.LiveGameObjects())
                {
                    if (go.name != rootName || !ReferenceEquals(go.transform.parent, null) || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? go.transform : go.transform.Find(trimmed.Substring(slash + 1));
                    if (!ReferenceEquals(found, null) && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, 0);
        }

        internal Component AddComponentInternal(Type componentType, int fillDepth)
        {
            if (destroyed || componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent failed: " + componentType + " is not a component that can be added");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && ReferenceEquals(GetComponent(required), null))
                    {
                        AddComponentInternal(required, fillDepth);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            ComponentList.Add(component);
            PrefabFill.Fill(component, fillDepth);
            if (activeInHierarchy && component is MonoBehaviour)
            {
                ((MonoBehaviour)component).Activate();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            if (!ReferenceEquals(found, null))
            {
                return found;
            }
            if (isPlaceholder && CanStandIn(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        // A placeholder answers for a component the prefab's object would have had: any engine or NGUI component,
        // or the game's script if it has none yet.
        private bool CanStandIn(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters || Serialization.IsEngineBase(type))
            {
                return false;
            }
            return !IsGameScript(type) || !ComponentList.Exists(c => IsGameScript(c.GetType()));
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in ComponentList)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        private static bool IsGameScript(Type type)
        {
            return typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != Serialization.EngineAssembly
                && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectOwn(result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component found = FindInChildren(typeof(T), includeInactive);
            if (ReferenceEquals(found, null) && isPlaceholder && CanStandIn(typeof(T)))
            {
                found = AddComponent(typeof(T));
            }
            return (T)(object)found;
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = FindComponent(type);
            if (!ReferenceEquals(own, null))
            {
                return own;
            }
            foreach (Transform child in m_Transform.ChildList.ToArray())
            {
                Component found = child.gameObject.FindInChildren(type, includeInactive);
                if (!ReferenceEquals(found, null))
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Component found = t.gameObject.GetComponent(typeof(T));
                if (!ReferenceEquals(found, null))
                {
                    return (T)(object)found;
                }
            }
            return default(T);
        }

        private void CollectOwn<T>(List<T> result)
        {
            foreach (Component c in ComponentList)
            {
                if (c is T && !c.destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(result);
            foreach (Transform child in m_Transform.ChildList.ToArray())
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        // Calls the named method on every MonoBehaviour of this object (NGUI sends its events this way).
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in ComponentList.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (ReferenceEquals(behaviour, null) || behaviour.destroyed)
                {
                    continue;
                }
                MethodInfo method = LifeCycle.FindMessage(behaviour.GetType(), methodName, value);
                if (method != null)
                {
                    received = true;
                    LifeCycle.Call(behaviour, method, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        internal override void DestroyNow()
        {
            LifeCycle.DestroyGameObject(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
