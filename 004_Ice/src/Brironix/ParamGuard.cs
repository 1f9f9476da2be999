using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Brironix.ServiceModel.Resources;

namespace Brironix
{
	/// <summary> Parameter guard </summary>
	public static class ParamGuard
	{
		/// <summary> Validates that parameter is not null </summary>
		/// <typeparam name="T"> Type of any instance </typeparam>
		/// <param name="parameter"> Parameter to check for null </param>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentNullException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void NotNull<T>(T parameter, string parameterName)
		{
			// For value types this comparison is always false, so only references and nullable
			// values can fail the check.
			if (parameter == null)
			{ throw new ArgumentNullException(parameterName); }
		}

		/// <summary> Validates that string parameter is not null or empty </summary>
		/// <param name="parameter"> Parameter to check for empty </param>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Specified(string parameter, string parameterName)
		{
			// Whitespace-only strings pass; only null and "" are rejected.
			if (string.IsNullOrEmpty(parameter))
			{ throw new ArgumentException(Strings.ParamGuardEmptyParameter, parameterName); }
		}

		/// <summary> Validates that a guid is not empty </summary>
		/// <param name="parameter"> Parameter to check for empty </param>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Specified(Guid parameter, string parameterName)
		{
			// Used to reject the unset identifier, which every lookup above returns for a miss.
			if (parameter == Guid.Empty)
			{ throw new ArgumentException(Strings.ParamGuardEmptyParameter, parameterName); }
		}

		/// <summary> Validate that value is not negative </summary>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void NotNegative(short parameter, string parameterName)
		{
			// Zero is accepted; only values below zero throw, with the value attached to the
			// exception.
			if (parameter < 0)
			{ throw new ArgumentOutOfRangeException(parameterName, parameter, Strings.ParamGuardNegativeValue); }
		}

		/// <summary> Validate that value is not negative </summary>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void NotNegative(int parameter, string parameterName)
		{
			if (parameter < 0)
			{ throw new ArgumentOutOfRangeException(parameterName, parameter, Strings.ParamGuardNegativeValue); }
		}

		/// <summary> Validate that value is not negative </summary>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void NotNegative(long parameter, string parameterName)
		{
			if (parameter < 0)
			{ throw new ArgumentOutOfRangeException(parameterName, parameter, Strings.ParamGuardNegativeValue); }
		}

		/// <summary> Validates that parameter is not an empty list </summary>
		/// <typeparam name="T"> Type of any instance </typeparam>
		/// <param name="parameter"> Parameter to check for empty </param>
		/// <param name="parameterName"> Name of the parameter to check </param>
		/// <exception cref="ArgumentException"></exception>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void NotEmpty<T>(IReadOnlyCollection<T> parameter, string parameterName)
		{
			// Throws NullReferenceException rather than ArgumentException when the collection
			// itself is null; combine with NotNull if null is possible.
			if (parameter.Count == 0)
			{
				throw new ArgumentException(Strings.ParamGuardEmptyList, parameterName);
			}
		}
	}
}
