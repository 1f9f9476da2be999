using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using Brironix.ServiceModel;
using Brironix.ServiceModel.Utilities;

using Ice;
using Ice.ExtendedData;
using Ice.Extensions;
using Ice.Lib;

namespace Brironix.Data
{
    /// <summary>
    /// The purpose of this class is to provide the ability to copy one rowset to another. 
    /// This class may be used to copy extended properties from one rowset to another and possibly between types of rowsets.
    /// Note the targeted extended property columns (such as TableName.Character01) must exist in the toItem EF object.
    /// The caller shall handle exceptions thrown by Copy methods.
    /// </summary>
    public static class BufferCopy
    {
        private static readonly Int64KeyedCache<Action<object, object, Func<string, bool>>> delegateCache = new Int64KeyedCache<Action<object, object, Func<string, bool>>>();
        private static readonly Int64KeyedCache<Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>>> _clientCopyDelegateCache = new Int64KeyedCache<Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>>>();

        [Obsolete("Use CopyExceptFor or CopyUsing since both the usingList and exceptForList can't be used at the same time.")]
        public static void Copy<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, List<string> usingList = null, List<string> exceptForList = null)
            where TTypeFrom : class
            where TTypeTo : class
        { Copy((object)fromItem, (object)toItem, usingList, exceptForList); }

        [Obsolete("Use CopyExceptFor or CopyUsing since both the usingList and exceptForList can't be used at the same time.")]
        public static void Copy(object fromItem, object toItem, List<string> usingList = null, List<string> exceptForList = null)
        {
            // Supplying both lists is ambiguous, so it is rejected instead of one list silently
            // taking precedence.
            if (usingList != null && exceptForList != null)
                throw new System.InvalidOperationException(Brironix.ServiceModel.Resources.Strings.UsingListAndExceptForListCannotBeSpecifiedAtSameTime);

            if (usingList != null)
                BufferCopy.CopyUsing(fromItem, toItem, usingList);
            else if (exceptForList != null)
                BufferCopy.CopyExceptFor(fromItem, toItem, exceptForList);
            else
                BufferCopy.Copy(fromItem, toItem);

        }

        /// <summary>
        /// This function creates an instance of the destination class, copies the columns from the source class into the destination class, and returns the destination instance.
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <returns></returns>
        public static TTypeTo Copy<TTypeFrom, TTypeTo>(TTypeFrom fromItem)
            where TTypeFrom : class
            where TTypeTo : class, new()
        { return Copy<TTypeTo>((object)fromItem); }

        /// <summary>
        /// fromItem columns are copied to the newly constructed toItem if the toItem parameter passed as null (or uses its existing instance if not null), and this newly constructed or existing instance is returned by this function. 
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        public static void Copy<TTypeFrom, TTypeTo>(TTypeFrom fromItem, ref TTypeTo toItem)
            where TTypeFrom : class
            where TTypeTo : class, new()
        { Copy<TTypeTo>((object)fromItem, ref toItem); }

