/*
 * Writes a set of tables to a binary stream and reads them back in the same order: a 16-bit table
 * count, then for each table an 8-byte property hash followed by that table's own data, then the
 * extension tables. Deserialize requires the receiving tableset to list the same number of tables,
 * in the same order, with matching property hashes, and throws otherwise. The extension table
 * collection is created lazily, and the data-contract property converts it to and from
 * ExtensionTableData objects.
 */
namespace Ice
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;

	using Ice.Common;
	using Ice.Extensions;
	using Ice.Utility;

	/// <summary> Represents a set of data tables used primarily for transferring data between the client and server </summary>
	[DataContract]
	public abstract class IceTableset
	{
		/// <summary> The _extension tables. </summary>
		private ExtensionTableCollection _extensionTables;

		/// <summary> The name. </summary>
		public abstract string Name { get; }

		/// <summary> The tables. </summary>
		public abstract List<IIceTable> Tables { get; }

		public void Serialize(Stream stream)
		{
			// The count is written as a short, and Deserialize reads it back with
			// DeserializeInt16.
			Serializer.Serialize((short)this.Tables.Count, stream);

			foreach (var table in this.Tables)
			{
				// The hash takes exactly eight bytes in the machine's byte order; Deserialize
				// reads the same eight bytes before that table's data.
				var buffer = BitConverter.GetBytes(table.GetPropertyHash());
				stream.Write(buffer, 0, 8);

				(table as IDCSerializer)?.Serialize(stream);
			}

			// A zero count is still written so the reader, which always reads an extension
			// section, stays aligned; this also avoids creating the collection just to serialize
			// it.
			if (this._extensionTables == null)
			{
				ExtensionTableCollection.SerializeTableCount(0, stream);
			}
			else
			{
				this._extensionTables.Serialize(stream);
			}

			stream.Flush();
		}

		/// <exception cref="BrironixServerException"> </exception>
		public void Deserialize(Stream stream)
		{
			var count = Serializer.DeserializeInt16(stream);
			// Tables are matched by position, not by name, so both sides must build their Tables
			// lists in the same order.
			if (count != this.Tables.Count)
			{
				throw new BrironixServerException(string.Format("Tableset '{0}' table count mismatch between sender and receiver.", this.Name));
			}

			foreach (var table in this.Tables)
			{
				var buffer = new byte[8];
				stream.Read(buffer, 0, 8);
				var sentTablePropertyHash = BitConverter.ToInt64(buffer, 0);
				var tablePropertyHash = table.GetPropertyHash();
				// The hash covers the names and types of the row type's public properties, so a
				// column added or retyped on one side stops deserialization here.
				if (sentTablePropertyHash != tablePropertyHash)
				{
					throw new BrironixServerException(string.Format("Table '{0}' property mismatch between sender and receiver.", table.TableName));
				}

				(table as IDCSerializer)?.Deserialize(stream);
			}

			// Going through ExtensionTables creates the collection if it is still null before
			// reading into it.
			this.ExtensionTables.Deserialize(stream);
		}

		/// <param name="tableName"> The table name. </param>
		/// <returns> The get table.</returns>
		public IIceTable GetTable(string tableName)
		{
			// Returns the first table whose name matches case-insensitively, or null when Tables
			// is null or no name matches.
			return this.Tables == null || this.Tables.Count < 0
				? null
				: this.Tables.Where(t => t.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
		}

		/// <summary> Gets the extension tables. </summary>
		public ExtensionTableCollection ExtensionTables => this._extensionTables ?? (this._extensionTables = new ExtensionTableCollection(this));

		/// <summary> true if the tableset contains extension tables. </summary>
		public bool ContainsExtensionTables => this._extensionTables != null && this._extensionTables.Any();

		/// <summary> Gets the <see cref="ExtensionTableData" /> objects for serialization </summary>
		[DataMember(Name = "ExtensionTables")]
		internal List<ExtensionTableData> ExtensionTableData
		{
			get
			{
				var list = new List<ExtensionTableData>();

				if (this.ContainsExtensionTables)
				{
					list.AddRange(this.ExtensionTables.Select(v => new ExtensionTableData(v)));
				}

				return list;
			}

			set
			{
				// A null or empty list leaves any existing extension tables untouched.
				if (value == null || !value.Any())
				{
					return;
				}

				var tables = this.ExtensionTables;
				foreach (var table in value)
				{
					var extensionTable = (ExtensionTable)table.Table;
					extensionTable.SetTableName(table.TableName);
					extensionTable.SetSystemCode(table.SystemCode);
					// The database table name is set from TableName and the schema from
					// SystemCode.
					extensionTable.SetDatabaseTableName(table.TableName);
					extensionTable.SetSchemaName(table.SystemCode);
					extensionTable.PeerTableSystemCode = table.PeerTableSystemCode;
					extensionTable.PeerTableName = table.PeerTableName;

					extensionTable.SetTableset(this);
					tables.Add(extensionTable);
				}
			}
		}
	}
}
