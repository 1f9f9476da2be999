/*
 * Exposes one row property as a column and reads or writes it through delegates compiled from
 * expression trees. Each delegate is built on first use and cached on the column instance. Getter
 * and setter availability is taken from the PropertyInfo at construction. GetValue and SetValue
 * first reject a null row, a missing accessor, or a row that is neither the declaring type nor a
 * subclass of it. The Build*Expression overrides return null when the accessor is missing.
 */
namespace Ice
{
	using System;
	using System.Linq.Expressions;
	using System.Reflection;

	using Brironix.ServiceModel;

	internal class PropertyIceColumn : IceColumn
	{
		[Flags]
		private enum Accessors
		{
			Getter = 1,

			Setter = 2
		}

		/// <summary>
		/// Specifies the property accessors that the <see cref="Ice.IceRow" /> property represented by the current
		/// instance has.
		/// </summary>
		private readonly Accessors accessors;

		private readonly Type rowType;

		private Func<object, object> getterFunction;

		private Action<object, object> setterFunction;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyIceColumn" /> class.
		/// </summary>
		/// <param name="property">
		/// The property.
		/// </param>
		public PropertyIceColumn(PropertyInfo property)
			: base(property.Name, property.PropertyType)
		{
			// For example, a read-only property yields Getter alone (value 1), so HasSetter is
			// false and SetValue throws.
			this.accessors = (property.CanRead ? Accessors.Getter : 0)
							 | (property.CanWrite ? Accessors.Setter : 0);
			// DeclaringType is the class that declares the property, which may be a base class of
			// the row type; ThrowIfInvalidRowType therefore also accepts subclasses.
			this.rowType = property.DeclaringType;
		}

		public override bool HasGetter => (this.accessors & Accessors.Getter) != 0;

		public override bool HasSetter => (this.accessors & Accessors.Setter) != 0;

		public override bool IsMangledColumnName
		{
			get
			{
				// For example, with row type Part, column Part1 returns true, while Part2 or
				// Parts1 return false.
				return this.ColumnName.EndsWith("1") && this.rowType.Name.Equals(
					   this.ColumnName.Substring(0, this.ColumnName.Length - 1), StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <exception cref="ArgumentNullException"> </exception>
		/// <exception cref="InvalidCastException"> </exception>
		/// <exception cref="InvalidOperationException"> </exception>
		public override object GetValue(object row)
		{
			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			if (!this.HasGetter)
			{
				throw new InvalidOperationException(Brironix.ServiceModel.Resources.Strings.RowPropertyHasNoGetter);
			}

			this.ThrowIfInvalidRowType(row);
			if (this.getterFunction == null)
			{
				this.getterFunction = this.BuildGetterFunction();
			}

			return this.getterFunction.Invoke(row);
		}

		/// <exception cref="ArgumentNullException"> </exception>
		/// <exception cref="InvalidCastException"> </exception>
		/// <exception cref="InvalidOperationException"> </exception>
		public override void SetValue<TValue>(object row, TValue value)
		{
			if (row == null)
			{
				throw new ArgumentNullException(nameof(row));
			}

			if (!this.HasSetter)
			{
				throw new InvalidOperationException(Brironix.ServiceModel.Resources.Strings.RowPropertyHasNoSetter);
			}

			this.ThrowIfInvalidRowType(row);

			if (this.setterFunction == null)
			{
				this.setterFunction = this.BuildSetterFunction();
			}

			this.setterFunction.Invoke(row, value);
		}

		protected internal override Expression BuildGetterExpression(Expression rowExpression)
		{
			if (!this.HasGetter)
			{
				return null;
			}

			return Expression.Property(rowExpression, this.ColumnName);
		}

		protected internal override Expression BuildSetterExpression(Expression rowExpression, Expression valueExpression)
		{
			if (!this.HasSetter)
			{
				return null;
			}

			return Expression.Assign(Expression.Property(rowExpression, this.ColumnName), valueExpression);
		}

		private Func<object, object> BuildGetterFunction()
		{
			var rowParameter = Expression.Parameter(typeof(object));
			// The object parameter is cast to the declaring type; the row has already been checked
			// by ThrowIfInvalidRowType.
			var rowExpression = Expression.TypeAs(rowParameter, this.rowType);

			var getterExpression = this.BuildGetterExpression(rowExpression);
			// Converting to object boxes value-type results so a single Func<object, object>
			// serves every property type.
			var returnExpression = Expression.TypeAs(getterExpression, typeof(object));
			var block = Expression.Block(returnExpression);

			return Expression.Lambda<Func<object, object>>(block, rowParameter).Compile();
		}

		private Action<object, object> BuildSetterFunction()
		{
			var rowParameter = Expression.Parameter(typeof(object));
			var valueParameter = Expression.Parameter(typeof(object));

			var rowExpression = Expression.TypeAs(rowParameter, this.rowType);

			// Reference types use TypeAs, so a value of the wrong type becomes null. Value types
			// are unboxed, so null or a boxed value of another type (for example a boxed long for
			// an int column) throws InvalidCastException or NullReferenceException when the
			// delegate runs.
			var setterValueExpression = this.DataType.IsClass
				? Expression.TypeAs(valueParameter, this.DataType)
				: Expression.Unbox(valueParameter, this.DataType);
			var setterExpression = this.BuildSetterExpression(rowExpression, setterValueExpression);
			var block = Expression.Block(setterExpression);

			return Expression.Lambda<Action<object, object>>(block, rowParameter, valueParameter).Compile();
		}

		/// <exception cref="InvalidCastException"> </exception>
		private void ThrowIfInvalidRowType(object row)
		{
			// The row must be exactly the declaring type or derive from it.
			if (row.GetType() != this.rowType && !row.GetType().IsSubclassOf(this.rowType))
			{
				throw new InvalidCastException(Brironix.ServiceModel.Resources.Strings.InvalidRowTypeForIceColumn);
			}
		}
	}
}
