namespace Ice
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;

	using Brironix.Data;
	using Brironix.Hashing;
	using Brironix.Linq;
	using Brironix.ServiceModel;

	using Ice.ExtendedData;
	using Ice.Lib;
	using Ice.Tableset;
	using Ice.Utility;

	/// <summary>
	/// Rows and their extended fields travel in a compact stream written by Serialize and read back
	/// by Deserialize, so both sides must use the same row type and extended column list.
	/// </summary>
	[CollectionDataContract]
	public abstract class IceTable<TRow>
		: TempTableBase<TRow>, IDCSerializer, IIceTable, IAttachRow<TRow>, ICreateRow<TRow>, IIceExtendedTable
		where TRow : IceRow, new()
	{
		private IceColumnCollection columns;

		protected IceTableset _parentTableset;

		private ReadOnlyCollection<TableRelation> childRelations;

		public abstract string SchemaName { get; }

		public abstract string DatabaseTableName { get; }

		public abstract string SystemCode { get; }

		public abstract string TableName { get; }

		public abstract IceTableset Tableset { get; }

		public IceColumnCollection Columns
		{
			get
			{
				if (this.columns == null)
				{
					this.columns = IceColumnCollection.GetColumns(typeof(TRow));
				}

				return this.columns;
			}
		}

		public virtual void Serialize(Stream stm)
		{
			// The row count is written before anything else, and an empty table writes nothing
			// more, so the reader must stop once it reads zero.
			Serializer.Serialize(this.Count, stm);
			if (this.Count == 0)
			{
				return;
			}

			// The extended column header is written once per table, ahead of the rows, and the
			// per-row extended fields are only present when that header listed at least one
			// column.
			var tableHasExtendedColumns = this.SerializeExtendedTableColumns(stm) > 0;
			foreach (var row in this)
			{
				row.Serialize(stm);

				if (tableHasExtendedColumns)
				{
					RowSerializer.SerializeRowExtendedFields(row.GetDynamicColumnValues(), this.ExtendedColumns, stm);
				}
			}
		}

		public virtual void Deserialize(Stream stm)
		{
			var count = Serializer.DeserializeInt32(stm);
			// A zero or negative count means no header and no rows follow, which matches the early
			// return in Serialize.
			if (count <= 0)
			{
				return;
			}

			var extendedColumns = this.DeserializeExtendedTableColumns(stm);
			var tableHasExtendedColumns = extendedColumns.Any();

			for (var i = 0; i < count; i++)
			{
				var row = new TRow();
				// The row is attached before it is read, so it already points at this table while
				// its fields are being filled.
				Add(row);

				row.Deserialize(stm);
				if (tableHasExtendedColumns)
				{
					RowSerializer.DeserializeRowExtendedFields(row, extendedColumns, stm);
				}
			}
		}

		/// <exception cref="ArgumentException"> </exception>
		public void Add(TRow row)
		{
			// A row may belong to only one table, but adding it again to the same table is
			// allowed.
			if (row.Table != null && row.Table != this)
			{
				throw new ArgumentException(Brironix.ServiceModel.Resources.Strings.RowBelongsToAnotherTable);
			}

			row.Table = this;

			base.Add(row);
		}

		public IceRow NewRow()
		{
			return new TRow();
		}

		public virtual IIceTable Create()
		{
			return (IIceTable)Activator.CreateInstance(this.GetType());
		}

		public void Sort(string orderBy)
		{
			if (string.IsNullOrEmpty(orderBy))
			{
				return;
			}

			// The sorted rows are copied to an array first because Clear empties the collection
			// the query would otherwise read from.
			var sortedRows = this.OrderBy(orderBy).ToArray();
			Clear();
			this.AddRange(sortedRows);
		}

		/// <param name="row">
		///  The IceRow.
		/// </param>
		public void Add(IceRow row)
		{
			Add((TRow)row);
		}

		public void RemoveAll(IList<IceRow> rowsToRemove)
		{
			if (rowsToRemove != null)
			{
				foreach (var row in rowsToRemove)
				{
					// Null entries and rows that are not in this table are skipped, and a row that
					// is not a TRow throws an InvalidCastException from the cast.
					if (row != null && this.Contains((TRow)row))
					{
						Remove((TRow)row);
					}
				}
			}
		}

		public Type GetRowType()
		{
			return typeof(TRow);
		}

		public virtual FindByPKDelegate DataRowExistsInTable => (xTable, dr) => false;

		protected virtual IEnumerable<TableRelation> BuildChildRelations()
		{
			return new TableRelation[0];
		}

		public virtual IList<TableRelation> ChildRelations
		{
			get { return this.childRelations ?? (this.childRelations = BuildChildRelations().ToList().AsReadOnly()); }
		}

		public long GetPropertyHash()
		{
			return PHashCode;
		}

		private static readonly long PHashCode = GetPropertyHashCode();

		/// <summary>
		/// Computes a hash over the names and types of the row type's public properties, sorted by property name.
		/// </summary>
		private static long GetPropertyHashCode()
		{
			// The seed and the property ordering have to match on both sides, because the receiver
			// compares this hash with the sender's before reading the table.
			var writer = new MurmurHash3Writer(256, 3314489979u);
			var buffer = writer.BufferWriter;

			// Properties are sorted by name with the invariant comparer, so declaration order and
			// the current culture cannot change the hash.
			var properties = typeof(TRow).GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public).OrderBy(p => p.Name, StringComparer.InvariantCulture).ToList();

			foreach (var property in properties)
			{
				buffer.Write(property.Name);
				buffer.Write(property.PropertyType.Name);
			}

			return writer.ComputeInt64();
		}

		protected static int DeserializeInt32(Stream stream)
		{
			return Serializer.DeserializeInt32(stream);
		}

		protected static void Serialize(int value, Stream stream)
		{
			Serializer.Serialize(value, stream);
		}

		void IAttachRow<TRow>.Attach(TRow row)
		{
			Add(row);
		}

		TRow ICreateRow<TRow>.CreateRow() => new TRow();

		private static ExtendedColumn[] extendedColumns;

		internal static void ResetExtendedColumnCache()
		{
			extendedColumns = null;
		}

		/// <inheritdoc />
		public ExtendedColumn[] ExtendedColumns
		{
			get
			{
				if (extendedColumns == null)
				{
					extendedColumns = GetExtendedColumn();
				}

				return extendedColumns;
			}

			set
			{
				if (value == null)
				{
					extendedColumns = new ExtendedColumn[0];
					return;
				}

				// On the server a non-null value is ignored, so the column list the client
				// receives stays the same as the one used to write the row data.
				if (IceDbHostInfo.DbHost.IsServerProcess)
				{
					// BO methods may complete the table data and then set the value of an udcolumn effectively changing the table state
					// After completing a table the ExtendedColumns properties are sent to the client along with with row data that may contain these new udcolumns
					// Therefore, we ignore changes to extended columns that may happen server side since the client and server must be in sync in order to serialize data correctly
					return;
				}

				extendedColumns = value;
			}
		}

		private ExtendedColumn[] GetExtendedColumn()
		{
			if (IceDbHostInfo.DbHost.IsServerProcess)
			{
				// Get the extended columns from the metadata on the server side table
				var xTable = this.ExtendedTable();
				// On the server a table with no extended metadata yields an empty array rather
				// than null.
				return xTable?.ColumnList ?? new ExtendedColumn[0];
			}

			// On the client side return the union of the udcolumns from all rows
			if (this.Where(row => row.UserDefinedColumns.Any()).Any())
			{
				// The client builds the list from the user-defined columns of every row, and a
				// null value is typed as object.
				return this.Where(row => row.UserDefinedColumns.Any())
					.SelectMany(row => row.UserDefinedColumns, (row, udColumn) => new ExtendedColumn(udColumn.Key, udColumn.Value?.GetType() ?? typeof(object)))
					.Distinct(new ExtendedColumnComparer())
					.ToArray();
			}

			return new ExtendedColumn[0];
		}

		/// <summary>
		/// Determines if this table has extension columns that is extra columns not accounted for in the code generated type as a Table Extension
		/// </summary>
		public bool HasExtendedColumns => this.Columns.Count != IceColumnCollection.GetColumns(GetType()).Count;
	}
}
