/*
 * Holds a tableset's extension tables in a list and moves them to and from a stream as a 16-bit
 * count followed by each table's own serialized form. Lookups match system code and table name
 * ignoring case, either separately or as one SystemCode_TableName string. Tables read from a
 * stream are tied to the tableset given to the constructor, if there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ice.Utility;
using Brironix.ServiceModel.Resources;

namespace Ice.Extensions
{
    public class ExtensionTableCollection : List<ExtensionTable>
    {
        readonly IceTableset _ts;

        public ExtensionTableCollection() {}

        public ExtensionTableCollection(IceTableset ts)
        {
            _ts = ts;
        }

        public void Serialize(Stream stream)
        {
            // The count is written as Int16 to match the DeserializeInt16 read in Deserialize.
            SerializeTableCount(Count, stream);
            foreach (var detTable in this)
            {
                detTable.Serialize(stream);
            }
        }

        public void Deserialize(Stream stream)
        {
            Clear();

            Int16 tableCount;
            try
            {
                // A stream that ends before the count leaves the collection empty instead of
                // raising an error.
                tableCount = Serializer.DeserializeInt16(stream);
            }
            catch (EndOfStreamException)
            {
            	//No tables
                return;
            }

            Capacity = tableCount;

            for (int i = 0; i < tableCount; i++)
            {
                var xTable = _ts != null? new ExtensionTable(_ts): new ExtensionTable();
                Add(xTable);
                xTable.Deserialize(stream);
                // The stream carries no schema or database table name, so both are rebuilt from
                // the system code and table name just read.
                xTable.SetSchemaName(xTable.SystemCode);
                xTable.SetDatabaseTableName(xTable.TableName);
            }
        }

        public void Create(IList<ExtensionMetadata> extensionTableMetadata)
        {
            Clear();
            foreach (var xTableMetadata in extensionTableMetadata)
            {
                // The builder adds each table to _ts.ExtensionTables, so this list fills only when
                // it is that tableset's collection.
                ExtensionTableBuilder.CreateExtensionTable(xTableMetadata, _ts);
            }
        }

        public ExtensionTable GetExtensionTable(string systemCode, string tableName)
        {
            return Count <= 0 ? null : this.FirstOrDefault(t => t.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase) && t.SystemCode.Equals(systemCode, StringComparison.OrdinalIgnoreCase));
        }

        public ExtensionTable this[string fullName]
        {
            get
            {
                // For example, system code "Ice" and table "Notes" match the full name
                // "ice_notes".
                return Count <= 0 ? null : this.FirstOrDefault(t => $"{t.SystemCode}_{t.TableName}".Equals(fullName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public ExtensionTable GetExtensionTableByFullName(string fullName)
        {
            var result = this[fullName];
            if (result == null)
            {
                throw new ArgumentException(Strings.ExtensionTableNotFoundByFullName(fullName));
            }
            return result;
        }

        public bool Contains(string systemCode, string tableName)
        {
            return GetExtensionTable(systemCode, tableName) != null;
        }

        internal static void SerializeTableCount(int count, Stream stream)
        {
            Serializer.Serialize((Int16)count, stream);
        } 
    }
}
