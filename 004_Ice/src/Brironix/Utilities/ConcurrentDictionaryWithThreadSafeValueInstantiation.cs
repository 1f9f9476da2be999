/*
 * Wraps a ConcurrentDictionary whose entries are Lazy<TValue>, so that values produced by the
 * GetOrAdd and AddOrUpdate factories are created at most once per stored entry. Without the Lazy,
 * ConcurrentDictionary may call its own factory delegates several times under contention and keep
 * only one result. The read paths (indexer, TryGetValue, Values, enumeration, ToArray, TryRemove)
 * unwrap by reading Lazy.Value, which runs a pending factory on the reading thread the first time.
 * All the interface implementations delegate to the same inner dictionary, so every view shares
 * one store and one set of keys.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Brironix.Utilities
{
    /// <summary>
    /// This is a hybrid between a concurrent dictionary and a Lazy instance of a dictionary,
    /// I use it when I need a thread safe dictionary and the value is a thread sensitive
    /// instance.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    public class ConcurrentDictionaryWithThreadSafeValueInstantiation<TKey, TValue> :
        IDictionary<TKey, TValue>, ICollection<KeyValuePair<TKey, TValue>>, IEnumerable<KeyValuePair<TKey, TValue>>, IEnumerable,
        IDictionary, ICollection, IReadOnlyDictionary<TKey, TValue>, IReadOnlyCollection<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// Backing store for every interface. Only the Lazy instance that wins an insert race is
        /// ever evaluated; Lazy instances that ConcurrentDictionary discards never run their
        /// factory.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, Lazy<TValue>> innerDictionary;

        public ConcurrentDictionaryWithThreadSafeValueInstantiation()
        {
            innerDictionary = new ConcurrentDictionary<TKey, Lazy<TValue>>();
        }

        /// <summary>
        /// The comparer decides key equality for every operation, including ContainsKey, Remove and
        /// the Keys snapshot.
        /// </summary>
        public ConcurrentDictionaryWithThreadSafeValueInstantiation(IEqualityComparer<TKey> comparer)
        {
            innerDictionary = new ConcurrentDictionary<TKey, Lazy<TValue>>(comparer);
        }

        public ConcurrentDictionaryWithThreadSafeValueInstantiation(int concurrencyLevel, int capacity)
        {
            innerDictionary = new ConcurrentDictionary<TKey, Lazy<TValue>>(concurrencyLevel, capacity);
        }

        public ConcurrentDictionaryWithThreadSafeValueInstantiation(int concurrencyLevel, int capacity, IEqualityComparer<TKey> comparer)
        {
            innerDictionary = new ConcurrentDictionary<TKey, Lazy<TValue>>(concurrencyLevel, capacity, comparer);
        }

        #region interface ValueCreatorBasedDictionary<TKey,TValue>

        public TValue this[TKey key]
        {
            get
            {
                // Throws KeyNotFoundException for a missing key. For a present key, Value runs the
                // pending factory if it has not run yet. If that factory threw, the Lazy rethrows
                // the cached exception on every read until the entry is replaced or removed.
                return innerDictionary[key].Value;
            }

            set
            {
                // The value already exists, so the Lazy only holds it. The assignment replaces any
                // earlier Lazy, including one whose factory has not run yet.
                innerDictionary[key] = new Lazy<TValue>(() => value);
            }
        }

        public int Count
        {
            get
            {
                return innerDictionary.Count;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return innerDictionary.IsEmpty;
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                // ConcurrentDictionary returns a snapshot of the keys, so later additions or
                // removals do not show up in the returned collection.
                return innerDictionary.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                // Builds a read-only snapshot and forces each entry's factory to run on this
                // thread if it has not already run. A factory that throws makes the whole property
                // throw.
                var values = innerDictionary.Values;
                List<TValue> valuesList = new List<TValue>(values.Count);
                foreach (var value in values)
                {
                    valuesList.Add(value.Value);
                }
                return new ReadOnlyCollection<TValue>(valuesList);
            }
        }

        public TValue AddOrUpdate(TKey key, TValue addValue, Func<TKey, TValue, TValue> updateValueFactory)
        {
            // The update Lazy reads oldValue.Value only when it is itself evaluated, so a chain of
            // updates resolves in order. For example, if the key holds 5 and updateValueFactory
            // adds 1, the new Lazy computes 6 by first reading the old Lazy. The trailing .Value
            // forces the returned entry, so the caller always receives a computed value.
            return innerDictionary.AddOrUpdate(key, new Lazy<TValue>(() => addValue),
                (k, oldValue) =>
                {
                    return new Lazy<TValue>(() => updateValueFactory(k, oldValue.Value), LazyThreadSafetyMode.ExecutionAndPublication);
                }).Value;
        }

        public TValue AddOrUpdate(TKey key, Func<TKey, TValue> addValueFactory, Func<TKey, TValue, TValue> updateValueFactory)
        {
            // Both factories are deferred. If ConcurrentDictionary retries under contention, only
            // the Lazy it returns is evaluated, so addValueFactory or updateValueFactory runs once
            // for that entry rather than once per attempt.
            return innerDictionary.AddOrUpdate(key,
                (k) => new Lazy<TValue>(() => addValueFactory(k), LazyThreadSafetyMode.ExecutionAndPublication),
                (k, oldValue) =>
                {
                    return new Lazy<TValue>(() => updateValueFactory(k, oldValue.Value), LazyThreadSafetyMode.ExecutionAndPublication);
                }).Value;
        }

        public void Clear()
        {
            innerDictionary.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return innerDictionary.ContainsKey(key);
        }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            // Concurrent callers for the same missing key may each build a Lazy, but
            // ConcurrentDictionary keeps one and hands it to all of them. ExecutionAndPublication
            // then runs valueFactory once, while the other callers block until it finishes.
            return innerDictionary.GetOrAdd(key,
                (k) => new Lazy<TValue>(() => valueFactory(k), LazyThreadSafetyMode.ExecutionAndPublication)).Value;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The ConcurrentDictionary enumerator walks live data rather than a snapshot and does
            // not throw on concurrent changes. Each yielded pair forces that entry's Lazy.
            var e = innerDictionary.GetEnumerator();
            while (e.MoveNext())
            {
                yield return new KeyValuePair<TKey, TValue>(e.Current.Key, e.Current.Value.Value);
            }
        }

        public KeyValuePair<TKey, TValue>[] ToArray()
        {
            // Takes a point-in-time snapshot first and then evaluates each Lazy, so the result
            // length matches the snapshot even if entries are added or removed meanwhile.
            var array = innerDictionary.ToArray();
            KeyValuePair<TKey, TValue>[] result = new KeyValuePair<TKey, TValue>[array.Length];
            for (int i = 0; i < result.Length; i++)
            {
                var cur = array[i];
                result[i] = new KeyValuePair<TKey, TValue>(cur.Key, cur.Value.Value);
            }
            return result;
        }

        public bool TryAdd(TKey key, TValue value)
        {
            // Returns false and leaves the existing entry untouched when the key is already
            // present.
            return innerDictionary.TryAdd(key, new Lazy<TValue>(() => value));
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            Lazy<TValue> lazy;
            bool found = innerDictionary.TryGetValue(key, out lazy);
            // On a miss, value is default(TValue), for example 0 for int or null for a reference
            // type.
            value = found ? lazy.Value : default(TValue);
            return found;
        }

        public bool TryRemove(TKey key, out TValue value)
        {
            Lazy<TValue> lazy;
            bool removed = innerDictionary.TryRemove(key, out lazy);
            // The removed Lazy is evaluated after removal, so a factory that never ran before may
            // run here, on the removing thread.
            value = removed ? lazy.Value : default(TValue);
            return removed;
        }
        #endregion
        #region interface IDictionary<TKey,TValue>

        /// <summary>
        /// Goes through ConcurrentDictionary's explicit IDictionary&lt;,&gt; Add, which throws
        /// ArgumentException when the key already exists, whereas TryAdd returns false.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            ((IDictionary<TKey, Lazy<TValue>>)innerDictionary).Add(key, new Lazy<TValue>(() => value));
        }

        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            return ((IDictionary<TKey, Lazy<TValue>>)innerDictionary).Remove(key);
        }

        bool IDictionary<TKey, TValue>.TryGetValue(TKey key, out TValue value)
        {
            Lazy<TValue> lazy;
            bool found = innerDictionary.TryGetValue(key, out lazy);
            value = found ? lazy.Value : default(TValue);
            return found;
        }
        #endregion
        #region interface IDictionary

        object IDictionary.this[object key]
        {
            get
            {
                return ((Lazy<TValue>)((IDictionary)innerDictionary)[key]).Value;
            }
            // The cast to TValue sits inside the Lazy, so it runs on the first read of this entry
            // rather than at assignment.
            set
            {
                ((IDictionary)innerDictionary)[key] = new Lazy<TValue>(() => (TValue)value);
            }
        }

        bool IDictionary.IsFixedSize
        {
            get
            {
                return ((IDictionary)innerDictionary).IsFixedSize;
            }
        }

        bool IDictionary.IsReadOnly
        {
            get
            {
                return ((IDictionary)innerDictionary).IsReadOnly;
            }
        }

        ICollection IDictionary.Keys
        {
            get
            {
                return ((IDictionary)innerDictionary).Keys;
            }
        }

        ICollection IDictionary.Values
        {
            get
            {
                // Reuses the snapshot from Values. ReadOnlyCollection<TValue> implements the
                // non-generic ICollection, so the cast succeeds.
                return (ICollection)Values;
            }
        }

        void IDictionary.Add(object key, object value)
        {
            ((IDictionary)innerDictionary).Add(key, new Lazy<TValue>(() => (TValue)value));
        }

        bool IDictionary.Contains(object key)
        {
            return ((IDictionary)innerDictionary).Contains(key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            // Adapts the generic iterator so that non-generic callers receive DictionaryEntry
            // items carrying unwrapped values.
            return new DictionaryEnumerator(GetEnumerator());
        }

        /// <summary>
        /// Key, Value, Entry and Current all read the wrapped enumerator's current pair, so they
        /// are meaningful only after MoveNext has returned true.
        /// </summary>
        private sealed class DictionaryEnumerator : IDictionaryEnumerator
        {
            private readonly IEnumerator<KeyValuePair<TKey, TValue>> inner;

            internal DictionaryEnumerator(IEnumerator<KeyValuePair<TKey, TValue>> inner)
            {
                this.inner = inner;
            }

            public DictionaryEntry Entry => new DictionaryEntry(inner.Current.Key, inner.Current.Value);

            public object Key => inner.Current.Key;

            public object Value => inner.Current.Value;

            public object Current => Entry;

            public bool MoveNext() => inner.MoveNext();

            public void Reset() => inner.Reset();
        }

        void IDictionary.Remove(object key)
        {
            ((IDictionary)innerDictionary).Remove(key);
        }
        #endregion
        #region interface IReadOnlyDictionary<TKey, TValue>

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys
        {
            get
            {
                return Keys;
            }
        }

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values
        {
            get
            {
                return Values;
            }
        }

        bool IReadOnlyDictionary<TKey, TValue>.TryGetValue(TKey key, out TValue value)
        {
            Lazy<TValue> lazy;
            bool found = innerDictionary.TryGetValue(key, out lazy);
            value = found ? lazy.Value : default(TValue);
            return found;
        }
        #endregion
        #region ICollection<TKeyValue>
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => ((ICollection<KeyValuePair<TKey, Lazy<TValue>>>)innerDictionary).IsReadOnly;

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => ((IDictionary<TKey, TValue>)this).Add(item.Key, item.Value);

        void ICollection<KeyValuePair<TKey, TValue>>.Clear() => Clear();

        /// <summary>
        /// Matches only when the key exists and its evaluated value equals item.Value under
        /// TValue's default comparer. This may force a pending factory.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

        /// <summary>
        /// Copies a snapshot. The target array needs room from arrayIndex for the snapshot's
        /// length, or Array.CopyTo throws.
        /// </summary>
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ToArray().CopyTo(array, arrayIndex);

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            Lazy<TValue> lazy;
            // First checks that the stored value equals item.Value, then removes by the exact Lazy
            // instance it found. Lazy uses reference equality, so if another thread replaced the
            // entry between the check and the removal, the inner Remove fails and false is
            // returned.
            return innerDictionary.TryGetValue(item.Key, out lazy)
                && EqualityComparer<TValue>.Default.Equals(lazy.Value, item.Value)
                && ((ICollection<KeyValuePair<TKey, Lazy<TValue>>>)innerDictionary).Remove(new KeyValuePair<TKey, Lazy<TValue>>(item.Key, lazy));
        }
        #endregion
        #region interface ICollection
        bool ICollection.IsSynchronized => ((ICollection)innerDictionary).IsSynchronized;

        object ICollection.SyncRoot => ((ICollection)innerDictionary).SyncRoot;

        /// <summary>
        /// Copies the snapshot from ToArray, so the elements are KeyValuePair&lt;TKey, TValue&gt;
        /// with values already evaluated.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) => ToArray().CopyTo(array, index);
        #endregion
        #region interface IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
