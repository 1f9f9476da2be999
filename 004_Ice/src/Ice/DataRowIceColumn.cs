namespace Ice
{
	using System;
	using System.Data;
	using System.Linq.Expressions;

	/// <summary>
	/// A column backed by a DataColumn: values are read from and written to a DataRow by column
	/// name, with DBNull standing for null. A value-type column that allows DBNull has the
	/// nullable form of its type, so an empty cell reads as null.
	/// </summary>
	public class DataRowIceColumn : IceColumn
	{
		public DataRowIceColumn(DataColumn column)
			: base(column.ColumnName, GetColumnType(column))
		{
		}

		private static Type GetColumnType(DataColumn column)
		{
			return column.DataType.IsValueType && column.AllowDBNull && Nullable.GetUnderlyingType(column.DataType) == null
				? typeof(Nullable<>).MakeGenericType(column.DataType)
				: column.DataType;
		}

		public override bool HasGetter => true;

		public override bool HasSetter => true;

		public override bool IsMangledColumnName => false;

		public override object GetValue(object row)
		{
			if (row == null)
			{
				throw new ArgumentNullException(nameof(row));
			}

			var value = ((DataRow)row)[this.ColumnName];
			return value == DBNull.Value ? null : value;
		}

		public override void SetValue<TValue>(object row, TValue value)
		{
			if (row == null)
			{
				throw new ArgumentNullException(nameof(row));
			}

			((DataRow)row)[this.ColumnName] = (object)value ?? DBNull.Value;
		}

		protected internal override Expression BuildGetterExpression(Expression rowExpression)
		{
			// row.IsNull(ColumnName) ? default(DataType) : (DataType)row[ColumnName]
			var dataRow = Expression.Convert(rowExpression, typeof(DataRow));
			var name = Expression.Constant(this.ColumnName);
			var isNull = Expression.Call(dataRow, typeof(DataRow).GetMethod("IsNull", new[] { typeof(string) }), name);
			var indexer = Expression.Property(dataRow, "Item", name);
			return Expression.Condition(isNull, Expression.Default(this.DataType), Expression.Convert(indexer, this.DataType));
		}

		protected internal override Expression BuildSetterExpression(Expression rowExpression, Expression valueExpression)
		{
			// row[ColumnName] = (object)value ?? DBNull.Value
			var indexer = Expression.Property(Expression.Convert(rowExpression, typeof(DataRow)), "Item", Expression.Constant(this.ColumnName));
			var value = Expression.Coalesce(Expression.Convert(valueExpression, typeof(object)), Expression.Constant(DBNull.Value, typeof(object)));
			return Expression.Assign(indexer, value);
		}
	}
}
