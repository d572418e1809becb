using System;
using System.Collections.Generic;

namespace Melvator
{
    // A master-data table: rows of T by their string id, read from "<Type>.qlt" files.
    public interface JsonStore<T> : IEnumerable<KeyValuePair<string, T>>
    {
        JsonStore<T> LoadMore(string source);

        Dictionary<string, Dictionary<object, List<string>>> Index { get; }

        T this[int key] { get; }

        bool ContainsKey(int key);

        bool TryGetValue(int key, out T value);

        T this[string key] { get; }

        bool ContainsKey(string key);

        bool TryGetValue(string key, out T value);

        T Find(Predicate<T> match);

        List<T> FindAll(Predicate<T> match);

        void CreateIndex(string propertyName);

        List<string> FindIndex(string index, object find);

        int Count { get; }

        IEnumerable<string> Keys { get; }

        IEnumerable<T> Values { get; }
    }
}
