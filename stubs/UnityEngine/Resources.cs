// Stand-in for UnityEngine: Resources. Text assets are read from files under RootPath (a Unity path has no
// extension, so "Text/Init" matches Text/Init.txt, .json, .bytes, .qlt ...). There is no art: a prefab is
// answered by a blank GameObject outside the scene that carries the game's script of the prefab's name, if the
// game has one (else the game's script that the game first asks it for), built from the prefab's view when the
// project ships one (X.prefab, see PrefabView), and an art asset by a blank object of its type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static string m_RootPath;

        // The folder that plays Assets/Resources; by default the first src/Assets/Resources found above the
        // current directory or the program's folder.
        public static string RootPath
        {
            get
            {
                if (m_RootPath == null)
                {
                    m_RootPath = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory)
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "Resources");
                }
                return m_RootPath;
            }
            set { m_RootPath = value; }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached)
            {
                return cached;
            }
            Object asset = Make(path, systemTypeInstance);
            if (!ReferenceEquals(asset, null))
            {
                cache[key] = asset;
            }
            return asset;
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            return Load(path, type);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(cache))
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    cache.Remove(pair.Key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        private static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path.TrimEnd('/'));
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
                type = typeof(GameObject);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                // A prefab answered through one of its components.
                GameObject prefab = Load(path, typeof(GameObject)) as GameObject;
                return prefab.GetComponent(type) ?? prefab.AddComponent(type);
            }
            string view = Path.Combine(RootPath, path.Replace('/', Path.DirectorySeparatorChar) + ".prefab");
            if (type == typeof(GameObject) && File.Exists(view))
            {
                return PrefabView.Build(name, view, FindScript(name));
            }
            return MakeBlank(name, type);
        }

        // A blank asset of that type (a GameObject outside the scene for a prefab), or null if it can't be made.
        internal static Object MakeBlank(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                // a prefab carries the script it is named after, when the game has one
                GameObject prefab = new GameObject(name, true) { isPlaceholder = true };
                Type script = FindScript(Path.GetFileNameWithoutExtension(name));
                if (script != null)
                {
                    prefab.AddComponent(script);
                }
                return prefab;
            }
            if (type == typeof(Texture))
            {
                type = typeof(Texture2D);
            }
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = name;
                return blank;
            }
            return null;
        }

        private static Type FindScript(string name)
        {
            return FindType(type => type.Assembly != Serialization.EngineAssembly && type.Name == name
                && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters);
        }

        // The first type of the loaded assemblies that matches, or null.
        internal static Type FindType(Func<Type, bool> match)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && match(type))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(RootPath, path.Replace('/', Path.DirectorySeparatorChar));
            string directory = Path.GetDirectoryName(full);
            string baseName = Path.GetFileName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string found = null;
            foreach (string file in Directory.GetFiles(directory))
            {
                if (Path.GetFileNameWithoutExtension(file) != baseName || file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    || file.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (found == null || string.CompareOrdinal(file, found) < 0)
                {
                    found = file;
                }
            }
            return found;
        }

        private static string FindRoot(string start)
        {
            for (DirectoryInfo dir = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "src", "Assets", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    // Stand-in for UnityEngine: TextAsset, the text or bytes of a file.
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }
    }
}
