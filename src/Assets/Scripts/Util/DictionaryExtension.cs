using System.Collections.Generic;

namespace Melvator.Util
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// Copies the source's entries into the dictionary; a key in both takes the source's value.
        /// </summary>
        public static void MergeWith(this Dictionary<string, object> target, Dictionary<string, object> source)
        {
            if (source == null)
            {
                return;
            }
            foreach (var pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}
