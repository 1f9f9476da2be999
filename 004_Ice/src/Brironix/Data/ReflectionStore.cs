/*
 * Looks up MethodInfo and ConstructorInfo handles for LINQ, List, BitConverter, Guid,
 * StringComparer and delegate Invoke members, once, in the static constructor, and keeps them in
 * public static fields for reuse. PropertyPair groups a name with a property and an accessor on
 * each of two sides.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Brironix.Data
{
	internal class PropertyPair
	{
		public string Name { get; set; }

		public PropertyInfo FromProperty { get; set; }

		public PropertyInfo ToProperty { get; set; }

		public MethodInfo FromAccessor { get; set; }

		public MethodInfo ToAccessor { get; set; }
	}

	internal static class ReflectionStore
	{
		public static MethodInfo ListOfStringContainsMethod;
		public static MethodInfo AddToDiffListOfStringMethod;
		public static MethodInfo SequenceEqualGeneric;
		public static MethodInfo BitConverterGetBytesForInt32;
		public static MethodInfo BitConverterGetBytesForInt64;
		public static MethodInfo ToStrMethod;
		public static MethodInfo GuidParse;
		public static MethodInfo EqualityCompDef;
		public static MethodInfo StringCompareEquals;

		public static MethodInfo TakeNonEmptyBytesForByteArray;
		public static MethodInfo PredicateNon0BytesMi;
		public static ConstructorInfo PredicateNon0BytesFuncCtr;
		public static MethodInfo ToListForByteArray;
		public static MethodInfo ToArray;

		public static MethodInfo FieldNamePredicate;

		public static MethodInfo RegisterDiffFunction;

		static ReflectionStore()
		{
			MethodInfo[] linqMethods = typeof(Enumerable).GetMethods(BindingFlags.Public | BindingFlags.Static);

			// The three-parameter Contains is the overload that takes an IEqualityComparer, closed
			// here over string; if no match were found, MakeGenericMethod on the null result would
			// throw.
			ListOfStringContainsMethod = linqMethods.FirstOrDefault(mi => mi.Name == "Contains" && mi.GetParameters().Count() == 3 && mi.GetGenericArguments().Count() == 1).MakeGenericMethod(typeof(string));
			AddToDiffListOfStringMethod = typeof(System.Collections.Generic.List<string>).GetMethod("Add");
			// Left open generic, so callers must close it with MakeGenericMethod before invoking
			// it.
			SequenceEqualGeneric = linqMethods.FirstOrDefault(mi => mi.Name == "SequenceEqual" && mi.GetParameters().Count() == 2 && mi.GetGenericArguments().Count() == 1);

			// Selects StringComparer.Equals(string, string) rather than the object overload.
			StringCompareEquals = typeof(System.StringComparer).GetMethod("Equals", new[] { typeof(string), typeof(string)});
			ToStrMethod = typeof(object).GetMethod("ToString");
			GuidParse = typeof(System.Guid).GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);

			BitConverterGetBytesForInt32 = typeof(System.BitConverter).GetMethod("GetBytes", new[] { typeof(Int32) });
			BitConverterGetBytesForInt64 = typeof(System.BitConverter).GetMethod("GetBytes", new[] { typeof(Int64) });

			TakeNonEmptyBytesForByteArray = linqMethods.FirstOrDefault(mi => mi.Name == "TakeWhile").MakeGenericMethod(typeof(byte));
			// It is found by name with NonPublic flags because PredicateNon0Bytes is private.
			PredicateNon0BytesMi = typeof(ReflectionStore).GetMethod("PredicateNon0Bytes", BindingFlags.NonPublic | BindingFlags.Static);
			// The Func<byte, bool>(object, IntPtr) constructor, together with the method above,
			// lets a delegate be built from a method pointer.
			PredicateNon0BytesFuncCtr = typeof(Func<byte, bool>).GetConstructor(new[] { typeof(object), typeof(System.IntPtr) });
			ToListForByteArray = linqMethods.FirstOrDefault(mi => mi.Name == "ToList").MakeGenericMethod(typeof(byte));
			ToArray = typeof(System.Collections.Generic.List<byte>).GetMethod("ToArray");

			FieldNamePredicate = typeof(Predicate<string>).GetMethod("Invoke");

			// Invoke on a delegate type is the method that calls an instance of that delegate.
			RegisterDiffFunction = typeof(Func<string, object, object, bool>).GetMethod("Invoke");
		}

		/// <summary>
		/// Used as a TakeWhile predicate, it stops at the first zero byte: {1, 2, 0, 3} yields {1,
		/// 2}.
		/// </summary>
		private static bool PredicateNon0Bytes(byte b)
		{
			return b != 0;
		}
	}
}
