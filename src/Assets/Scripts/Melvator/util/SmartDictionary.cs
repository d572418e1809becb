/*
 * Wraps a Dictionary and records in LastChangedKey the key most recently written through either
 * Add overload or the indexer setter. Every other operation is forwarded unchanged. Remove and
 * Clear leave LastChangedKey as it was, so it can name a key that is no longer present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Melvator.Util
{
    class SmartDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Holds default(TKey) until the first write and is not reset by Remove or Clear.
        /// </summary>
        public TKey LastChangedKey { get; set; }

        private Dictionary<TKey, TValue> dictionary;

        public SmartDictionary()
        {
            dictionary = new Dictionary<TKey, TValue>();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TKey key, TValue value)
        {
            // Dictionary.Add throws on a duplicate key before the next line runs, so a failed Add
            // keeps the previous LastChangedKey.
            dictionary.Add(key, value);
            LastChangedKey = key;
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public ICollection<TKey> Keys
        {
            get { return dictionary.Keys; }
        }

        public bool Remove(TKey key)
        {
            return dictionary.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get { return dictionary.Values; }
        }

        public TValue this[TKey key]
        {
            get
            {
                return dictionary[key];
            }
            set
            {
                // Assignment inserts or overwrites without throwing, and the key is recorded in
                // both cases.
                dictionary[key] = value;
                LastChangedKey = key;
            }
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            dictionary.Add(item.Key, item.Value);
            LastChangedKey = item.Key;
        }

        public void Clear()
        {
            dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return dictionary.Contains(item);
        }

        public int Count
        {
            get { return dictionary.Count; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Matches by key only and ignores item.Value, so a pair whose value differs from the
            // stored one still removes the entry and returns true.
            return dictionary.Remove(item.Key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The cast succeeds because Dictionary's struct enumerator implements the generic
            // interface; the struct is boxed here.
            return (IEnumerator<KeyValuePair<TKey, TValue>>)dictionary.GetEnumerator();
        }
    }
}
