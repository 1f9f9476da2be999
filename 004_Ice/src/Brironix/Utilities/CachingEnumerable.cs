/*
 * Wraps a source sequence so that it is read at most once, lazily, with items handed out as
 * enumerators ask for them. Standard enumerators share one cache list and one source enumerator,
 * so whichever enumerator first moves past the cached items pulls the next item from the source
 * and stores it for the others. A consuming enumerable can be requested once. Its enumerator
 * replays the cached items, then drops the cache and streams the rest straight from the source
 * without storing them. Once it has been requested, every standard enumerator, old or new, throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brironix.Utilities
{
	public static class CachingEnumerableExtensions
	{
		public static CachingEnumerable<TItem> Cached<TItem>(this IEnumerable<TItem> source)
			=> new CachingEnumerable<TItem>(source);
	}

	public class CachingEnumerable<TItem> : IEnumerable<TItem>
	{
		/// <summary>
		/// Obtained once in the constructor and shared by all enumerators, so the source is walked
		/// a single time.
		/// </summary>
		private readonly IEnumerator<TItem> source;
		/// <summary>
		/// Set when the consuming enumerable is handed out; from then on, standard enumeration
		/// throws.
		/// </summary>
		private bool hasConsumingEnumerator;

		/// <summary>
		/// Becomes true once the source's MoveNext returns false, so no enumerator calls the source
		/// again after its end.
		/// </summary>
		private bool hasReadEntireList;
		/// <summary>
		/// Items read from the source so far, in source order; the consuming enumerator sets this
		/// to null.
		/// </summary>
		private IList<TItem> items = new List<TItem>();

		public CachingEnumerable(IEnumerable<TItem> source)
		{
			// Checked eagerly here, so a null source fails at construction rather than at first
			// enumeration.
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			this.source = source.GetEnumerator();
		}

		/// <summary>
		/// Allowed once; afterwards the cache may be gone, so standard enumerators are blocked.
		/// </summary>
		public IEnumerable<TItem> GetConsumingEnumerable()
		{
			FlagThatWeHaveAConsumingEnumerator();

			return new ConsumingEnumerable(this);
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			ExceptionIfWeHaveAConsumingEnumerator();

			return new StandardEnumerator(this);
		}

		private void ExceptionIfWeHaveAConsumingEnumerator()
		{
			if (hasConsumingEnumerator)
			{
				throw new InvalidOperationException(
					"The standard enumerator can not be used after GetConsumingEnumerator has been called.");
			}
		}

		private void FlagThatWeHaveAConsumingEnumerator()
		{
			if (hasConsumingEnumerator)
			{
				throw new InvalidOperationException("GetConsumingEnumerator can only be called once.");
			}

			hasConsumingEnumerator = true;
		}

		IEnumerator IEnumerable.GetEnumerator()
			=> GetEnumerator();

		private class StandardEnumerator : IEnumerator<TItem>
		{
			private readonly CachingEnumerable<TItem> cachingEnumerable;
			/// <summary>
			/// -1 means MoveNext has not been called yet.
			/// </summary>
			private int index = -1;

			public StandardEnumerator(CachingEnumerable<TItem> cachingEnumerable)
				=> this.cachingEnumerable = cachingEnumerable;

			public TItem Current
			{
				get
				{
					if (index < 0)
					{
						throw new InvalidOperationException("MoveNext must be called before Current can be accessed.");
					}

					// Checked on every read, so an enumerator created before
					// GetConsumingEnumerable was called fails instead of indexing a cache that may
					// be null.
					EnsureGetConsumingEnumeratorHasNotBeenCalled();

					return cachingEnumerable.items[index];
				}
			}

			public void Dispose()
			{
			}

			/// <summary>
			/// Example: enumerator A reads three items, filling the cache with three entries;
			/// enumerator B then gets those three from the cache, and at index 3 pulls a fourth
			/// from the source, which A will also see from the cache.
			/// </summary>
			public bool MoveNext()
			{
				EnsureGetConsumingEnumeratorHasNotBeenCalled();

				++index;

				if (index < cachingEnumerable.items.Count)
				{
					return true;
				}

				// Stops here without touching the source again once any enumerator has reached its
				// end.
				if (cachingEnumerable.hasReadEntireList)
				{
					return false;
				}

				if (cachingEnumerable.source.MoveNext())
				{
					cachingEnumerable.items.Add(cachingEnumerable.source.Current);

					return true;
				}

				cachingEnumerable.hasReadEntireList = true;

				return false;
			}

			/// <summary>
			/// Only rewinds the index; the cache is kept, so a replay reads nothing from the
			/// source.
			/// </summary>
			public void Reset()
				=> index = -1;

			private void EnsureGetConsumingEnumeratorHasNotBeenCalled()
			{
				if (cachingEnumerable.hasConsumingEnumerator)
				{
					throw new InvalidOperationException(
						"The standard enumerator can not be used after GetConsumingEnumerator has been called.");
				}
			}

			object IEnumerator.Current
				=> Current;
		}

		private class ConsumingEnumerable : IEnumerable<TItem>
		{
			private readonly CachingEnumerable<TItem> cachingEnumerable;
			private bool hasCalledGetEnumerator;

			public ConsumingEnumerable(CachingEnumerable<TItem> cachingEnumerable)
				=> this.cachingEnumerable = cachingEnumerable;

			public IEnumerator<TItem> GetEnumerator()
			{
				if (hasCalledGetEnumerator)
				{
					throw new InvalidOperationException("GetEnumerator can only be called once on a consuming enumerator.");
				}

				hasCalledGetEnumerator = true;

				return new ConsumingEnumerator(cachingEnumerable);
			}

			IEnumerator IEnumerable.GetEnumerator()
				=> GetEnumerator();
		}

		private class ConsumingEnumerator : IEnumerator<TItem>
		{
			private readonly CachingEnumerable<TItem> cachingEnumerable;
			/// <summary>
			/// Held here because the item may come straight from the source once the cache has been
			/// dropped.
			/// </summary>
			private TItem current;
			private int index = -1;

			public ConsumingEnumerator(CachingEnumerable<TItem> cachingEnumerable)
				=> this.cachingEnumerable = cachingEnumerable;

			public TItem Current
			{
				get
				{
					if (index < 0)
					{
						throw new InvalidOperationException("MoveNext must be called before Current can be accessed.");
					}

					return current;
				}
			}

			public void Dispose()
			{
			}

			public bool MoveNext()
			{
				++index;

				// The null check is needed because the cache is set to null on the first move past
				// it.
				if (cachingEnumerable.items != null && index < cachingEnumerable.items.Count)
				{
					current = cachingEnumerable.items[index];

					return true;
				}

				// Releases the cache after the cached items are replayed; items read from the
				// source from here on are not stored.
				cachingEnumerable.items = null;

				if (cachingEnumerable.hasReadEntireList)
				{
					return false;
				}

				if (cachingEnumerable.source.MoveNext())
				{
					current = cachingEnumerable.source.Current;

					return true;
				}

				cachingEnumerable.hasReadEntireList = true;

				return false;
			}

			/// <summary>
			/// Items already streamed were not kept, so they cannot be replayed.
			/// </summary>
			public void Reset()
				=> throw new InvalidOperationException("Reset can not be called on a ConsumingEnumerator.");

			object IEnumerator.Current
				=> Current;
		}
	}
}
