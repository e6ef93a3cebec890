// Stand-in of the host IDE: collection and stream utilities (PELTELOR.ElreVia.Utilities).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PELTELOR.ElreVia.Utilities
{
    public class LList<T> : List<T>
    {
        public LList()
        {
        }

        public LList(int capacity) : base(capacity)
        {
        }

        public LList(IEnumerable<T> collection) : base(collection)
        {
        }
    }

    public class LDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public LDictionary()
        {
        }

        public LDictionary(int capacity) : base(capacity)
        {
        }

        public LDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        public LDictionary(int capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer)
        {
        }
    }

    public class LHashSet<T> : HashSet<T>
    {
        public LHashSet()
        {
        }

        public LHashSet(IEnumerable<T> collection) : base(collection)
        {
        }

        public LHashSet(IEqualityComparer<T> comparer) : base(comparer)
        {
        }
    }

    public class Set<T> : HashSet<T>
    {
        public Set()
        {
        }

        public Set(IEnumerable<T> collection) : base(collection)
        {
        }
    }

    public static class CollectionExtensions
    {
        public static LList<T> ToLList<T>(this IEnumerable<T> source)
        {
            return new LList<T>(source);
        }

        public static LDictionary<TKey, TValue> ToLDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            var result = new LDictionary<TKey, TValue>();
            foreach (var pair in source)
            {
                result.Add(pair.Key, pair.Value);
            }
            return result;
        }

        public static void AddRange<T>(this ISet<T> set, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                set.Add(item);
            }
        }
    }

    /// <summary>A memory stream (the host's keeps its buffer in chunks).</summary>
    public class ChunkedMemoryStream : MemoryStream
    {
    }
}
