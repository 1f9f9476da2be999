/*
 * Caches one item per pair of types, optionally also per list of strings, in a concurrent
 * dictionary keyed by a 64-bit number built from hash codes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Brironix.Hashing;

namespace Brironix.Data
{
	internal class TwoTypeKeyedCache<TItem>
	{
		private readonly ConcurrentDictionary<ulong, TItem> cache = new ConcurrentDictionary<ulong, TItem>();

		public TItem GetOrAddItem(Type type1, Type type2, Func<Type, Type, TItem> itemFactory)
		{
			ulong key = CalculateKey(type1, type2);

			// Under contention GetOrAdd may run the factory more than once, but only one result is
			// stored.
			return cache.GetOrAdd(key, _ => itemFactory(type1, type2));
		}

		public TItem GetOrAddItem(Type type1, Type type2, IList<string> additionalKeyData, Func<Type, Type, TItem> itemFactory)
		{
			ulong key = CalculateKey(type1, type2, additionalKeyData);

			return cache.GetOrAdd(key, _ => itemFactory(type1, type2));
		}

		private static ulong CalculateKey(Type fromType, Type toType)
		{
			// The first type's hash fills the upper 32 bits, e.g. hashes 1 and 2 give
			// 0x0000000100000002.
			return ((ulong) fromType.GetHashCode() << 32) + (ulong) toType.GetHashCode();
		}

		private static ulong CalculateKey(Type fromType, Type toType, IList<string> additionalKeyData)
		{
			ulong key = CalculateKey(fromType, toType);

			// A null or empty list gives the same key as the two-type overload.
			if (additionalKeyData != null && additionalKeyData.Count > 0)
			{
				var hasher = new MurmurHash3Writer(256, 3314489979u);
				var writer = hasher.BufferWriter;

				foreach (var item in additionalKeyData)
				{
					writer.Write(item);
				}

				// The strings are written in list order, and the MurmurHash3 result is added to
				// the pair key.
				key += hasher.ComputeUInt64();
			}

			return key;
		}
	}
}
