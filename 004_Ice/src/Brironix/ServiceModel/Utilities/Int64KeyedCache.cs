/*
 * Builds 64-bit cache keys from type and string hash codes and stores one item per key in a
 * concurrent dictionary.
 */
using Brironix.Hashing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace Brironix.ServiceModel.Utilities
{
    internal abstract class Int64KeyedCache
    {
        protected Int64KeyedCache() { }

        /// <summary>
        /// type1's hash fills the upper 32 bits and type2's is added as a sign-extended int. Hashes
        /// 1 and 2 give 0x100000002, while 1 and -1 give 0xFFFFFFFF.
        /// </summary>
        public static long BuildKey(Type type1, Type type2) =>
            (((long)type1.GetHashCode()) << 32) +
            type2.GetHashCode();

        public static long BuildKey(IList<string> strings) =>
            BuildKey(StringComparer.Ordinal, strings);

        public static long BuildKey(StringComparer comparer, IList<string> strings)
        {
            if (strings is null) throw new ArgumentNullException(nameof(strings));

            // Each string's 4-byte hash is laid down in list order, so order changes the key, and
            // an empty list hashes zero bytes.
            var bytes = new byte[strings.Count * 4];
            for (int i = 0; i < strings.Count; ++i)
                Buffer.BlockCopy(
                    BitConverter.GetBytes(comparer.GetHashCode(strings[i])),
                    0, bytes, i * 4, 4);

            var hashWriter = new MurmurHash3Writer(256, 3314489976u);
            hashWriter.BufferWriter.Write(bytes);
            return hashWriter.ComputeInt64();
        }

        public static long BuildKey(Type type1, Type type2, IList<string> strings) =>
            BuildKey(type1, type2) + BuildKey(StringComparer.Ordinal, strings);

        public static long BuildKey(Type type1, Type type2, StringComparer comparer, IList<string> strings) =>
            BuildKey(type1, type2) + BuildKey(comparer, strings);
    }

    internal class Int64KeyedCache<TItem> : Int64KeyedCache
    {
        private readonly ConcurrentDictionary<long, TItem> cache = new ConcurrentDictionary<long, TItem>();

        public Int64KeyedCache() : base() { }

        /// <summary>
        /// Under contention, GetOrAdd may run the factory more than once for the same key, but only
        /// one result is kept and returned to all callers.
        /// </summary>
        public TItem GetOrAddItem(long key, Func<TItem> itemFactory) =>
            cache.GetOrAdd(key, _ => itemFactory());
    }
}
