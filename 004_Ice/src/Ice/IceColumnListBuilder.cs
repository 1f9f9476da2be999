/*
 * Turns a row type or a DataTable into a list of IceColumn objects. For a type, BuildListForRow
 * picks a strategy from the kind of row. IceRow subclasses use public properties marked with
 * DataMember. Linq row types and plain classes use filtered public properties, and DataRow
 * subclasses map their properties to columns of a freshly created typed DataTable. Lists per type
 * are cached, while DataTable lists are built anew on each call.
 */
using Ice.Lib;
using Brironix.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Ice
{
    internal static class IceColumnListBuilder
    {
        /// <summary>
        /// Shared by all threads. Under contention, GetOrAdd may run BuildListForRow more than once
        /// for the same type, but only one result is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, IList<IceColumn>> columnListCache = new ConcurrentDictionary<Type, IList<IceColumn>>();

        /// <summary>
        /// Cache the list of reflected properties per row type
        /// </summary>
        public static IList<IceColumn> GetColumns(Type rowType)
        {
            // Each call wraps the same cached list for that type in a new ImmutableBaseList.
            return new ImmutableBaseList<IceColumn>(columnListCache.GetOrAdd(rowType, BuildListForRow));
        }

        public static IList<IceColumn> GetColumns(DataTable table)
        {
            return table.Columns.Cast<DataColumn>().Select(dataColumn => IceColumn.Create(dataColumn)).ToList();
        }

        private static IList<IceColumn> BuildListForRow(Type rowType)
        {
            // Order matters: a type that passes several checks takes the first, so an IceRow
            // subclass is never handled as a Linq row or a DataRow.
            if (rowType.IsSubclassOf(typeof(IceRow)))
            {
                return BuildListForIceRow(rowType);
            }
            else if (IceDbHostInfo.DbHost.IsLinqRowType(rowType))
            {
                return BuildListForEntityObject(rowType);
            }
            else if (rowType.IsSubclassOf(typeof(DataRow)))
            {
                return BuildListForDataRow(rowType);
            }
            else
            {
                return BuildListForNonIceRow(rowType);
            }
        }

        private static IList<IceColumn> BuildListForEntityObject(Type rowType)
        {
            return BuildListFromProperties(GetEntityObjectProperties(rowType));
        }

        private static IList<IceColumn> BuildListForDataRow(Type rowType)
        {
            IEnumerable<PropertyInfo> properties = GetDataRowProperties(rowType);
            return BuildListFromDataColumns(rowType, properties);
        }

        private static IList<IceColumn> BuildListForIceRow(Type rowType)
        {
            return BuildListFromProperties(GetPublicPropertiesWithDataMemberAttributes(rowType));
        }

        private static IList<IceColumn> BuildListForNonIceRow(Type rowType)
        {
            return BuildListFromProperties(GetPublicProperties(rowType));
        }

        private static IList<IceColumn> BuildListFromDataColumns(Type rowType, IEnumerable<PropertyInfo> properties)
        {
            // Properties alone lack column metadata, so each property name is looked up among the
            // typed table's DataColumns.
            DataTable table = CreateInstanceOfTableFromRowType(rowType);
            return properties.Select(property => IceColumn.Create(table.Columns[property.Name])).ToList();
        }

        /// <summary>
        /// Create an instance of the typed DataTable based on the provided DataRowType
        /// We need this currently to generate a list of columns
        /// </summary>
        private static DataTable CreateInstanceOfTableFromRowType(Type rowType)
        {
            string rowFullName = rowType.FullName;
            // Example: "Ns.CustomerRow" becomes "Ns.CustomerDataTable". The last three characters
            // are cut without checking that they are "Row", and the table type must be in the
            // row's assembly.
            string tableFullName = rowFullName.Substring(0, rowFullName.Length - "Row".Length) + "DataTable";
            return (DataTable)Activator.CreateInstance(rowType.Assembly.GetType(tableFullName));
        }

        private static IList<IceColumn> BuildListFromProperties(IEnumerable<PropertyInfo> properties)
        {
            return properties.Select(property => IceColumn.Create(property)).ToList();
        }

        private static IEnumerable<PropertyInfo> GetEntityObjectProperties(Type rowType)
        {
            // Drops the indexer and a fixed set of key, version and metadata properties by exact
            // name, so the remaining public properties become columns.
            return rowType.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance).Where(
                    property => property.Name != "Item"
                    && property.Name != "RowVersionAsUInt64"
                    && property.Name != "RowIDAsUInt64"
                    && property.Name != "SysRevNum"
                    && property.Name != "KeyNames"
                    && property.Name != "KeyValues"
                    && property.Name != "KeyNameValuePairs"
                    && property.Name != "HasExtendedTable"
                    && property.Name != "ExtendedColumnNames"
                    && property.Name != "UserDefinedColumns"
                    && property.Name != "EntitySetName"
                    && property.Name != "Schema"
                    && property.Name != "EntityKey"
                    && property.Name != "EntityState");
        }

        private static IEnumerable<PropertyInfo> GetDataRowProperties(Type rowType)
        {
            // Drops DataRow's own members and any property whose type derives from DataRow.
            return rowType.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance).Where(
                    property => property.Name != "Item"
                    && property.Name != "RowError"
                    && property.Name != "RowState"
                    && property.Name != "Table"
                    && property.Name != "ItemArray"
                    && property.Name != "HasErrors"
                    && !property.PropertyType.IsSubclassOf(typeof(DataRow)));
        }

        private static IEnumerable<PropertyInfo> GetPublicPropertiesWithDataMemberAttributes(Type rowType)
        {
            PropertyInfo[] properties = rowType.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
            Type dataMemberAttributeType = typeof(DataMemberAttribute);
            // The DataMember attribute must be declared on the property itself, because inherit is
            // false. The bit mask and user-defined column properties are excluded even when they
            // are marked.
            return properties.Where(property => property.GetCustomAttributes(dataMemberAttributeType, false).Any() && 
                                    property.Name != "SpecifiedProperties" && property.Name != "UserDefinedColumns");
        }

        private static IEnumerable<PropertyInfo> GetPublicProperties(Type rowType)
        {
            // Every public instance property except the indexer named Item.
            return rowType.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance).Where(
                    property => property.Name != "Item");
        }
    }
}
