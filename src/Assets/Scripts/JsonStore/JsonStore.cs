/*
 * Gives keyed read access to data tables loaded from .qlt files. JsonStore.Load wraps a
 * CommonJsonStore in a LazyJsonStore, which records source files and index requests and replays
 * them on the first read, so nothing is loaded before it is needed. QuestDataJsonStore instead
 * keeps quest data in per-quest part files. Its constructor loads the parts for unfinished quests
 * and the starting quest, and lookups made through the JsonStore<QuestData> interface load a
 * missing part on demand.
 */
using System;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Dependency;
using Melvator.Farm;
using Melvator.Json;
using Melvator.Localization;
using Melvator.Platform;
using Melvator.Util;

namespace Melvator
{
    public class JsonStore
    {
        public static JsonStore<T> Load<T>(string name = null)
        {
            // Without a name, the file name is derived from the type name, so Load<ItemData>()
            // reads "ItemData.qlt".
            if (name == null)
            {
                Type type = typeof(T);
                name = string.Format("{0}.qlt", type.Name);
            }

            return new LazyJsonStore<CommonJsonStore<T>, T>().LoadMore(name);
        }
    }

    // This implemetation loads the dictionary lazily - i.e., it won't load
    // the dictionary until you access anything on it (indexer, a property or
    // method).
    class LazyJsonStore<TJsonStore, T> : JsonStore<T> where TJsonStore : class, JsonStore<T>, new()
    {
        /// <summary>
        /// Built by LazyLoad on the first access to Dict. Until then, loads and index requests are
        /// queued in the two lists below.
        /// </summary>
        private Melvator.Util.Lazy<TJsonStore> dict;
        private List<string> pendingSources = new List<string>();
        private List<string> pendingIndices = new List<string>();

        public LazyJsonStore()
        {
            dict = new Melvator.Util.Lazy<TJsonStore>(LazyLoad, true);
        }

        private TJsonStore Dict
        {
            get
            {
                return dict.Value;
            }
        }

        /// <summary>
        /// Replays every queued source in order before any queued index, so the indexes cover all
        /// data queued before the first read.
        /// </summary>
        private TJsonStore LazyLoad()
        {
            TJsonStore loaded = new TJsonStore();

            foreach (string source in pendingSources)
            {
                loaded.LoadMore(source);
            }

            foreach (string index in pendingIndices)
            {
                loaded.CreateIndex(index);
            }

            return loaded;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public JsonStore<T> LoadMore(string source)
        {
            // Before the first read the source is only queued; after it, the source is loaded
            // straight into the existing store.
            if (!dict.IsValueCreated)
            {
                pendingSources.Add(source);
            }
            else
            {
                Dict.LoadMore(source);
            }

            return this;
        }

        /// <summary>
        /// This and every read member below go through Dict, so each of them triggers the deferred
        /// load.
        /// </summary>
        public Dictionary<string, Dictionary<object, List<string>>> Index
        {
            get
            {
                return Dict.Index;
            }
        }

        public T this[int key]
        {
            get
            {
                return Dict[key];
            }
        }

        public bool ContainsKey(int key)
        {
            return Dict.ContainsKey(key);
        }

        public bool TryGetValue(int key, out T value)
        {
            return Dict.TryGetValue(key, out value);
        }

        public T this[string key]
        {
            get
            {
                return Dict[key];
            }
        }

        public bool ContainsKey(string key)
        {
            return Dict.ContainsKey(key);
        }

        public bool TryGetValue(string key, out T value)
        {
            return Dict.TryGetValue(key, out value);
        }

        public T Find(Predicate<T> match)
        {
            return Dict.Find(match);
        }

        public List<T> FindAll(Predicate<T> match)
        {
            return Dict.FindAll(match);
        }

        public void CreateIndex(string propertyName)
        {
            // Follows the same queue-or-forward rule as LoadMore.
            if (!dict.IsValueCreated)
            {
                pendingIndices.Add(propertyName);
            }
            else
            {
                Dict.CreateIndex(propertyName);
            }
        }

        public List<string> FindIndex(string index, object find)
        {
            return Dict.FindIndex(index, find);
        }

        public int Count
        {
            get
            {
                return Dict.Count;
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                return Dict.Keys;
            }
        }

        public IEnumerable<T> Values
        {
            get
            {
                return Dict.Values;
            }
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return Dict.GetEnumerator();
        }
    }

    class QuestDataJsonStore : CommonJsonStore<QuestData>, JsonStore<QuestData>
    {
        private static string GetQltFileName()
        {
            return "QuestData.qlt";
        }

        private static string GetPartedQltFileName(string id)
        {
            return string.Format("Quests/QuestData{0}.qlt", id);
        }

        /// <summary>
        /// Collects the part files for every quest whose reward has not been received, plus the
        /// first quest's part; the set keeps each file from being loaded twice.
        /// </summary>
        public QuestDataJsonStore()
        {
            // collect the parts of quests the user has not finished yet
            HashSet<string> sources = new HashSet<string>();

            {
                var user = User.Instance;
                foreach (var questKeyValue in user.Quests)
                {
                    if (questKeyValue.Value == null || questKeyValue.Value.RewardReceived)
                    {
                        continue;
                    }

                    var source = GetPartedQltFileName(questKeyValue.Value.Id);
                    if (!sources.Contains(source))
                    {
                        sources.Add(source);
                    }
                }
            }

            // add: starting quest
            {
                var source = GetPartedQltFileName(SystemOption.FirstQuestId);
                if (!sources.Contains(source))
                {
                    sources.Add(source);
                }
            }

            foreach (var source in sources)
            {
                LoadMore(source);
            }
        }

        /// <summary>
        /// Only lookups made through the JsonStore&lt;QuestData&gt; interface load missing parts;
        /// calls on the class type reach the inherited members directly. Inside, this[key] binds to
        /// the inherited public indexer rather than this explicit one, so the call does not
        /// recurse.
        /// </summary>
        QuestData JsonStore<QuestData>.this[int key]
        {
            get
            {
                CheckPartLoaded(key);
                return this[key];
            }
        }

        bool JsonStore<QuestData>.ContainsKey(int key)
        {
            CheckPartLoaded(key);
            return ContainsKey(key);
        }

        bool JsonStore<QuestData>.TryGetValue(int key, out QuestData value)
        {
            CheckPartLoaded(key);
            return TryGetValue(key, out value);
        }
        
        QuestData JsonStore<QuestData>.this[string key]
        {
            get
            {
                CheckPartLoaded(key);
                return this[key];
            }
        }

        bool JsonStore<QuestData>.ContainsKey(string key)
        {
            CheckPartLoaded(key);
            return ContainsKey(key);
        }

        bool JsonStore<QuestData>.TryGetValue(string key, out QuestData value)
        {
            CheckPartLoaded(key);
            return TryGetValue(key, out value);
        }

        public void CheckPartLoaded(int key)
        {
            // A key that is not yet present loads the part file named after it. For example, key
            // 12 loads "Quests/QuestData12.qlt".
            if (!ContainsKey(key))
            {
                LoadMore(GetPartedQltFileName(key.ToString()));
            }
        }

        public void CheckPartLoaded(string key)
        {
            if (!ContainsKey(key))
            {
                LoadMore(GetPartedQltFileName(key));
            }
        }
    }
}
