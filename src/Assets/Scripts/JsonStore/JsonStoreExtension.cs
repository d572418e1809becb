/*
 * Adds a key lookup that returns a fallback value instead of failing when the key is absent.
 */
using System.Runtime.InteropServices;

namespace Melvator
{
    public static class JsonStoreExtension
    {
        public static T GetValueOrDefault<T>(this JsonStore<T> jsonStore, string key, [Optional] T defaultValue)
        {
            T value;
            return jsonStore.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
