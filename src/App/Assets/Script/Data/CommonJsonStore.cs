/*
 * Keeps a string-keyed table of T records loaded from JSON files, and answers direct lookups and
 * reverse lookups by property value. LoadMore merges each file into the shared dictionary, so
 * later files overwrite earlier entries with the same key. It then extends every index registered
 * through CreateIndex with only the entries just loaded. Because CreateIndex builds over the whole
 * current table, an index made before or after loading ends up covering every entry. Index maps a
 * property name to each value and the keys holding it, and FindIndex reads it, while Find and
 * FindAll scan every record.
 */
using System.Collections;
using System.Collections.Generic;
using LanneRo.Convert;
using System.IO;
using Melvator.Util;
using System.Diagnostics;
using System;
using Melvator.Context;
using Melvator.Attribute;
using System.Reflection;
using Melvator.Log;
using Melvator.GameAction.LogInfo;
using Melvator.Schema;
using Melvator.Task;

namespace Melvator {
	class CommonJsonStore<T> : JsonStore<T> {
		/// <summary>
		/// All loaded records by string key; the integer overloads convert their key with ToString,
		/// so 42 looks up "42".
		/// </summary>
		private Dictionary<string, T> dict = new Dictionary<string, T> ();
        public Dictionary<string, Dictionary<object, List<string>>> Index { get; set; }
        private HashSet<string> indexes = new HashSet<string>();

        public JsonStore<T> LoadMore (string source) {
			Stopwatch timer = Stopwatch.StartNew ();
			var fileFullPath = Path.Combine (ResourceHelper.Path, source);
			// This local dict holds only this file's entries and shadows the field, while
			// this.dict below is the whole store. A null result leaves the store unchanged and
			// skips the log lines.
			var dict = JsonConverter.ToObjectFromFile<Dictionary<string, T>> (fileFullPath);
			if (dict == null) {
				return this;
			}

			foreach (var kv in dict) {
				// An overwritten key is first removed from every value bucket of every index,
				// otherwise its old property value would still list it; buckets left empty stay in
				// place.
				if (Index != null && this.dict.ContainsKey(kv.Key)) {
					foreach (var bucket in Index.Values) {
						foreach (var keys in bucket.Values) {
							keys.Remove(kv.Key);
						}
					}
				}
				this.dict[kv.Key] = kv.Value;
            }
            // Indexes only this file's entries; since replaced keys were just removed, each lands
            // in the bucket of its new value.
            foreach (var index in indexes)
            {
                CreateIncrementalIndex(index, dict);
            }

            timer.Stop();
			Log.Logger.Instance.LogFormat (
				"JsonStore",
				"Loaded {0}, elapsed: {1} ms",
				source,
				timer.ElapsedMilliseconds);


			// Checks the size of the whole store, not this file's count, so the warning fires only
			// while the store is still empty.
			if (this.dict.Count == 0) {
				Log.Logger.Instance.LogWarningFormat("JsonStore","ConstData {0} return 0 items",source);
			}
			return this;
		}

		/// <summary>
		/// A missing key rethrows KeyNotFoundException with the key in the message and the original
		/// exception as inner exception.
		/// </summary>
		public T this [int key] {
			get {
				try {
					return dict [key.ToString ()];
				} catch (KeyNotFoundException e) {
					throw new KeyNotFoundException (string.Format ("Key: {0}", key), e);
				}
			}
		}

		public bool ContainsKey (int key) {
			return dict.ContainsKey (key.ToString ());
		}

		public bool TryGetValue (int key, out T value) {
			return dict.TryGetValue (key.ToString (), out value);
		}

		public T this [string key] {
			get {
				try {
					return dict [key.ToString ()];
				} catch (KeyNotFoundException e) {
					throw new KeyNotFoundException (string.Format ("Key: {0}", key), e);
				}
			}
		}

		public bool ContainsKey (string key) {
			return dict.ContainsKey (key);
		}

		public bool TryGetValue (string key, out T value) {
			return dict.TryGetValue (key, out value);
		}

		/// <summary>
		/// Returns the first match in dictionary enumeration order, or default(T) (null for
		/// reference types) when nothing matches.
		/// </summary>
		public T Find (Predicate<T> match) {
			foreach (var kv in this) {
				if (match (kv.Value)) {
					return kv.Value;
				}
			}

			return default (T);
		}

		public List<T> FindAll (Predicate<T> match) {
			var results = new List<T> ();
			foreach (var kv in this) {
				if (match (kv.Value)) {
					results.Add (kv.Value);
				}
			}
			return results;
		}

        /// <summary>
        /// The Index map and the property's bucket are created before the reflection checks, so a
        /// name with no public property or getter still gets an empty index. Null property values
        /// are not indexed, and a key is added to a value's list at most once. Values act as
        /// dictionary keys through object equality, so boxed numbers match by value.
        /// </summary>
        private void CreateIncrementalIndex (string propertyName, IEnumerable<KeyValuePair<string, T>> list)
        {
            if (Index == null)
            {
                Index = new Dictionary<string, Dictionary<object, List<string>>> ();
            }

            if (!Index.ContainsKey(propertyName)) {
                Index.Add(propertyName, new Dictionary<object, List<string>>());
            }

            PropertyInfo propertyInfo = typeof(T).GetProperty(propertyName);
            if (propertyInfo == null) {
                return;
            }

            MethodInfo getMethod = propertyInfo.GetGetMethod();
            if (getMethod == null) {
                return;
            }

            foreach (var kv in list) {
                var value = getMethod.Invoke(kv.Value, null);
                if (value == null) {
                    continue;
                }

                if (!Index[propertyName].ContainsKey(value))
                {
                    Index[propertyName].Add(value, new List<string>());
                }

                if (!Index[propertyName][value].Contains(kv.Key))
                {
                    Index[propertyName][value].Add(kv.Key);
                }
            }
        }

        public void CreateIndex(string propertyName)
        {
            // A repeat registration is ignored, so each index is built once and then kept current
            // by LoadMore.
            if (!indexes.Add(propertyName))
            {
                return;
            }
            this.CreateIncrementalIndex(propertyName, dict);
        }

        /// <summary>
        /// Returns a new empty list when the index or value is unknown. Otherwise it returns the
        /// list stored inside Index, so changes made by the caller change the index itself.
        /// </summary>
        public List<string> FindIndex (string index, object find)
        {
            if (Index == null || !Index.ContainsKey(index))
            {
                return new List<string>();
            }

            if (!Index[index].ContainsKey(find)) {
                return new List<string>();
            }

            return Index[index][find];
        }

		public int Count {get { return dict.Count; }}
        public IEnumerable<string> Keys {get { return dict.Keys; }}
		public IEnumerable<T> Values {get { return dict.Values; }}

		IEnumerator IEnumerable.GetEnumerator () {
			return this.GetEnumerator ();
		}

		public IEnumerator<KeyValuePair<string, T>> GetEnumerator () {
			return dict.GetEnumerator ();
		}
	}
}
