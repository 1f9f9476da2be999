using System;
using Brironix.ServiceModel.Resources;
using Ice;

namespace Brironix.Data
{
	/// <summary>
	/// Some code related extensions for the old-style Row classes used in BOs
	/// </summary>
	public static class IRowExtensions
	{
		/// <summary>
		/// returns the value of the specified field performing the appropriate checks. 
		/// This version is useful for non-standard use-defined columnss. This version throws an exceptaion if a column is null.
		/// </summary>
		/// <param name="row">the row to load from</param>
		/// <param name="fieldName">The name of the UD field</param>
		/// <param name="throwIfNull">Controls if an exception is thrown when the value is null</param>
		/// <returns>the contents of the UD field</returns>
		public static object UDField(this IRow row, string fieldName, bool throwIfNull = true)
		{
			// Null and DBNull are treated the same way.
			object value = row[fieldName];

			if (value == null || value == DBNull.Value)
			{
				if (throwIfNull)
				{
					// The type name with a trailing "Row" removed is used in the error message.
					// For example, "OrderRow" becomes "Order".
					string name = row.GetType().Name;

					if (name.EndsWith("Row", StringComparison.Ordinal))
						name = name.Substring(0, name.Length - "Row".Length);

					throw new InvalidOperationException(Strings.UDFieldContainsNull(fieldName, name));
				}

				return null;
			}

			return value;
		}

		/// <summary>
		/// returns the value of the specified field performing the appropriate checks. 
		/// This version is useful for non-standard use-defined columns and throws an exceptaion if a field is null and type `T` is not nullable.
		/// </summary>
		/// <typeparam name="T">the type to cast to</typeparam>
		/// <param name="row">the row to load from</param>
		/// <param name="fieldName">The name of the UD field</param>
		/// <param name="throwIfNull">Controls if an exception is thrown when the value is null</param>
		/// <returns>the contents of the UD field</returns>
		public static T UDField<T>(this IRow row, string fieldName, bool throwIfNull = true)
		{
			object value = row[fieldName];

			if (value == null || value == DBNull.Value)
			{
				if (throwIfNull)
				{
					Type type = typeof(T);

					// Only non-nullable value types throw. Reference and Nullable<T> types return
					// default, which is null, even when throwIfNull is true.
					if (type.IsPrimitive || (type.IsValueType && Nullable.GetUnderlyingType(type) == null))
					{
						string name = row.GetType().Name;

						if (name.EndsWith("Row", StringComparison.Ordinal))
							name = name.Substring(0, name.Length - "Row".Length);

						throw new InvalidOperationException(Strings.UDFieldContainsNull(fieldName, name));
					}
				}

				return default;
			}

			// This is a direct unboxing cast, so the stored value must already be exactly T. For
			// example, an int value read as long throws InvalidCastException.
			return (T) value;
		}

		/// <summary>
		/// sets the contents of the field to the specified value
		/// </summary>
		/// <param name="row">the row to set the value on</param>
		/// <param name="fieldName">The name of the UD field</param>
		/// <param name="value">the value to set</param>
		/// <returns>the value that was passed into the function</returns>
		public static T SetUDField<T>(this IRow row, string fieldName, T value)
		{
			row[fieldName] = value;
			return value;
		}
	}
}