        /// <summary>
        /// from the fromItem to the toItem.
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        public static void Copy<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem)
            where TTypeFrom : class
            where TTypeTo : class
        { Copy((object)fromItem, (object)toItem); }

        /// <summary>
        /// from the fromItem to the toItem.
        /// </summary>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        public static void Copy<TTypeTo>(object fromItem, TTypeTo toItem)
            where TTypeTo : class
        { Copy(fromItem, (object)toItem); }

        /// <summary>
        /// from the fromItem to the toItem.
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        public static void Copy<TTypeFrom>(TTypeFrom fromItem, object toItem)
            where TTypeFrom : class
        { Copy((object)fromItem, toItem); }

        /// <summary>
        /// All columns from the fromItem are copied over to the destination toItem except for the column names specified in the exceptList param.
        /// Regardless of the exceptList param, the copier will not allow SysRevID to be copied. 
        /// </summary>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="exceptList"></param>
        public static void CopyExceptFor<TTypeTo>(object fromItem, TTypeTo toItem, params string[] exceptList)
            where TTypeTo : class
        { CopyExceptFor(fromItem, (object)toItem, exceptList); }

        /// <summary>
        /// All columns from the fromItem are copied over to the destination toItem except for the column names specified in the exceptList param.
        /// Regardless of the exceptList param, the copier will not allow SysRevID to be copied. 
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="exceptList"></param>
        public static void CopyExceptFor<TTypeFrom>(TTypeFrom fromItem, object toItem, params string[] exceptList)
            where TTypeFrom : class
        { CopyExceptFor((object)fromItem, toItem, exceptList); }

        /// <summary>
        /// All columns from the fromItem are copied over to the destination toItem except for the column names specified in the exceptList param.
        /// Regardless of the exceptList param, the copier will not allow SysRevID to be copied. 
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="exceptForList"></param>
        public static void CopyExceptFor<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, params string[] exceptForList)
            where TTypeFrom : class
            where TTypeTo : class
        { CopyExceptFor((object)fromItem, (object)toItem, exceptForList); }

        /// <summary>
        /// Only the columns specified by name in the usingList param are copied over to the destination toItem from the source fromItem.
        /// </summary>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="usingList"></param>
        public static void CopyUsing<TTypeTo>(object fromItem, TTypeTo toItem, params string[] usingList)
            where TTypeTo : class
        { CopyUsing(fromItem, (object)toItem, usingList); }

        /// <summary>
        /// Only the columns specified by name in the usingList param are copied over to the destination toItem from the source fromItem. The copier determines which of the fromItem and/or toItem columns are extended properties or not.
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="usingList"></param>
        public static void CopyUsing<TTypeFrom>(TTypeFrom fromItem, object toItem, params string[] usingList)
            where TTypeFrom : class
        { CopyUsing((object)fromItem, toItem, usingList); }

        /// <summary>
        /// Only the columns specified by name in the usingList param are copied over to the destination toItem from the source fromItem. The copier determines which of the fromItem and/or toItem columns are extended properties or not.
        /// </summary>
        /// <typeparam name="TTypeFrom"></typeparam>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="usingList"></param>
        public static void CopyUsing<TTypeFrom, TTypeTo>(TTypeFrom fromItem, TTypeTo toItem, params string[] usingList)
            where TTypeFrom : class
            where TTypeTo : class
        { CopyUsing((object)fromItem, (object)toItem, usingList); }

        /// <summary>
        /// This function creates a new instance of the input item and copies all columns to that new instance then returns that instance.
        /// Note: the returned object is generated as a new item of the same type as the param. The interface type does not need to be specified. Although it can be specified to the function call.
        /// </summary>
        /// <typeparam name="TType"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public static TType Clone<TType>(TType item)
            where TType : class, new()
        {
            // The clone is built through the plain Copy overload, so a LINQ row's SysRowID is not
            // carried over and the clone takes a new identity.
            TType returnVal = new TType();
            BufferCopy.Copy(item, returnVal);
            return returnVal;
        }

        /// <summary>
        /// from the fromItem to the toItem.
        /// </summary>
        /// <remarks>
        /// Alternative behavior:
        ///     For ExtensionRow: if the two ExtensionRow types has identical ColumnValues array and array index access 
        ///     is preferable (work only for ExtensionRow within Compiled side), then we will copy the base values of ColumnValues array. 
        ///     Extension columns won't be copied.
        ///     For other types: type A's SysRowID will NOT be copied to type B's SysRowID.
        /// </remarks>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        public static void Copy(object fromItem, object toItem)
        { BufferCopy.Copy(fromItem, toItem, false); }

        /// <summary>
        /// from the fromItem to the toItem.
        /// </summary>
        /// <remarks>
        /// Alternative behavior:
        ///     For ExtensionRow: if the ExtensionRow fromItem instance has array index access 
        ///     preferred (work only for ExtensionRow within Compiled side), then we will copy the whole 
        ///     ColumnValues array.
        /// </remarks>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="includeSysRowID">indicate if the SysRowID should be copied.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void Copy(object fromItem, object toItem, bool includeSysRowID)
        {
            // A full-row copy lets same-type ExtensionRows use the whole-array copy.
            Action<object, object, Func<string, bool>> rowCopier = BufferCopy.GetRowCopier(fromItem, toItem, fullRowCopy: true);
            var copyColumnPredicate = BufferCopy.GetCopyColumnPredicate(toItem, includeSysRowID);
            rowCopier(fromItem, toItem, copyColumnPredicate);
        }


        /// <summary>
        /// This function creates an instance of the TTypeTo class and copies the columns from the given fromItem and returns the instance of class you passed in as the TTypeTo.
        /// </summary>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <returns></returns>
        public static TTypeTo Copy<TTypeTo>(object fromItem)
            where TTypeTo : class, new()
        {
            TTypeTo result = new TTypeTo();
            Copy<TTypeTo>(fromItem, result);
            return result;
        }

        /// <summary>
        /// This function creates an instance of the TTypeTo class and copies the columns from the given fromItem and returns the instance of class you passed in as the TTypeTo.
        /// </summary>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="includeSysRowID">True to copy SysRowID value.</param>
        /// <returns></returns>
        public static TTypeTo Copy<TTypeTo>(IceRow fromItem, bool includeSysRowID)
            where TTypeTo : class, new()
        {
            // Unlike the Copy&lt;TTypeTo&gt;(object) overload, this one lets the caller keep
            // SysRowID.
            TTypeTo result = new TTypeTo();

            BufferCopy.Copy(fromItem, result, includeSysRowID);

            return result;
        }

        /// <summary>
        /// fromItem columns are copied to the newly constructed toItem if the toItem parameter passed as null (or uses its existing instance if not null), and this newly constructed or existing instance is returned by this function. 
        /// </summary>
        /// <typeparam name="TTypeTo"></typeparam>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        public static void Copy<TTypeTo>(object fromItem, ref TTypeTo toItem) where TTypeTo : class, new()
        {
            // A null reference is replaced with a new instance so that the caller's variable
            // receives the result; an existing instance is filled in place.
            if (toItem == null)
                toItem = new TTypeTo();

            Copy<TTypeTo>(fromItem, toItem);
        }

        /// <summary>
        /// All columns from the fromItem are copied over to the destination toItem except for the column names specified in the exceptList param.
        /// Regardless of the exceptList param, the copier will not allow SysRevID to be copied. 
        /// </summary>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="exceptForList"></param>
        public static void CopyExceptFor(object fromItem, object toItem, params string[] exceptForList)
        { BufferCopy.CopyExceptFor(fromItem, toItem, (IList<string>)exceptForList); }

        /// <summary>
        /// All columns from the fromItem are copied over to the destination toItem except for the column names specified in the exceptList param.
        /// Regardless of the exceptList param, the copier will not allow SysRevID to be copied. 
        /// </summary>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="exceptForList"></param>
        public static void CopyExceptFor(object fromItem, object toItem, IList<string> exceptForList)
        {
            // fullRowCopy is false, so the except-for list is applied to every column even for
            // ExtensionRows.
            Action<object, object, Func<string, bool>> rowCopier = BufferCopy.GetRowCopier(fromItem, toItem, fullRowCopy: false);
            var copyColumnPredicate = BufferCopy.GetCopyExceptForColumnPredicate(toItem, exceptForList);
            rowCopier(fromItem, toItem, copyColumnPredicate);
        }

        /// <summary>
        /// Only the columns specified by name in the usingList param are copied over to the destination toItem from the source fromItem.
        /// </summary>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="usingList"></param>
        public static void CopyUsing(object fromItem, object toItem, params string[] usingList)
        { BufferCopy.CopyUsing(fromItem, toItem, (IList<string>)usingList); }

        /// <summary>
        /// Only the columns specified by name in the usingList param are copied over to the destination toItem from the source fromItem.
        /// </summary>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="usingList"></param>
        public static void CopyUsing(object fromItem, object toItem, IList<string> usingList)
        {
            // The default for fullRowCopy is false, so the using list is respected column by
            // column.
            Action<object, object, Func<string, bool>> rowCopier = BufferCopy.GetRowCopier(fromItem, toItem);
            var copyColumnPredicate = GetCopyUsingColumnPredicate(toItem, usingList);
            rowCopier(fromItem, toItem, copyColumnPredicate);
        }

        internal static void CopyUsing(DataRow fromItem, IceRow toItem, ExtendedDataCopier extendedDataCopyInfo, IList<string> usingList)
        {
            Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>> rowCopier = BufferCopy.GetDataRowCopier(fromItem, toItem);
            var copyColumnPredicate = BufferCopy.GetCopyUsingColumnPredicate(toItem, usingList);
            // Peer-row state from an earlier copy is reset before this copy, and the predicate is
            // stored on the copier, so the extended-data copy uses the same column filter.
            extendedDataCopyInfo.ResetPeerRows();
            extendedDataCopyInfo.CopyColumnPredicate = copyColumnPredicate;

            //call the delegate
            rowCopier(fromItem, toItem, extendedDataCopyInfo, copyColumnPredicate);
        }


        /// <summary>
        /// Get predicate allowing to copy all columns to a destination object. For destination LINQ rows SysRowID is left out
        /// unless includeSysRowID is true, since such rows are typically to be added as new records.
        /// </summary>
        /// <param name="toItem"></param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Func<string, bool> GetCopyColumnPredicate(object toItem, bool includeSysRowID = false)
        {
            // If it does not include SysRowID and it is a L2 EF row, we need to filter out the SysRowID column.
            if (!includeSysRowID && IsLinqRow(toItem))
                return columnName => !"SysRowID".Equals(columnName, StringComparison.OrdinalIgnoreCase);

            // Non-LINQ destinations accept every column, SysRowID included.
            return _ => true;
        }

        /// <summary>
        /// Get predicate allow to copy all columns except the ones specified by name 
        /// in the exclusion list to a destination object.
        /// </summary>
        /// <remarks>
        /// Note for PLACES, older code sometimes use Copy(data, new ExtensionRow, exceptList = SysRevID). This 
        /// results in a new instance of extension row whose SysRevID is empty. Later this empty SysRevID 
        /// causes trouble by generating a sql statement whose where clause contains SysRevID = Empty(all zero)
        /// </remarks>
        /// <param name="toItem"></param>
        /// <param name="exceptForList"></param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Func<string, bool> GetCopyExceptForColumnPredicate(object toItem, IList<string> exceptForList)
        {
            // An empty or null list falls back to copying every column, with the default SysRowID
            // handling for LINQ rows. No column is excluded in that case.
            if (exceptForList == null || exceptForList.Count == 0)
                return GetCopyColumnPredicate(toItem);

            // This flag turns on the extra UD_SysRevID exclusion only when "SysRevID" appears in
            // the list with exact casing. The general list check, by contrast, ignores case.
            bool excludeUDSysRowID = exceptForList != null && exceptForList.Contains("SysRevID");
            if (IsLinqRow(toItem))
            {
                // For L2 EF row (we don't have the ability to access RowMods for L2 now), SysRowID is not presented in RowMods. So we need to explicitly exclude SysRowID.
                return columnName => !"SysRowID".Equals(columnName, StringComparison.OrdinalIgnoreCase) && !exceptForList.Contains(columnName, StringComparer.OrdinalIgnoreCase) && (!excludeUDSysRowID || !Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.IsThisName(columnName));
            }

            return columnName => !exceptForList.Contains(columnName, StringComparer.OrdinalIgnoreCase) && (!excludeUDSysRowID || !Ice.ExtendedData.ExtendedTable.SystemColumns.UD_SysRevID.IsThisName(columnName));
        }

        /// <summary>
        /// Get predicate allow to only copy the columns specified by name in the usingList to a destination object.
        /// </summary>
        /// <param name="toItem"></param>
        /// <param name="usingList"></param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Func<string, bool> GetCopyUsingColumnPredicate(object toItem, IList<string> usingList)
        {
            // An empty or null using list copies nothing. This is the opposite of the except-for
            // behaviour.
            if (usingList == null || usingList.Count == 0)
                return _ => false;

            if (IsLinqRow(toItem))
            {
                // we should disallow copy of SysRowID specified in usingList. Because SysRowID of a destination LINQ object is typically to be added to the database with its
                // default value (which is DB generated guid value).
                if (usingList.Contains("SysRowID", StringComparer.OrdinalIgnoreCase))
                    throw new ArgumentException(Brironix.ServiceModel.Resources.Strings.SysRowIDCanNotBeCopiedToLinqRow, nameof(usingList));

                // This check also covers names that differ only in case from "SysRowID".
                return columnName => !"SysRowID".Equals(columnName, StringComparison.OrdinalIgnoreCase) && usingList.Contains(columnName, StringComparer.OrdinalIgnoreCase);
            }

            return columnName => usingList.Contains(columnName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// to get the cached (or create and cache then return the new cached) Action&lt;object, object, Func&lt;string, bool>> delegate for copying from row spec given type to the toItem rowtype.
        /// </summary>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        /// <param name="fullRowCopy">Currently the meaning of this parameter only disign for ExtensionRow. If it is true, it will copy the whole Columns without considering the UsingList or ExceptList. For normal case it is always false.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Action<object, object, Func<string, bool>> GetRowCopier(object fromItem, object toItem, bool fullRowCopy = false)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            // The runtime types are used, not the generic arguments, so a row passed through an
            // interface or base-type variable still gets the copier for its actual class.
            Type sourceType = fromItem.GetType();
            AssertValidType(sourceType);
            Type targetType = toItem.GetType();
            AssertValidType(targetType);

            // We need to consider whether the extension row is being copied.
            if (sourceType == typeof(ExtensionRow) || targetType == typeof(ExtensionRow))
            {
                return CreateExtensionRowCopier(sourceType, targetType, fullRowCopy);
            }

            // Generated copiers are cached per source/target type pair, so generation costs once
            // per pair. The column predicate is passed in at call time, so one cached delegate
            // serves every using, except-for and full copy.
            return GetDelegate(sourceType, targetType);
        }

        /// <summary>
        /// to get the cached (or create and cache then return the new cached) Action&lt;DataRow, IceRow, ExtendedDataCopier, Func&lt;string, bool>> delegate for copying from ADO.NET DataRow to the toItem rowtype.
        /// </summary>
        /// <param name="fromItem"></param>
        /// <param name="toItem"></param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>> GetDataRowCopier(object fromItem, object toItem)
        {
            if (fromItem == null)
                throw new ArgumentNullException(nameof(fromItem));

            if (toItem == null)
                throw new ArgumentNullException(nameof(toItem));

            Type sourceType = fromItem.GetType();
            AssertValidType(sourceType);
            Type targetType = toItem.GetType();
            AssertValidType(targetType);

            return GetClientCopyDelegate(sourceType, targetType);
        }


        /// <summary>
        /// Avoids inadvertent copying for unintended types.
        /// </summary>
        /// <param name="theType"></param>
        private static void AssertValidType(Type theType)
        {
            // Only classes and non-primitive value types may take part in a copy operation.
            if (theType.IsClass || (theType.IsValueType && !theType.IsPrimitive))
                return;

            throw new ArgumentException(Brironix.ServiceModel.Resources.Strings.TypeMayNotBeUsed(theType.Name));
        }

        /// <summary>
        /// to build delegate based on the source type and target type to copy rows (<paramref name="sourceType"/> is the type of the row, and not an instance of the row).
        /// </summary>
        /// <param name="sourceType">Represents the type of the row, and not an instance of the row</param>
        /// <param name="targetType"></param>
        private static Action<object, object, Func<string, bool>> GetDelegate(Type sourceType, Type targetType)
        {
            return delegateCache.GetOrAddItem(
                Int64KeyedCache.BuildKey(sourceType, targetType),
                () => BufferCopyDelegateCreator.GenerateDelegate(sourceType, targetType));
        }

        /// <summary>
        /// to build delegate specific for client side DataSet when copying from ADO.NET DataRow to IceRow.
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="targetType"></param>
        private static Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>> GetClientCopyDelegate(Type sourceType, Type targetType)
        {
            // This cache is kept separate from delegateCache because the delegate signature
            // differs, even for the same type pair.
            return _clientCopyDelegateCache.GetOrAddItem(
                Int64KeyedCache.BuildKey(sourceType, targetType),
                () => BufferCopyDelegateCreator.GenerateDelegateForClientCopy(sourceType, targetType));
        }

        private static bool IsLinqRow(object row)
        {
            return IceDbHostInfo.DbHost.IsLinqRow(row);
        }

        /// <summary>
        /// Create a proper ExtensionRow specific delegate for copying. If either source or destination is L2, we copy the column values by just enumerating all columns defined in Columns collection and copy the value columnwise. If both ExtensionRow are within L3, then we will either do column by column copying or do a whole array copying if fullRowCopyRequested == true.
        /// </summary>
        /// <param name="fromType"></param>
        /// <param name="toType"></param>
        /// <param name="fullRowCopyRequested"></param>
        /// <returns></returns>
        private static Action<object, object, Func<string, bool>> CreateExtensionRowCopier(Type fromType, Type toType, bool fullRowCopyRequested)
        {
            // Different row types never get the whole-array path, because the two ColumnValues
            // layouts cannot be assumed to line up. Those rows are always copied column by column
            // through the predicate.
            if (fromType != toType)
                return ExtensionRowCopy;

            // The whole-array path is attempted only for full-row copies; the using and except-for
            // copies pass false and always honour the predicate per column.
            if (fullRowCopyRequested)
            {
                return (source, target, pred) =>
                {
                    ExtensionRowFullCopy((ExtensionRow)source, (ExtensionRow)target, pred);
                };
            }

            return ExtensionRowCopy;
        }

        private static void ExtensionRowFullCopy(ExtensionRow sourceRow, ExtensionRow targetRow, Func<string, bool> copyColumnPredicate)
        {
            // Even with a full-row copy of the same type, array copying happens only when both
            // rows allow index access. Otherwise the copy falls back to column by column.
            if (ExtensionTableHelper.UseArrayIndexAccessForBuffer(sourceRow, targetRow))
            {
                // When the predicate rejects SysRowID, the whole-array copy below would overwrite
                // the target's SysRowID, so it is captured first and put back afterwards. The
                // predicate is consulted only for this one column here; every other column is
                // copied regardless.
                bool preserveOriginalSysRowID = copyColumnPredicate("SysRowID") == false;
                var originalSysRowID = targetRow.SysRowID;

                if (sourceRow.ColumnValues.Length > targetRow.ColumnValues.Length)
                {
                    // The target array is replaced only when it is shorter than the source. When
                    // it is longer, CopyTo fills the leading slots and the extra trailing values
                    // of the target are left as they were.
                    targetRow.ColumnValues = new object[sourceRow.ColumnValues.Length];
                }

                // This copies references, not deep values, so a mutable element such as a byte[]
                // ends up shared between the two rows.
                sourceRow.ColumnValues.CopyTo(targetRow.ColumnValues, 0);

                if (preserveOriginalSysRowID)
                {
                    targetRow.SysRowID = originalSysRowID;
                }
            }
            else
            {
                ExtensionRowCopy(sourceRow, targetRow, copyColumnPredicate);
            }
        }

        private static void ExtensionRowCopy(object sourceRow, object targetRow, Func<string, bool> copyColumnPredicate)
        {
            ExtensionRowCopy(IceColumnCollection.GetColumns(sourceRow), IceColumnCollection.GetColumns(targetRow), copyColumnPredicate, (sourceCol, targetCol) =>
            {
                SetValue(sourceRow, targetRow, sourceCol, targetCol);
            });
        }

        private static void ExtensionRowCopy(IceColumnCollection sourceColumns, IceColumnCollection targetColumns, Func<string, bool> predicate, Action<IceColumn, IceColumn> copyColumnAction)
        {
            for (int i = 0; i < sourceColumns.Count; i++)
            {
                string columnName = sourceColumns[i].ColumnName;

                // Find matching column.
                IceColumn matchingColumn = targetColumns.GetMatchingColumn(sourceColumns[i]);

                // A source column with no counterpart in the target is skipped without error, and
                // so are columns the predicate rejects.
                if (matchingColumn != null && predicate(columnName))
                    copyColumnAction(sourceColumns[i], matchingColumn);
            }
        }

        private static void SetValue(object sourceRow, object targetRow, IceColumn sourceCol, IceColumn targetCol)
        {
            var value = sourceCol.GetValue(sourceRow);
            if (value != null)
            {
                var valueType = value.GetType();
                var colType = targetCol.DataType;

                // Conversion is attempted only when the runtime value type differs from the
                // declared column type. Pairs that GetValueToAssign does not know are returned
                // unchanged and handed to SetValue as they are.
                if (valueType != colType)
                {
                    value = GetValueToAssign(valueType, colType, value);
                }
            }
            else
            {
                // if target is extension column, we will assign a null value. Otherwiae, if the target column is not nullable, skip the assignment.
                if (!(targetCol is ExtensionColumn) && !TypeHelper.IsNullableValueType(targetCol.DataType))
                    return;

            }

            targetCol.SetValue(targetRow, value);
        }

        /// <summary>
        /// to handle type conversion between row column type pairs (such as byte[] &lt;-> long)
        /// </summary>
        /// <param name="sourceType">type of fromItem value</param>
        /// <param name="targetType">type of toItem property / field</param>
        /// <param name="value">value of fromItem</param>
        /// <returns></returns>
        private static object GetValueToAssign(Type sourceType, Type targetType, object value)
        {
            if (sourceType == typeof(Guid) && targetType == typeof(string))
            {
                return value.ToString();
            }
            else if (sourceType == typeof(string) && targetType == typeof(Guid))
            {
                // Guid.Parse throws on text that is not a well-formed GUID, and the exception
                // reaches the caller of the Copy method.
                return Guid.Parse(value.ToString());
            }
            else if (sourceType == typeof(int) && targetType == typeof(byte[]))
            {
                // BitConverter yields bytes in machine order. They are reversed here and reversed
                // again on the way back, so int to byte[] to int gives back the same number. For
                // example, 1 becomes a 4-byte array whose last byte is 1 on a little-endian host.
                return BufferCopyDelegateCreator.ByteReverse(BitConverter.GetBytes((int)value));
            }
            else if (sourceType == typeof(long) && targetType == typeof(byte[]))
            {
                return BufferCopyDelegateCreator.ByteReverse(BitConverter.GetBytes((long)value));
            }
            else if (sourceType == typeof(byte[]))
            {
                if (targetType == typeof(int))
                {
                    // ToInt32 reads the first 4 bytes after the reversal. An array shorter than 4
                    // bytes throws, and extra bytes are ignored.
                    return BitConverter.ToInt32(BufferCopyDelegateCreator.ByteReverse((byte[])value), 0);
                }
                else if (targetType == typeof(long))
                {
                    // ToInt64 needs at least 8 bytes after the reversal; a shorter array throws.
                    return BitConverter.ToInt64(BufferCopyDelegateCreator.ByteReverse((byte[])value), 0);
                }
                else if (targetType == typeof(long?))
                {
                    // The long result boxes as a long, which can be assigned to a long? column.
                    return BitConverter.ToInt64(BufferCopyDelegateCreator.ByteReverse((byte[])value), 0);
                }
            }

            return value;
        }
    }
}
