using System.Collections.Generic;

namespace Brironix.Utilities
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns the value for a key if it exists, or adds a new one if it doesn't.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, System.Func<TKey, TValue> valueFactory)
        {
            // The check and the add are two separate steps. If another writer adds the key in
            // between, Add throws. valueFactory runs only on a miss.
            TValue value;
            if (dictionary.TryGetValue(key, out value))
                return value;

            var newValue = valueFactory(key);
            dictionary.Add(key, newValue);
            return newValue;
        }

        /// <summary>
        /// Returns the value for a key if it exists, or adds a new one if it doesn't.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // The caller builds value even when the key already exists; in that case it is
            // discarded.
            TValue existingValue;
            if (dictionary.TryGetValue(key, out existingValue))
                return existingValue;

            dictionary.Add(key, value);
            return value;
        }
    }
}
