namespace Ice
{
	using System;
	using System.Linq.Expressions;

	/// <summary>
	/// A column created at run time whose values live in the row's dynamic column values and are
	/// read and written through the row's name indexer.
	/// </summary>
	public class DynamicIceColumn : IceColumn
	{
		public DynamicIceColumn(string columnName, Type dataType)
			: base(columnName, dataType)
		{
		}

		public override bool HasGetter => true;

		public override bool HasSetter => true;

		public override bool IsMangledColumnName => false;

		public override bool IsDynamic => true;

		public override object GetValue(object row)
		{
			if (row == null)
			{
				throw new ArgumentNullException(nameof(row));
			}

			return ((IDynamicColumnValues)row)[this.ColumnName];
		}

		public override void SetValue<TValue>(object row, TValue value)
		{
			if (row == null)
			{
				throw new ArgumentNullException(nameof(row));
			}

			((IDynamicColumnValues)row)[this.ColumnName] = value;
		}

		protected internal override Expression BuildGetterExpression(Expression rowExpression)
		{
			// ((IDynamicColumnValues)row)[ColumnName], converted to the column type.
			var indexer = Expression.Property(Expression.Convert(rowExpression, typeof(IDynamicColumnValues)), "Item", Expression.Constant(this.ColumnName));
			return Expression.Convert(indexer, this.DataType);
		}

		protected internal override Expression BuildSetterExpression(Expression rowExpression, Expression valueExpression)
		{
			var indexer = Expression.Property(Expression.Convert(rowExpression, typeof(IDynamicColumnValues)), "Item", Expression.Constant(this.ColumnName));
			return Expression.Assign(indexer, Expression.Convert(valueExpression, typeof(object)));
		}
	}
}
