/*
 * Wraps a single-argument function with a cache keyed by its argument, so repeated calls with
 * equal arguments return the stored result instead of calling the function again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Brironix.Utilities
{
    public static class Memoizer
    {
        public static Func<TArgument, TResult> Memoize<TArgument, TResult>(
            this Func<TArgument, TResult> function,
            IEqualityComparer<TArgument> comparer = null
            )
        {
            // The map is captured by the returned delegate, lives as long as it does and is never
            // trimmed. Because it is a plain Dictionary, the delegate should be called from one
            // thread at a time.
            Dictionary<TArgument, TResult> map = new Dictionary<TArgument, TResult>(comparer);
            return argument =>
            {
                if (map.TryGetValue(argument, out var result))
                {
                    return result;
                }

                // If function throws, nothing is added, so the next call with that argument tries
                // again.
                result = function(argument);

                map.Add(argument, result);

                return result;
            };
        }

        public static Func<TArgument, TResult> MemoizeConcurrent<TArgument, TResult>(
            this Func<TArgument, TResult> function,
            IEqualityComparer<TArgument> comparer = null
            )
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<TArgument>.Default;
            }
            ConcurrentDictionary<TArgument, TResult> map = new ConcurrentDictionary<TArgument, TResult>(comparer);
            // Under contention, GetOrAdd may call function more than once for the same argument,
            // but every caller gets the single stored result.
            return argument => map.GetOrAdd(argument, function);

        }
    }
}
