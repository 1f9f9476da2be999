namespace Brironix.ServiceModel.Headers
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Utility extensions for the KeyedCollection class
    /// </summary>
    public static class KeyedCollectionExtensions
    {
        /// <summary>
        /// Searches for the specified header in a KeyedCollection.
        /// </summary>
        /// <typeparam name="TType">KeyedCollection item type.</typeparam>
        /// <param name="collection">Keyed collection to search.</param>
        /// <returns>The header object that is located in the specified collection, or null if it could not be found.</returns>
        public static TType Find<TType>(this KeyedCollection<Type, ICallHeader> collection) 
        {
            // Lookup is by the exact type TType; a header stored under a derived type is not found
            // when asked for by its base type.
            if (collection.Contains(typeof(TType)))
            {
                return (TType)(object)collection[typeof(TType)];
            }
            else
            {
                // Returns null for reference types when the header is absent, and the default
                // value for value types.
                return default(TType);
            }
        }

        /// <summary>
        /// Removes a header from the specified collection
        /// </summary>
        /// <typeparam name="TType">KeyedCollection item type.</typeparam>
        /// <param name="collection">Collection to remove from</param>
        /// <returns>The header object that was located in the specified collection, or null if it could not be removed</returns>
        public static TType Remove<TType>(this KeyedCollection<Type, ICallHeader> collection)
        {
            // Find runs before the removal so the removed header can be returned; when absent, the
            // result is default and Remove simply returns false.
            object header = Find<TType>(collection);
            collection.Remove(typeof(TType));
            return (TType)header;
        }

        /// <summary>
        /// Removes all occurrences of the expected type.
        /// </summary>
        /// <typeparam name="TType">KeyedCollection item type.</typeparam>
        /// <param name="collection">Collection to remove from</param>
        /// <returns>true if item successfully removed from collection; otherwise, false.</returns>
        [Obsolete("Use Remove() instead.")]
        public static bool RemoveAll<TType>(this KeyedCollection<Type, ICallHeader> collection)
        {
            // Since each type appears only once, this removes at most one header.
            return collection.Remove(typeof(TType));
        }
    }
}
