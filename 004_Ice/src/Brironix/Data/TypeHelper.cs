using System;

namespace Brironix.Data
{
	/// <summary>
	/// A class to help with determining types and names of types  
	/// </summary>
	public static class TypeHelper
	{
		/// <summary>
		/// A function to get a type name from a type.  It returns a string with the type name and if the type is a Nullable type, the string also includes ?.
		/// </summary>
		/// <param name="type">The specific type that you want a string for.</param>
		/// <returns>Returns the type name.</returns>
		public static string FormatTypeName(Type type)
		{
			// For example, typeof(int?) gives "Nullable<Int32>". The ? mentioned in the summary is
			// not produced.
			if (IsNullableValueType(type))
				return "Nullable<" + Nullable.GetUnderlyingType(type).Name + ">";

			return type.Name;
		}

		/// <summary>
		/// Gets the underling type of the nullable type.
		/// </summary>
		/// <param name="nullableType">a Nullable Value Type</param>
		/// <returns>
		/// The type of the Nullable type or null if the type is not a nullable type.
		/// </returns>
		public static Type GetTypeFromNullableType(Type nullableType)
		{
			// Returns null for reference types and non-nullable value types. Throws for a null
			// argument.
			return IsNullableValueType(nullableType) ? nullableType.GetGenericArguments()[0] : null;
		}

		/// <summary>
		/// Indicates if the type type is a nullable value type.
		/// </summary>
		/// <param name="type">Type to check</param>
		/// <returns>Returns true if the type is a nullable value type.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="type"/> is <see langword="null"/>.</exception>
		public static bool IsNullableValueType(Type type)
		{
			if (type is null)
				throw new ArgumentNullException(nameof(type));

			return type.IsValueType && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}
	}
}
