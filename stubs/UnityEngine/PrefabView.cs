// Stand-in for UnityEngine: a prefab built from its view (not a Unity API). There is no art, so the project ships,
// at a prefab's path under Assets/Resources (X.prefab), a view of what the game's scripts read of that prefab, in JSON:
//   { "components": ["UIToggle", ...],            the object's components (the root carries the script of its name)
//     "active": false,                             whether it starts active (default true)
//     "enabled": false,                            whether its components start enabled (a tween played when called)
//     "values": { "group": 1 },                    plain serialized fields of its components
//     "fields": { "tabs": ["Tabs/A", "Tabs/B"] },  serialized fields of its components: the objects at these paths
//                                                  under it ("." itself), as GameObject, Transform or the field's component
//     "events": { "onClick": "OnClose" },          an NGUI event list (of its first component that has one by that name,
//                                                  as each list is one component's) calls the method of the nearest
//                                                  script on it or above it (a method taking a GameObject is given it,
//                                                  one taking a component the nearest such component on it or above it;
//                                                  "OnTab(../Page)" hands the object at that path, relative to it, instead)
//     "children": { "Name": { ... } } }
// The result is a placeholder prefab as Resources makes one: what the view doesn't name is filled in as before.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabView
    {
        private const int NoFill = 100;
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        internal static GameObject Build(string name, string file, Type script)
        {
            JObject view = JObject.Parse(File.ReadAllText(file));
            GameObject prefab = new GameObject(name, true) { isPlaceholder = true };
            if (script != null)
            {
                prefab.AddComponentInternal(script, NoFill);
            }
            List<KeyValuePair<GameObject, JObject>> nodes = new List<KeyValuePair<GameObject, JObject>>();
            Make(prefab, view, nodes);
            foreach (KeyValuePair<GameObject, JObject> node in nodes)
            {
                SetValues(node.Key, node.Value["values"] as JObject);
                SetFields(node.Key, node.Value["fields"] as JObject, file);
                SetEvents(node.Key, node.Value["events"] as JObject, file);
            }
            foreach (KeyValuePair<GameObject, JObject> node in nodes)
            {
                foreach (Component component in node.Key.ComponentList.ToArray())
                {
                    PrefabFill.Fill(component, 0);
                }
            }
            foreach (KeyValuePair<GameObject, JObject> node in nodes)
            {
                if (node.Value.Value<bool?>("active") == false)
                {
                    node.Key.m_ActiveSelf = false;
                }
                if (node.Value.Value<bool?>("enabled") == false)
                {
                    foreach (Component component in node.Key.ComponentList)
                    {
                        if (component is Behaviour)
                        {
                            ((Behaviour)component).m_Enabled = false;
                        }
                    }
                }
            }
            return prefab;
        }

        private static void Make(GameObject go, JObject view, List<KeyValuePair<GameObject, JObject>> nodes)
        {
            nodes.Add(new KeyValuePair<GameObject, JObject>(go, view));
            foreach (JToken component in view["components"] ?? new JArray())
            {
                Type type = FindComponent((string)component);
                if (ReferenceEquals(go.FindComponent(type), null))
                {
                    go.AddComponentInternal(type, NoFill);
                }
            }
            foreach (JProperty child in (view["children"] as JObject ?? new JObject()).Properties())
            {
                GameObject childObject = new GameObject(child.Name) { isPlaceholder = true };
                childObject.transform.SetParent(go.transform, false);
                Make(childObject, (JObject)child.Value, nodes);
            }
        }

        private static void SetValues(GameObject go, JObject values)
        {
            foreach (JProperty value in (values ?? new JObject()).Properties())
            {
                foreach (KeyValuePair<Component, FieldInfo> field in Fields(go, value.Name))
                {
                    field.Value.SetValue(field.Key, value.Value.ToObject(field.Value.FieldType));
                }
            }
        }

        private static void SetFields(GameObject go, JObject fields, string file)
        {
            foreach (JProperty binding in (fields ?? new JObject()).Properties())
            {
                List<KeyValuePair<Component, FieldInfo>> found = Fields(go, binding.Name);
                if (found.Count == 0)
                {
                    throw new InvalidDataException(file + ": no field " + binding.Name + " on " + go.name);
                }
                foreach (KeyValuePair<Component, FieldInfo> field in found)
                {
                    Type type = field.Value.FieldType;
                    if (binding.Value is JArray)
                    {
                        bool isArray = type.IsArray;
                        Type element = isArray ? type.GetElementType() : type.GetGenericArguments()[0];
                        IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                        foreach (JToken path in binding.Value)
                        {
                            list.Add(As(Find(go, (string)path, file), element));
                        }
                        object value = list;
                        if (isArray)
                        {
                            Array array = Array.CreateInstance(element, list.Count);
                            list.CopyTo(array, 0);
                            value = array;
                        }
                        field.Value.SetValue(field.Key, value);
                    }
                    else
                    {
                        field.Value.SetValue(field.Key, As(Find(go, (string)binding.Value, file), type));
                    }
                }
            }
        }

        private static void SetEvents(GameObject go, JObject events, string file)
        {
            foreach (JProperty binding in (events ?? new JObject()).Properties())
            {
                string methodName = (string)binding.Value;
                GameObject parameter = go;
                int open = methodName.IndexOf('(');
                if (open > 0 && methodName.EndsWith(")"))
                {
                    parameter = Find(go, methodName.Substring(open + 1, methodName.Length - open - 2), file);
                    methodName = methodName.Substring(0, open);
                }
                MonoBehaviour target = null;
                MethodInfo method = null;
                for (Transform t = go.transform; t != null && method == null; t = t.parent)
                {
                    foreach (Component c in t.gameObject.ComponentList)
                    {
                        method = c is MonoBehaviour && c.GetType().Assembly != Serialization.EngineAssembly ? FindMethod(c.GetType(), methodName) : null;
                        if (method != null)
                        {
                            target = (MonoBehaviour)c;
                            break;
                        }
                    }
                }
                List<KeyValuePair<Component, FieldInfo>> lists = Fields(go, binding.Name);
                if (method == null || lists.Count == 0)
                {
                    throw new InvalidDataException(file + ": no event " + binding.Name + " or method " + methodName + " for " + go.name);
                }
                EventDelegate call = new EventDelegate(target, methodName, method.GetParameters().Length == 1 ? Parameter(parameter, method.GetParameters()[0].ParameterType) : null);
                ((List<EventDelegate>)lists[0].Value.GetValue(lists[0].Key)).Add(call);
            }
        }

        // The object an event's call is given: the GameObject itself, or the nearest component of the type on it or above.
        private static Object Parameter(GameObject go, Type type)
        {
            if (type == typeof(GameObject))
            {
                return go;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Component component = t.gameObject.FindComponent(type);
                if (!ReferenceEquals(component, null))
                {
                    return component;
                }
            }
            return null;
        }

        // A method without parameters or with one GameObject or component, as an NGUI event calls it.
        private static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name == name && (parameters.Length == 0 || (parameters.Length == 1
                    && (parameters[0].ParameterType == typeof(GameObject) || typeof(Component).IsAssignableFrom(parameters[0].ParameterType)))))
                {
                    return method;
                }
            }
            return null;
        }

        private static List<KeyValuePair<Component, FieldInfo>> Fields(GameObject go, string name)
        {
            List<KeyValuePair<Component, FieldInfo>> found = new List<KeyValuePair<Component, FieldInfo>>();
            foreach (Component component in go.ComponentList)
            {
                foreach (FieldInfo field in Serialization.ScriptFields(component.GetType()))
                {
                    bool serialized = Serialization.IsSerialized(field) || (field.DeclaringType.Assembly == Serialization.EngineAssembly && !field.IsNotSerialized);
                    if (field.Name == name && serialized)
                    {
                        found.Add(new KeyValuePair<Component, FieldInfo>(component, field));
                        break;
                    }
                }
            }
            return found;
        }

        private static GameObject Find(GameObject go, string path, string file)
        {
            Transform current = go.transform;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0 || part == ".")
                {
                    continue;
                }
                current = part == ".." ? current.parent : current.ChildList.Find(x => x.name == part);
                if (current == null)
                {
                    throw new InvalidDataException(file + ": no object " + path + " under " + go.name);
                }
            }
            return current.gameObject;
        }

        private static object As(GameObject go, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return go;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            return go.FindComponent(type) ?? go.AddComponentInternal(type, NoFill);
        }

        private static Type FindComponent(string name)
        {
            Type found;
            if (componentTypes.TryGetValue(name, out found))
            {
                return found;
            }
            found = Resources.FindType(type => (type.Name == name || type.FullName == name) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract);
            if (found == null)
            {
                throw new InvalidDataException("no component " + name);
            }
            componentTypes[name] = found;
            return found;
        }
    }
}
