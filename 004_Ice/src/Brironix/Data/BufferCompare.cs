using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ice;
using Ice.Extensions;

namespace Brironix.Data
{
    /// <summary>
    /// BufferCompare holds static utility methods to compare by values the contents of two buffers.
    /// </summary>
    public static class BufferCompare
    {
        /// <summary>
        /// Holds one typed compare delegate per pair of from and to types. The delegates are stored
        /// as object because their generic types differ from entry to entry.
        /// </summary>
        private static readonly TwoTypeKeyedCache<object> genericDelegateCache = new TwoTypeKeyedCache<object>();
        /// <summary>
        /// Holds one untyped compare delegate per pair of from and to runtime types, for callers
        /// that only have objects.
        /// </summary>
        private static readonly TwoTypeKeyedCache<CompareDelegate> nonGenericDelegateCache = new TwoTypeKeyedCache<CompareDelegate>();
        /// <summary>
        /// Holds the delegate-parameter compare delegates per type pair. Being internal, it is
        /// shared with other code in the assembly.
        /// </summary>
        internal static TwoTypeKeyedCache<CompareDelegateWithDelegateParams> DelegateCache = new TwoTypeKeyedCache<CompareDelegateWithDelegateParams>();

        /// <summary>
        /// Checks the values of two items to see if they are the same.
        /// </summary>
        /// <remarks>
        /// 	<para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
        /// </remarks>
        public static bool Compare<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem) where TTypeFrom : class where TTypeTo : class
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegate<TTypeFrom, TTypeTo> bufferCompareDel = GetBufferCompareTypedDelegate<TTypeFrom, TTypeTo>();
            if (bufferCompareDel != null)
            {
                // Null using and except lists mean every field is compared, and a null results
                // list makes the delegate stop at the first difference.
                bool compareResult = bufferCompareDel(fromItem, toItem, null, null, null, StringComparer.CurrentCultureIgnoreCase);

                // A difference in the ordinary fields already decides the result, so the dynamic
                // column check is skipped to save its cost.
                if (!compareResult)
                {
                    return compareResult;
                }

                List<string> nullList = null; //Otherwise this would try to the next overload

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, nullList, nullList, null);

                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;

            }
            // When no comparer can be produced for the type pair, the items are reported as
            // different.
            return false;
        }

		/// <summary>
		/// Checks the values of two items to see if they are the same.
		/// </summary>
		/// <param name="usingList"></param>
		/// <param name="fromItem"></param>
		/// <param name="toItem"></param>
		/// <remarks>
		/// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.
		/// The columns named in the <paramref name="usingList"/> are compared, and no others.</para>
		/// </remarks>
		public static bool CompareUsing<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, params string[] usingList) where TTypeFrom : class where TTypeTo : class
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            // The generated delegate takes a List, so the params array is copied into one. The
            // dynamic column check is given the original array.
            var listUsingList = new List<string>(usingList);

            CompareDelegate<TTypeFrom, TTypeTo> bufferCompareDel = GetBufferCompareTypedDelegate<TTypeFrom, TTypeTo>();

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, listUsingList, null, null, StringComparer.CurrentCultureIgnoreCase);

                if (!compareResult)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, null, null);

                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;

            }
            else
                return false;
        }

		/// <summary>
		/// Checks the values of two items to see if they are the same.
		/// </summary>
		/// <param name="exceptForList"></param>
		/// <param name="fromItem"></param>
		/// <param name="toItem"></param>
		/// <remarks>
		/// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.
		/// The columns named in the <paramref name="exceptForList"/> are not compared, meaning they are always considered to be the same, but all other columns are compared.</para>
		/// </remarks>
		public static bool CompareExceptFor<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, params string[] exceptForList) where TTypeFrom : class where TTypeTo : class
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            // The generated delegate takes a List, so the params array is copied into one. The
            // dynamic column check is given the original array.
            var listExceptForList = new List<string>(exceptForList);

            CompareDelegate<TTypeFrom, TTypeTo> bufferCompareDel = GetBufferCompareTypedDelegate<TTypeFrom, TTypeTo>();

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, null, listExceptForList, null, StringComparer.CurrentCultureIgnoreCase);

                if (!compareResult)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, null, exceptForList, null);

                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;

            }
            else
                return false;
        }

		#region Comparisons using fromItem FieldInfo as dictionary
		/// <summary>
		/// Checks the values of two items to see if they are the same.
		/// </summary>
		/// <param name="usingList"></param>
		/// <param name="exceptForList"></param>
		/// <param name="fromItem"></param>
		/// <param name="toItem"></param>
		/// <remarks>
		/// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
		/// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
		/// </remarks>
		public static bool Compare<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, List<string> usingList, List<string> exceptForList) where TTypeFrom : class where TTypeTo : class
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegate<TTypeFrom, TTypeTo> bufferCompareDel = GetBufferCompareTypedDelegate<TTypeFrom, TTypeTo>();

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, usingList, exceptForList, null, StringComparer.CurrentCultureIgnoreCase);

                if (!compareResult)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, exceptForList, null);
                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;
            }
            else
                return false;
        }

        /// <summary>
        /// Checks the values of two items to see if they are the same.
        /// </summary>
        /// <param name="usingList"></param>
        /// <param name="exceptForList"></param>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <remarks>
        /// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
        /// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
        /// </remarks>
        public static bool Compare(object fromItem, object toItem, List<string> usingList, List<string> exceptForList)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            // The delegate is looked up by the runtime types, so a subclass gets its own delegate
            // rather than its base type's.
            CompareDelegate bufferCompareDel = GetBufferCompareDelegate(fromItem.GetType(), toItem.GetType());

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, usingList, exceptForList, null, StringComparer.CurrentCultureIgnoreCase);

                if (!compareResult)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, exceptForList, null);

                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;

            }
            else
                return false;
        }

        /// <summary>
        /// Checks the values of two items to see if they are the same.
        /// </summary>
        /// <param name="exceptForList"></param>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <remarks>
        /// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
        /// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
        /// 	<para>This method is anologous to Compare, in that it compares all fields except those given.</para>
        /// </remarks>
        public static bool CompareExceptFor(object fromItem, object toItem, params string[] exceptForList)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));


            // The generated delegate takes a List, so the params array is copied into one. The
            // dynamic column check is given the original array.
            var listExceptForList = new List<string>(exceptForList);

            CompareDelegate bufferCompareDel = GetBufferCompareDelegate(fromItem.GetType(), toItem.GetType());

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, null, listExceptForList, null, StringComparer.CurrentCultureIgnoreCase);

                if (!compareResult)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, null, exceptForList, null);

                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;

            }
            else
                return false;
        }

        /// <summary>
        /// Checks the values of two items to see if they are the same.
        /// </summary>
        /// <param name="usingList"></param>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <remarks>
        /// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
        /// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
        /// 	<para>This method compares only the fields given.</para>
        /// </remarks>
        public static bool CompareUsing(object fromItem, object toItem, params string[] usingList)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            // The generated delegate takes a List, so the params array is copied into one. The
            // dynamic column check is given the original array.
            var listUsingList = new List<string>(usingList);

            CompareDelegate bufferCompareDel = GetBufferCompareDelegate(fromItem.GetType(), toItem.GetType());

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, listUsingList, null, null, StringComparer.CurrentCultureIgnoreCase);

                if (!compareResult)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, null, null);

                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;

            }
            else
                return false;
        }

        #endregion

        #region Comparisons using fromItem Fieldinfos as dictionary

		/// <summary>
		/// Checks the values of two items to see if they are the same.
		/// </summary>
		/// <param name="usingList"></param>
		/// <param name="exceptForList"></param>
		/// <param name="fromItem"></param>
		/// <param name="toItem"></param>
		/// <param name="resultsList"></param>
		/// <remarks>
		/// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
		/// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
		/// </remarks>
		public static bool Compare<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, List<string> usingList, List<string> exceptForList, List<string> resultsList) where TTypeFrom : class where TTypeTo : class
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegate<TTypeFrom, TTypeTo> bufferCompareDel = GetBufferCompareTypedDelegate<TTypeFrom, TTypeTo>();

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, usingList, exceptForList, resultsList, StringComparer.CurrentCultureIgnoreCase);

                // When a results list is passed, the dynamic column check runs even after a
                // difference has been found. That way the names of differing dynamic columns are
                // collected along with the ordinary ones.
                if (resultsList == null && compareResult == false)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, exceptForList, resultsList);
                // The dynamic result can only turn a true into a false. Once the ordinary fields
                // have differed, the result stays false whatever the dynamic columns hold.
                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;
            }
            else
                return false;
        }

        /// <summary>
        /// Checks the values of two items to see if they are the same.
        /// </summary>
        /// <param name="usingList"></param>
        /// <param name="exceptForList"></param>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="resultsList"></param>
        /// <remarks>
        /// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
        /// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
        /// </remarks>
        public static bool Compare(object fromItem, object toItem, List<string> usingList, List<string> exceptForList, List<string> resultsList)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegate bufferCompareDel = GetBufferCompareDelegate(fromItem.GetType(), toItem.GetType());

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, usingList, exceptForList, resultsList, StringComparer.CurrentCultureIgnoreCase);

                // With a results list, the dynamic columns are compared even after a difference,
                // so their differing names are also added to the list.
                if (resultsList == null && compareResult == false)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, exceptForList, resultsList);
                // A false from the ordinary fields is kept. The dynamic result only matters when
                // the ordinary fields matched.
                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;
            }
            else
                return false;
        }

        /// <summary>
        /// Checks the values of two items to see if they are the same.
        /// </summary>
        /// <param name="usingList"></param>
        /// <param name="exceptForList"></param>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="resultsList"></param>
        /// <param name="strComparer">The string comparison algorithm that should be used.</param>
        /// <remarks>
        /// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
        /// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
        /// </remarks>
        public static bool Compare<TypeFrom, TypeTo>(TypeFrom fromItem, TypeTo toItem, List<string> usingList, List<string> exceptForList, List<string> resultsList, StringComparer strComparer) where TypeFrom : class where TypeTo : class
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegate<TypeFrom, TypeTo> bufferCompareDel = GetBufferCompareTypedDelegate<TypeFrom, TypeTo>();

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, usingList, exceptForList, resultsList, strComparer);

                // Early return only when no names are being collected; otherwise the dynamic
                // columns must still add their differing names.
                if (resultsList == null && compareResult == false)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, exceptForList, resultsList);
                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;
            }
            else
                return false;
        }

		/// <summary>
		/// Checks the values of two items to see if they are the same.
		/// </summary>
		/// <param name="usingList"></param>
		/// <param name="exceptForList"></param>
		/// <param name="fromItem"></param>
		/// <param name="toItem"></param>
		/// <param name="resultsList"></param>
		/// <param name="strComparer">The string comparison algorithm that should be used.</param>
		/// <remarks>
		/// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
		/// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list</para>
		/// </remarks>
		public static bool Compare(object fromItem, object toItem, List<string> usingList, List<string> exceptForList, List<string> resultsList, StringComparer strComparer)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegate bufferCompareDel = GetBufferCompareDelegate(fromItem.GetType(), toItem.GetType());

            if (bufferCompareDel != null)
            {
                bool compareResult = bufferCompareDel(fromItem, toItem, usingList, exceptForList, resultsList, strComparer);

                // Early return only when no names are being collected; otherwise the dynamic
                // columns must still add their differing names.
                if (resultsList == null && compareResult == false)
                {
                    return compareResult;
                }

                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, usingList, exceptForList, resultsList);
                if (compareResult)
                    compareResult = dynamicBcResult;

                return compareResult;
            }
            else
                return false;
        }

        #endregion

        #region Comparisions using delegates to be able to handle any object types

		/// <summary>
		/// Checks the values of two items to see if they are the same.
		/// </summary>
		/// <param name="fieldSelector">An optional name-based filter to narrow the scope of the fields to compare. Optional, pass null to not use.</param>
		/// <param name="differenceFound">An optional delegate that is invoked when a difference is found. If not given, a difference fails the comparison;
		/// if given, then a "fail" result must be explicitly set to stop the comparison, and return false.</param>
		/// <param name="fromItem"></param>
		/// <param name="toItem"></param>
		/// <remarks>
		/// <para>This can either be used to determine if an object has been dirtied or if a new entity created through a passed UBO is different than the persisted UBO.</para>
		/// 	<para>The ifWithTracking overload is a little bit faster because it doesn't bother adding to the results list.</para>
		/// 	<para>This version must use late dynamic comparison and get field info by reflection each time, hence the generalized delegates.
		/// The invoked functions then exec the RUDT comparisons to be able to work with the object regardless of specific types.</para>
		/// </remarks>
		public static bool Compare(object fromItem, object toItem, Predicate<string> fieldSelector = null, Func<string, object, object, bool> differenceFound = null)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            CompareDelegateWithDelegateParams dynamicBufferCompareDel = GetBufferCompareDelegateForDelegateParams(fromItem.GetType(), toItem.GetType());

            if (dynamicBufferCompareDel != null)
            {
                // The caller's string comparer cannot be chosen here. String values are always
                // compared with the current culture, ignoring case.
                bool compareResult = dynamicBufferCompareDel(fromItem, toItem, fieldSelector, differenceFound, StringComparer.CurrentCultureIgnoreCase);

                // The dynamic columns are always compared, even after a difference, so
                // differenceFound is also invoked for dynamic columns.
                bool dynamicBcResult = DynamicColumnValues.DynamicColumnsBufferCompare(fromItem, toItem, fieldSelector, differenceFound);
                // The dynamic result only matters when the ordinary comparison found the items the
                // same.
                if (compareResult == true)
                    compareResult = dynamicBcResult;

                return compareResult;
            }
            else
                return false;
        }
        #endregion

        #region Comparisons using typed delegates

        private static CompareDelegate<TTypeFrom, TTypeTo> GetBufferCompareTypedDelegate<TTypeFrom, TTypeTo>() where TTypeFrom : class where TTypeTo : class
        {
            // Extension rows carry their columns at run time, so they use a comparer that walks
            // columns by name and are not cached per type.
            if (typeof(TTypeFrom) == typeof(ExtensionRow) || typeof(TTypeTo) == typeof(ExtensionRow))
            {
                return ExtensionRowComparer;
            }

            // One delegate is generated per pair of from and to types and then reused. The cache
            // stores it as object, so the cast back to the typed delegate must match the type
            // arguments used to build it.
            return (CompareDelegate<TTypeFrom, TTypeTo>)genericDelegateCache.GetOrAddItem(typeof(TTypeFrom), typeof(TTypeTo), (_1, _2) => BufferCompareDelegateCreator.GenerateDelegate<TTypeFrom, TTypeTo>());
        }

        #endregion

        #region Comparisons using non-generic delegates -- used mainly by BufferModel

        /// <summary>
        /// Gets the non-generic version of the buffer compare.
        /// </summary>
        internal static CompareDelegate GetBufferCompareDelegate(Type fromType, Type toType)
        {
            // Extension rows skip the cache and always go through the run-time column comparer.
            if (fromType == typeof(ExtensionRow) || toType == typeof(ExtensionRow))
            {
                return ExtensionRowComparer;
            }

            // The delegate is generated once per pair of from and to types and reused on later
            // calls.
            return nonGenericDelegateCache.GetOrAddItem(fromType, toType, BufferCompareDelegateCreator.GenerateDelegate);
        }

        #endregion

        #region Comparisons used by DC's -- Not WIP

        /// <summary>
        /// Gets the pseudo-generic version of the buffer compare.
        /// Can use this one if we don't know the exact types at compile time,
        /// but still have a solid idea that the fromItem's and toItem's type is a subclass of IceRow.
        /// </summary>
        internal static CompareDelegateWithDelegateParams GetBufferCompareDelegateForDelegateParams(Type fromType, Type toType)
        {
            // Extension rows skip the cache and always go through the run-time column comparer.
            if (fromType == typeof(ExtensionRow) || toType == typeof(ExtensionRow))
            {
                return ExtensionRowComparer;
            }

            // The delegate is generated once per type pair and shared through the internal cache.
            return DelegateCache.GetOrAddItem(fromType, toType, BufferCompareDelegateCreator.GenerateDelegateForDelegateParams);
        }
        #endregion

        #region Helpers

        #region Extension Rows Comparison
        /// <summary>
        /// Compares rows whose columns are only known at run time, matching columns by name. Only
        /// columns found in both rows are compared; a column present in just one row never counts
        /// as a difference.
        /// </summary>
        private static bool ExtensionRowComparer(object fromObject, object toObject, List<string> usingList, List<string> exceptList, List<string> results, StringComparer stringComparer)
        {
            var fromType = fromObject.GetType();
            var toType = toObject.GetType();

            // The array shortcut ignores the using and except lists, so it is only taken when both
            // rows share one type and no filter is given.
            if (fromType == toType && usingList == null && exceptList == null)
            {
                if (ExtensionTableHelper.UseArrayIndexAccessForBuffer((ExtensionRow)fromObject, (ExtensionRow)toObject))
                {
                    // If the two rows have the same type, and their column lists are identical, we use arrays as a shortcut
                    return SimpleArrayCompare((ExtensionRow)fromObject, (ExtensionRow)toObject, results, stringComparer);
                }
            }

            // Column lists are fetched from each object, so rows of different extension types can
            // still be compared on the names they share.
            var fromColumns = IceColumnCollection.GetColumns(fromObject);
            var toColumns = IceColumnCollection.GetColumns(toObject);

            bool result = true;

            //pick the targeted predicate
            Predicate<string> shouldCompare = usingList != null ? GetUsingPredicate(usingList) :
                                              exceptList != null ? GetExceptPredicate(exceptList) :
                                              (string fieldName) => { return true; };


            // The loop follows the target row's columns, so any names in results come out in the
            // target's column order.
            for (int toItr = 0; toItr < toColumns.Count; toItr++)
            {
                var columnName = toColumns[toItr].ColumnName;
                // A column missing from the source row gives an index below zero and is skipped.
                var idx = fromColumns.IndexOf(columnName);

                if (idx >= 0)
                {
                    if (shouldCompare(columnName))
                    {
                        var fromVal = fromColumns[idx].GetValue(fromObject);
                        var toVal = toColumns[toItr].GetValue(toObject);

                        if (!IsEqual(fromVal, toVal, stringComparer))
                        {
                            // Without a results list the first difference ends the comparison.
                            // With one, every differing column is recorded before returning.
                            if (results == null)
                                return false;
                            else
                            {
                                results.Add(columnName);
                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Delegate-based form of the run-time column comparer. A null shouldCompare compares every
        /// shared column, and a null process stops at the first difference.
        /// </summary>
        private static bool ExtensionRowComparer(object fromObject, object toObject, Predicate<string> shouldCompare, Func<string, object, object, bool> process, StringComparer stringComparer)
        {
            var fromType = fromObject.GetType();
            var toType = toObject.GetType();

            // The shortcut ignores filtering, so it is only used when there is no selector and
            // both rows share one type.
            if (fromType == toType && shouldCompare == null)
            {
                if (ExtensionTableHelper.UseArrayIndexAccessForBuffer((ExtensionRow)fromObject, (ExtensionRow)toObject))
                {
                    // If the two rows have the same type, and their column lists are identical, we use arrays as a shortcut
                    return SimpleArrayCompare((ExtensionRow)fromObject, (ExtensionRow)toObject, process, stringComparer);
                }
            }

            var fromColumns = IceColumnCollection.GetColumns(fromObject);
            var toColumns = IceColumnCollection.GetColumns(toObject);

            bool result = true;


            for (int toItr = 0; toItr < toColumns.Count; toItr++)
            {
                var columnName = toColumns[toItr].ColumnName;
                var idx = fromColumns.IndexOf(columnName);

                if (idx >= 0)
                {
                    // A null selector means every column present in both rows is compared.
                    if (shouldCompare == null || shouldCompare(columnName))
                    {
                        var fromVal = fromColumns[idx].GetValue(fromObject);
                        var toVal = toColumns[toItr].GetValue(toObject);

                        if (!IsEqual(fromVal, toVal, stringComparer))
                        {
                            if (process == null)
                                return false;
                            else
                            {
                                // Returning false from process stops the comparison at once.
                                // Returning true continues, but the overall result is still false.
                                if (!process(columnName, fromVal, toVal))
                                    return false;

                                result = false;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares values by position, which assumes both rows share the same column list. A
        /// position past the end of the source values is not compared, so extra target columns
        /// never count as differences.
        /// </summary>
        private static bool SimpleArrayCompare(ExtensionRow sourceRow, ExtensionRow targetRow, List<string> results, StringComparer stringComparer)
        {
            bool result = true;

            for (var i = 0; i < targetRow.ColumnValues.Length; i++)
            {
                if (i < sourceRow.ColumnValues.Length && !IsEqual(sourceRow[i], targetRow[i], stringComparer))
                {
                    if (results == null)
                        return false;
                    else
                    {
                        // If the target row has no table, a null name is added for the differing
                        // column.
                        results.Add(targetRow.Table?.Columns[i].ColumnName);
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Positional compare for rows that share a column list. A null process stops at the first
        /// difference; otherwise process decides whether to keep going.
        /// </summary>
        private static bool SimpleArrayCompare(ExtensionRow sourceRow, ExtensionRow targetRow, Func<string, object, object, bool> process, StringComparer stringComparer)
        {
            bool result = true;

            for (var i = 0; i < targetRow.ColumnValues.Length; i++)
            {
                // Positions past the end of the source values are skipped rather than treated as
                // differences.
                if (i < sourceRow.ColumnValues.Length && !IsEqual(sourceRow[i], targetRow[i], stringComparer))
                {
                    if (process == null)
                        return false;
                    else if (!process(targetRow.Table?.Columns[i].ColumnName, sourceRow[i], targetRow[i]))
                        return false;

                    result = false;
                }
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Gets a predicate that determines if the given field should be compared or not.
        /// </summary>
        /// <param name="exceptList">List of field names that are to be excepted from the comparison.</param>
        private static Predicate<string> GetExceptPredicate(List<string> exceptList)
        {
            return (string columnName) =>
            {
                // Field names are matched with ordinal, case-insensitive rules, so "Name" in the
                // list also excludes "NAME". This is separate from the comparer used for the
                // values themselves.
                return !exceptList.Contains(columnName, StringComparer.OrdinalIgnoreCase);
            };
        }

        
        /// <summary>
        /// Gets a predicate that determines if the given field should be compared or not.
        /// </summary>
        /// <param name="usingList">List of field names that are to be compared and nothing else.</param>
        private static Predicate<string> GetUsingPredicate(List<string> usingList)
        {
            return (string columnName) =>
            {
                // Field names are matched with ordinal, case-insensitive rules, so "name" in the
                // list selects a column named "Name".
                return usingList.Contains(columnName, StringComparer.OrdinalIgnoreCase);
            };
        }

        #endregion

        #region Helpers

        #region IsEqual / IsEqualBlob

        /// <summary>
        /// Returns true if sourceValue == targetValue.
        /// </summary>
        private static bool IsEqual(object sourceValue, object targetValue, StringComparer stringComparer)
        {
            // All value comparisons from the column comparers pass through here, so any change to
            // equality rules applies to extension rows too.
            return TwoObjectsEquals(sourceValue, targetValue, stringComparer);
        }

        #endregion

        internal static bool TwoObjectsEquals(object obj1, object obj2, StringComparer stringComparer)
        {
            //null compare
            bool BothNull = (obj1 == null || obj1 == DBNull.Value) && (obj2 == null || obj2 == DBNull.Value);

            if (BothNull)
                return true;

            // Exactly one side empty is a difference, for example null against 0 or against an
            // empty string.
            bool OneNull = (obj1 == null || obj1 == DBNull.Value) && !(obj2 == null || obj2 == DBNull.Value);

            if (OneNull)
                return false;

            bool OtherNull = !(obj1 == null || obj1 == DBNull.Value) && (obj2 == null || obj2 == DBNull.Value);

            if (OtherNull)
                return false;

            //Do the compares
            if (obj2 is byte[] bytes)
                return ((byte[])obj1).SequenceEqual(bytes);

            // Strings go through the given comparer. With the default current-culture, ignore-case
            // comparer, "abc" and "ABC" are equal.
            if (obj2 is string cValue)
                return stringComparer.Equals(obj1, cValue);
            
            // Everything else uses the value's own Equals, so the types must agree. A boxed int 5
            // and a boxed long 5 are not equal.
            return Equals(obj2, obj1);
        }

        #endregion
    }
}
