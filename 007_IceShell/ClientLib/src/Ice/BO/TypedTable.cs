using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Ice.BO
{
	/// <summary>
	/// The common part of the hand-written typed tables of the client's DataSets: the table makes
	/// rows of its row type, and each column gets a default so a new row reads without nulls.
	/// </summary>
	public abstract class TypedTable<TRow> : DataTable, IEnumerable<TRow>
		where TRow : DataRow
	{
		protected TypedTable(string tableName)
			: base(tableName)
		{
		}

		public int Count
		{
			get { return this.Rows.Count; }
		}

		public TRow this[int index]
		{
			get { return (TRow)this.Rows[index]; }
		}

		public IEnumerator<TRow> GetEnumerator()
		{
			return this.Rows.Cast<TRow>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		protected override Type GetRowType()
		{
			return typeof(TRow);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { builder }, null);
		}

		protected override DataTable CreateInstance()
		{
			return (DataTable)Activator.CreateInstance(this.GetType(), true);
		}

		/// <summary>
		/// Adds a column with the type's default value (empty for strings).
		/// </summary>
		protected DataColumn Column<T>(string name)
		{
			var column = new DataColumn(name, typeof(T));
			if (typeof(T) == typeof(string))
			{
				column.DefaultValue = string.Empty;
			}
			else if (typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) == null)
			{
				column.DefaultValue = Activator.CreateInstance(typeof(T));
			}

			this.Columns.Add(column);
			return column;
		}

		/// <summary>
		/// The row whose key columns hold the values, or null.
		/// </summary>
		protected TRow FindByKey(params object[] keys)
		{
			return (TRow)this.Rows.Find(keys);
		}

		protected void Key(params string[] columns)
		{
			this.PrimaryKey = columns.Select(c => this.Columns[c]).ToArray();
		}
	}

	/// <summary>
	/// The common part of the typed rows: typed reads and writes of a column, a null read as the
	/// type's default.
	/// </summary>
	public abstract class TypedRow : DataRow
	{
		protected TypedRow(DataRowBuilder builder)
			: base(builder)
		{
		}

		protected T Get<T>(string column)
		{
			object value = this[column];
			if (value == null || value == DBNull.Value)
			{
				return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
			}

			return (T)value;
		}

		protected void Set<T>(string column, T value)
		{
			this[column] = (object)value ?? DBNull.Value;
		}
	}
}
