/*
 * Emits IL that compares one named property of a left object (argument 0) with the same-named
 * property of a right object (argument 1), as one block inside a larger generated compare method.
 * ProcessPropertyPair reads the two property types, then picks a compare emitter (string comparer,
 * SequenceEqual or EqualityComparer<T>.Default) and optional per-side converters that bring both
 * values to one type. SimpleRun, CheckedRun or RunWithDelegates then emit the block through Run,
 * so ProcessPropertyPair must be called first. The emitted code jumps to an end-of-property label
 * when the values match or the property is skipped. Otherwise it falls into a difference block
 * that records Name in a list or passes it to a delegate, and may jump to the caller's return
 * label. The generated code shares the enclosing method's locals 0 (bool scratch) and 1 (set to 0
 * on a difference), and argument slots 2 to 4 plus the string-comparer slot.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Linq;
using System.Collections.Generic;

namespace Brironix.Data
{
	#region Emit Compare Helpers
	/// <summary>
	/// Holds the state for one property pair: lhs/rhs describe the two sides, baseType is the type
	/// both values are compared as, and EmitCompare is the strategy chosen for that type.
	/// </summary>
	internal class CompareEmit
	{
		public delegate void Converter(ILGenerator il);
		/// <summary>
		/// Receives the converters of the two sides; each one runs right after that side's value is
		/// loaded, so it must leave exactly one value of the compare type on the stack.
		/// </summary>
		public delegate void EqualityComparer(ILGenerator il,Converter lhConv=null,Converter rhConv=null);
		/// <summary>
		/// Defined fresh by each Run; reaching it means the property counts as equal or is skipped.
		/// </summary>
		private Label lblEndOfPropLabel;
		/// <summary>
		/// Marked directly after the compare code, so a failed equality test falls through into the
		/// difference block.
		/// </summary>
		private Label lblDifferenceFound;
		/// <summary>
		/// Argument slot of the string comparer passed to the generated method; it is used both for
		/// string equality and for the name lookups in CheckedRun.
		/// </summary>
		private readonly int _stringComparerParamNum;
		private Type equalityComparerType;
		private MethodInfo sequenceMethodInfo;
		private MethodInfo defaultEqulityCompMI;
		private MethodInfo equalsEqulityCompMI;
		private Type baseType;
		/// <summary>
		/// Stays null when no rule in someSpecialProcessing matches the two types; Run then emits a
		/// plain jump to the end label, so the property never reports a difference.
		/// </summary>
		private EqualityComparer EmitCompare;

		public CompareEmit(int stringComparerParamNum)
		{
			this._stringComparerParamNum = stringComparerParamNum;
		}
		#region accessor properties

		private class InputParam
		{
			public InputParam(PropertyInfo propertyInfo,MethodInfo accessor)
			{
				Type=propertyInfo.PropertyType;
                this.Accessor=accessor;
				IsValueType=Type.IsValueType;
				IsNullableValueType=TypeHelper.IsNullableValueType(Type);
				// Only reference types and Nullable<T> can hold no value, so only those get a real
				// null test in OperandIsNotNull.
				CheckForNull=!IsValueType || IsNullableValueType;
			}

			public MethodInfo Accessor {get;set;}
			public Type Type {get;set;}
			public bool CheckForNull {get;set;}
			public bool IsValueType {get;set;}
			public bool IsNullableValueType {get;set;}
			public LocalBuilder LocalVar {get;set;}
			public LocalBuilder CheckNotNull {get;set;}
			public Converter Converter {get;set;}
		}

		#region helper properties

		/// <summary>
		/// This getter and the three after it build their value from baseType on first use, so
		/// processSameTypes must have set baseType before the compare emitter reads them.
		/// </summary>
		private Type EqualityComparerType
		{
			get
			{
				if (equalityComparerType==null)
				{
					equalityComparerType=typeof(EqualityComparer<>).MakeGenericType(baseType);
				}
				return equalityComparerType;
			}
		}

		private MethodInfo SequenceMethodInfo
		{
			get
			{
				if (sequenceMethodInfo==null)
				{
					// Arrays are compared element by element with SequenceEqual closed over the
					// array's element type, e.g. byte for byte[].
					sequenceMethodInfo=ReflectionStore.SequenceEqualGeneric.MakeGenericMethod(baseType.GetElementType());
				}
				return sequenceMethodInfo;
			}
		}

		private MethodInfo DefaultEqulityCompMI
		{
			get
			{
				if (defaultEqulityCompMI==null)
				{
					defaultEqulityCompMI=EqualityComparerType.GetMethod("get_Default");
				}
				return defaultEqulityCompMI;
			}
		}

		private MethodInfo EqualsEqualityCompMI
		{
			get
			{
				if (equalsEqulityCompMI==null)
				{
					equalsEqulityCompMI=EqualityComparerType.GetMethod("Equals",new Type[] {baseType,baseType});
				}
				return equalsEqulityCompMI;
			}
		}
		#endregion
		#endregion
		public string Name {get;private set;}
		private InputParam lhs {get;set;}
		private InputParam rhs {get;set;}
		/// <summary>
		/// Must run before any of the Run methods, which read Name, lhs, rhs and EmitCompare.
		/// </summary>
		public void ProcessPropertyPair(PropertyPair pair)
		{
			Name=pair.Name;
			lhs=new InputParam(pair.FromProperty,pair.FromAccessor);
			rhs=new InputParam(pair.ToProperty,pair.ToAccessor);
			ProcessOper();
		}

		private void ProcessOper()
		{
			if (lhs.Type==rhs.Type) processSameTypes(lhs.Type);
			else processDifferentTypes();
		}


		private void processSameTypes(Type typeToCheck)
		{
			baseType=typeToCheck;
			// A non-null GetElementType marks an array type, which goes to CompareSequences; any
			// other type uses EqualityComparer<T>.Default.
			if (typeToCheck==typeof(string)) EmitCompare=CompareStrings;
			else if (typeToCheck.GetElementType()!=null) EmitCompare=CompareSequences;
			else EmitCompare=CompareObjects;
		}

		/// <summary>
		/// Keyed by an unordered type pair; Item1 is the side type that needs converting, Item2 is
		/// its converter and Item3 is the converter for the other side.
		/// </summary>
		static readonly Dictionary<ConversionKey,Tuple<Type,Converter,Converter>> ConversionMap=new Dictionary<ConversionKey,Tuple<Type,Converter,Converter>>();
		static CompareEmit()
		{
			ConversionMap.Add(new ConversionKey(typeof(string),typeof(Guid)),new Tuple<Type,Converter,Converter>(typeof(string),ConvertString2Guid,null));
			// Integer-to-byte[] pairs convert the number to its bytes and filter them, and the
			// byte[] side is filtered the same way, so SequenceEqual sees both arrays after
			// identical treatment.
			ConversionMap.Add(new ConversionKey(typeof(long),typeof(byte[])),new Tuple<Type,Converter,Converter>(typeof(long),ConvertInt642ByteArray,SelectNon0Bytes));
			ConversionMap.Add(new ConversionKey(typeof(int),typeof(byte[])),new Tuple<Type,Converter,Converter>(typeof(int),ConvertInt322ByteArray,SelectNon0Bytes));
			ConversionMap.Add(new ConversionKey(typeof(int),typeof(long)),new Tuple<Type,Converter,Converter>(typeof(int),ConvertInt32Int64,null));
		}
		private static void ConvertString2Guid(ILGenerator il)
		{
			il.EmitCall(OpCodes.Call,ReflectionStore.GuidParse,null);
		}
		private static void ConvertInt642ByteArray(ILGenerator il)
		{
			il.Emit(OpCodes.Call,ReflectionStore.BitConverterGetBytesForInt64);
			SelectNon0Bytes(il);
		}
		private static void ConvertInt322ByteArray(ILGenerator il)
		{
			il.Emit(OpCodes.Call,ReflectionStore.BitConverterGetBytesForInt32);
			SelectNon0Bytes(il);
		}
		private static void Convert2String(ILGenerator il)
		{
			il.Emit(OpCodes.Callvirt,ReflectionStore.ToStrMethod);
		}
		/// <summary>
		/// Applies the PredicateNon0BytesMi predicate through TakeNonEmptyBytesForByteArray, then
		/// materialises the result back into a byte[] via ToList and ToArray so it matches the
		/// array compare type.
		/// </summary>
		private static void SelectNon0Bytes(ILGenerator il)
		{
			il.Emit(OpCodes.Ldnull);
			il.Emit(OpCodes.Ldftn,ReflectionStore.PredicateNon0BytesMi);
			il.Emit(OpCodes.Newobj,ReflectionStore.PredicateNon0BytesFuncCtr);
			il.Emit(OpCodes.Call,ReflectionStore.TakeNonEmptyBytesForByteArray);
			il.Emit(OpCodes.Call,ReflectionStore.ToListForByteArray);
			il.Emit(OpCodes.Callvirt,ReflectionStore.ToArray);
		}
		private static void ConvertInt32Int64(ILGenerator il)
		{
			il.Emit(OpCodes.Conv_I8);
		}

		#region processDifferentTypes
		/// <summary>
		/// Because ConversionKey ignores order, one map entry serves both (int,long) and
		/// (long,int); the side whose type equals Item1 gets Item2.
		/// </summary>
		private void processDifferentTypes()
		{
			var key=new ConversionKey(lhs.Type,rhs.Type);
			Tuple<Type,Converter,Converter> val;
			ConversionMap.TryGetValue(key,out val);
			if (val!=null)
			{
                // Example (int,long): lhs is int, so lhs gets Conv_I8, rhs gets no converter, and
                // both are compared as long with EqualityComparer<long>.
                if (lhs.Type==val.Item1)
                {
                    lhs.Converter=val.Item2;
					rhs.Converter=val.Item3;
					processSameTypes(rhs.Type);
				}
				else
				{
					// Example (long,int): lhs is long, so the int on rhs gets Conv_I8, lhs gets
					// Item3 (null here), and the compare type is lhs's long.
					lhs.Converter=val.Item3;
					rhs.Converter=val.Item2;
					processSameTypes(lhs.Type);
				}
			}
            else  someSpecialProcessing(key);
		}

		private void someSpecialProcessing(ConversionKey key)
		{
			// Two enum types are compared with the comparer of the right-hand enum type, with no
			// converter on either side.
			if (key.Type1.IsEnum && key.Type2.IsEnum) processSameTypes(rhs.Type);
			else if (key.Type1==typeof(string))
			{
				// Value types must be boxed before the virtual ToString call; the result is
				// compared as strings using the string comparer argument.
				if (rhs.IsValueType)
                {
                    rhs.Converter=il=>
					{
						il.Emit(OpCodes.Box,rhs.Type);
						Convert2String(il);
					};
                }
                else rhs.Converter=Convert2String;
                processSameTypes(lhs.Type);
			}
			else if (key.Type2==typeof(string))
			{
				if (lhs.IsValueType)
                {
                    lhs.Converter=il=>
					{
						il.Emit(OpCodes.Box,lhs.Type);
						Convert2String(il);
					};
				}
				else lhs.Converter=Convert2String;
				processSameTypes(rhs.Type);
			}
			else if (lhs.IsNullableValueType && lhs.Type.GetGenericArguments()[0]==rhs.Type)
			{
				lhs.Converter=il=>getNullableValue(il,lhs,rhs.Type);
				processSameTypes(rhs.Type);
			}
			else if (rhs.IsNullableValueType && rhs.Type.GetGenericArguments()[0]==lhs.Type)
			{
				rhs.Converter=il=>getNullableValue(il,rhs,lhs.Type);
				processSameTypes(lhs.Type);
			}
		}

		/// <summary>
		/// The value already loaded by the compare emitter is popped and replaced by Value read
		/// through the local's address. CheckForNulls has already sent the not-null/no-value case
		/// to the difference block, so Value is only read when HasValue is true.
		/// </summary>
		private void getNullableValue(ILGenerator il,InputParam operToLoad,Type resultType)
		{
			LocalBuilder local0=il.DeclareLocal(resultType);
			il.Emit(OpCodes.Pop);
			il.Emit(OpCodes.Ldloca,operToLoad.LocalVar);
			var mi=operToLoad.Type.GetProperty("Value").GetGetMethod();
			il.Emit(OpCodes.Call,mi);
			il.Emit(OpCodes.Stloc,local0);
			il.Emit(OpCodes.Ldloc,local0);
		}
		#endregion
		#region Emit Comparisons

		private void CompareStrings(ILGenerator il,Converter conv1=null,Converter conv2=null)
		{
			// The comparer argument is pushed first, because it is the instance on which
			// StringCompareEquals is called virtually with the two strings.
			il.Emit(OpCodes.Ldarg_S,_stringComparerParamNum);
            il.Emit(OpCodes.Ldloc,lhs.LocalVar);
			if (conv1!=null) conv1(il);
            il.Emit(OpCodes.Ldloc,rhs.LocalVar);
			if (conv2!=null) conv2(il);
	        il.Emit(OpCodes.Callvirt,ReflectionStore.StringCompareEquals);
	        // The equality result goes through local 0; true jumps to the end label, false falls
	        // through to lblDifferenceFound.
	        il.Emit(OpCodes.Stloc_0);
	        il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Brtrue,lblEndOfPropLabel);
		}

		private void CompareSequences(ILGenerator il,Converter conv1=null,Converter conv2=null)
		{
			// Converted values are stored in new locals of the array type before the static
			// SequenceEqual<T> call takes them in left-right order.
			var clone2lhs=il.DeclareLocal(baseType);
			var clone2rhs=il.DeclareLocal(baseType);
            il.Emit(OpCodes.Ldloc,lhs.LocalVar);
			if (conv1!=null) conv1(il);
            il.Emit(OpCodes.Stloc,clone2lhs);
            il.Emit(OpCodes.Ldloc,rhs.LocalVar);
			if (conv2!=null) conv2(il);
            il.Emit(OpCodes.Stloc,clone2rhs);
            il.Emit(OpCodes.Ldloc,clone2lhs);
            il.Emit(OpCodes.Ldloc,clone2rhs);
            il.Emit(OpCodes.Call,SequenceMethodInfo);
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Brtrue,lblEndOfPropLabel);
        }

		private void CompareObjects(ILGenerator il,Converter conv1=null,Converter conv2=null)
		{
			// The Default getter pushes the comparer instance first; the two values follow as
			// arguments to its virtual Equals(T,T).
			il.EmitCall(OpCodes.Call,DefaultEqulityCompMI,null);
			il.Emit(OpCodes.Ldloc,lhs.LocalVar);
			if (conv1!=null) conv1(il);
			il.Emit(OpCodes.Ldloc,rhs.LocalVar);
			if (conv2!=null) conv2(il);
			il.EmitCall(OpCodes.Callvirt,EqualsEqualityCompMI,null);
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Ldloc_0);
			il.Emit(OpCodes.Brtrue,lblEndOfPropLabel);
		}
		/// <summary>
		/// Emitted order: table-column and DBNull guards, loading both property values into locals,
		/// null guards, the compare, then the difference block and the end label. Every guard and
		/// compare result either jumps past the difference block or falls into it.
		/// </summary>
		public void Run(ILGenerator il,BufferCompareDelegateCreator.InstanceTypeMI miLeft,BufferCompareDelegateCreator.InstanceTypeMI miRight,Label lblReturn,Action<ILGenerator,Label> diffAction)
		{
			lblEndOfPropLabel=il.DefineLabel();
			lblDifferenceFound=il.DefineLabel();
            lhs.LocalVar=il.DeclareLocal(lhs.Accessor.ReturnType);
			rhs.LocalVar=il.DeclareLocal(rhs.Accessor.ReturnType);
			lhs.CheckNotNull=il.DeclareLocal(typeof(bool));
			rhs.CheckNotNull=il.DeclareLocal(typeof(bool));

			// These checks run before the property values are read, so a missing column or DBNull
			// field skips or flags the property without calling the accessor.
			CheckForDBNulls(il,miLeft,miRight);
			// Each side loads through its own LoadAction; the left one passes miLeft.Variable and
			// arg 0.
			miLeft.LoadAction(il,miLeft.Variable,OpCodes.Ldarg_0);
            il.Emit(OpCodes.Callvirt,lhs.Accessor);
            il.Emit(OpCodes.Stloc,lhs.LocalVar);
			miRight.LoadAction(il,miRight.Variable,OpCodes.Ldarg_1);
            il.Emit(OpCodes.Callvirt,rhs.Accessor);
            il.Emit(OpCodes.Stloc,rhs.LocalVar);
			// Overwrites the CheckNotNull flags set by CheckForDBNulls, which are reused as
			// scratch here.
			CheckForNulls(il);
			if (EmitCompare!=null) EmitCompare(il,lhs.Converter,rhs.Converter);
			else
			{
				// Without a compare emitter, the property is treated as equal.
				il.Emit(OpCodes.Nop);
				il.Emit(OpCodes.Br,lblEndOfPropLabel);
			}
			il.MarkLabel(lblDifferenceFound);
			// Receives lblReturn so the difference action can leave the whole generated method
			// instead of continuing with the next property.
			diffAction(il,lblReturn);
			il.MarkLabel(lblEndOfPropLabel);
		}
		/// <summary>
		/// Sets oper.CheckNotNull: the constant 1 for plain value types, (value == null) == 0 for
		/// references, and HasValue for Nullable&lt;T&gt;.
		/// </summary>
		private void OperandIsNotNull(ILGenerator il,InputParam oper)
		{
			if (!oper.CheckForNull)
			{
				il.Emit(OpCodes.Ldc_I4_1);
				il.Emit(OpCodes.Stloc,oper.CheckNotNull);
				return;
			}
			if (!oper.IsNullableValueType)
			{
				il.Emit(OpCodes.Ldloc,oper.LocalVar);
				il.Emit(OpCodes.Ldnull);
				il.Emit(OpCodes.Ceq);
				il.Emit(OpCodes.Ldc_I4_0);
				il.Emit(OpCodes.Ceq);
				il.Emit(OpCodes.Stloc,oper.CheckNotNull);
				return;
			}
			// HasValue is an instance call on a struct, so it needs the local's address rather
			// than its value.
			il.Emit(OpCodes.Ldloca,oper.LocalVar);
			var mi=oper.Type.GetProperty("HasValue").GetGetMethod();
			il.Emit(OpCodes.Call,mi);
			il.Emit(OpCodes.Stloc,oper.CheckNotNull);
		}
		/// <summary>
		/// Different null states (one side set, one empty) count as a difference. When both states
		/// are equal and lhs is empty, both are empty and the property counts as equal. Only when
		/// both are set does control reach the compare.
		/// </summary>
		private void CheckForNulls(ILGenerator il)
		{
			OperandIsNotNull(il,lhs);
			OperandIsNotNull(il,rhs);
			il.Emit(OpCodes.Ldloc,lhs.CheckNotNull);
			il.Emit(OpCodes.Ldloc,rhs.CheckNotNull);
			il.Emit(OpCodes.Ceq);
			il.Emit(OpCodes.Brfalse,lblDifferenceFound);
			il.Emit(OpCodes.Ldloc,lhs.CheckNotNull);
			il.Emit(OpCodes.Ldc_I4_1);
			il.Emit(OpCodes.Ceq);
			il.Emit(OpCodes.Brfalse,lblEndOfPropLabel);
		}

		/// <summary>
		/// Without an IsNull method on the side type, the side is taken as not null. Otherwise the
		/// flag is the negation of miIsNull(Name) on that argument.
		/// </summary>
		private void OperandIsNotDBNull(ILGenerator il,InputParam oper,OpCode Ldarg,BufferCompareDelegateCreator.InstanceTypeMI miType)
		{
			if (miType.miIsNull==null)
			{
				il.Emit(OpCodes.Ldc_I4_1);
				il.Emit(OpCodes.Stloc,oper.CheckNotNull);
				return;
			}
			miType.LoadAction(il,miType.Variable,Ldarg);
			il.Emit(OpCodes.Ldstr,Name);
			il.EmitCall(OpCodes.Callvirt,miType.miIsNull,null);
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Ceq);
			il.Emit(OpCodes.Stloc,oper.CheckNotNull);
		}
		/// <summary>
		/// Leaves a bool on the stack: whether the side's Table.Columns contains a column called
		/// Name.
		/// </summary>
		private void checkTableColumn(ILGenerator il,OpCode Ldarg,BufferCompareDelegateCreator.InstanceTypeMI miType)
		{
			miType.LoadAction(il,miType.Variable,Ldarg);
			il.Emit(OpCodes.Callvirt,miType.miGetTable);
			il.Emit(OpCodes.Callvirt,miType.miGetColumns);
			il.Emit(OpCodes.Ldstr,Name);
			il.EmitCall(OpCodes.Callvirt,miType.miContains,null);
		}
		private void CheckForDBNulls(ILGenerator il,BufferCompareDelegateCreator.InstanceTypeMI miLeft,BufferCompareDelegateCreator.InstanceTypeMI miRight)
		{
			// A side backed by a table that lacks this column skips the property entirely instead
			// of reporting a difference.
			if (miLeft.miGetTable!=null)
			{
				checkTableColumn(il,OpCodes.Ldarg_0,miLeft);
				il.Emit(OpCodes.Ldc_I4_1);
				il.Emit(OpCodes.Ceq);
				il.Emit(OpCodes.Brfalse,lblEndOfPropLabel);
			}
			if (miRight.miGetTable!=null)
			{
				checkTableColumn(il,OpCodes.Ldarg_1,miRight);
				il.Emit(OpCodes.Ldc_I4_1);
				il.Emit(OpCodes.Ceq);
				il.Emit(OpCodes.Brfalse,lblEndOfPropLabel);
			}
			// The same equal-state rule as CheckForNulls, applied to DBNull: one DBNull side is a
			// difference, both DBNull means equal.
			OperandIsNotDBNull(il,lhs,OpCodes.Ldarg_0,miLeft);
			OperandIsNotDBNull(il,rhs,OpCodes.Ldarg_1,miRight);
			il.Emit(OpCodes.Ldloc,lhs.CheckNotNull);
			il.Emit(OpCodes.Ldloc,rhs.CheckNotNull);
			il.Emit(OpCodes.Ceq);
			il.Emit(OpCodes.Brfalse,lblDifferenceFound);
			il.Emit(OpCodes.Ldloc,lhs.CheckNotNull);
			il.Emit(OpCodes.Ldc_I4_1);
			il.Emit(OpCodes.Ceq);
			il.Emit(OpCodes.Brfalse,lblEndOfPropLabel);
		}
		/// <summary>
		/// Sets local 1 to 0 for the difference. If the list argument 4 is null, it jumps to
		/// lblReturn and stops at the first difference; otherwise it appends Name and continues
		/// with the next property.
		/// </summary>
		private void RegisterDifferenceInList(ILGenerator il,Label lblReturn)
		{
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Stloc_1);
			il.Emit(OpCodes.Ldarg_S,(byte)4);
			il.Emit(OpCodes.Ldnull);
			il.Emit(OpCodes.Ceq);
			il.Emit(OpCodes.Stloc_0);
			il.Emit(OpCodes.Ldloc_0);
			il.Emit(OpCodes.Brtrue,lblReturn);
			il.Emit(OpCodes.Ldarg_S,(byte)4);
			il.Emit(OpCodes.Ldstr,Name);
			il.Emit(OpCodes.Callvirt,ReflectionStore.AddToDiffListOfStringMethod);
			il.Emit(OpCodes.Nop);
			il.Emit(OpCodes.Br,lblEndOfPropLabel);
		}
		public void SimpleRun(ILGenerator il,BufferCompareDelegateCreator.InstanceTypeMI miLeft,BufferCompareDelegateCreator.InstanceTypeMI miRight,Label lblReturn) 
		{
			Run(il,miLeft,miRight,lblReturn,RegisterDifferenceInList);
		}
		/// <summary>
		/// Argument 2 acts as an include list and argument 3 as an exclude list, both looked up
		/// with the string comparer. Example: when argument 2 is non-null and lacks Name, local 0
		/// stays 0 and the property is skipped whatever argument 3 holds.
		/// </summary>
		public void CheckedRun(ILGenerator il,BufferCompareDelegateCreator.InstanceTypeMI miLeft,BufferCompareDelegateCreator.InstanceTypeMI miRight,Label lblReturn)
		{
			var lblTblCheck=il.DefineLabel(); 
			var lblStartTblCheck=il.DefineLabel(); 
			var lblRunEqu=il.DefineLabel(); 
			var lblNo=il.DefineLabel();
			var lblEnd=il.DefineLabel();
			// Local 0 starts as 1, meaning compare this property; the lookups below may clear it.
			il.Emit(OpCodes.Ldc_I4_1);
			il.Emit(OpCodes.Stloc_0);
			il.Emit(OpCodes.Ldarg_2);
			il.Emit(OpCodes.Brfalse_S,lblTblCheck);
			il.Emit(OpCodes.Ldarg_2);
			il.Emit(OpCodes.Ldstr,Name);
			il.Emit(OpCodes.Ldarg_S,_stringComparerParamNum);
			il.Emit(OpCodes.Call,ReflectionStore.ListOfStringContainsMethod);
			il.Emit(OpCodes.Stloc_0);
			il.Emit(OpCodes.Ldloc_0);
			il.Emit(OpCodes.Brfalse,lblTblCheck);
			il.Emit(OpCodes.Br_S,lblStartTblCheck);
			// Only reached with local 0 still 1 when argument 2 is null. A non-null argument 3
			// that contains Name clears it.
			il.MarkLabel(lblTblCheck);
			il.Emit(OpCodes.Ldarg_3);
			il.Emit(OpCodes.Brfalse_S,lblStartTblCheck);
			il.Emit(OpCodes.Ldarg_3);   // ignore
			il.Emit(OpCodes.Ldstr,Name);
			il.Emit(OpCodes.Ldarg_S,_stringComparerParamNum);
			il.Emit(OpCodes.Call,ReflectionStore.ListOfStringContainsMethod);
			il.Emit(OpCodes.Brfalse,lblStartTblCheck);
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Stloc_0);

			// Local 0 decides between emitting the property compare and jumping to lblEnd.
			il.MarkLabel(lblStartTblCheck);
			il.Emit(OpCodes.Ldloc_0);
			il.Emit(OpCodes.Brfalse,lblNo);
			il.Emit(OpCodes.Br_S,lblRunEqu);
			il.MarkLabel(lblNo);
			il.Emit(OpCodes.Br,lblEnd);

			il.MarkLabel(lblRunEqu);
			Run(il,miLeft,miRight,lblReturn,RegisterDifferenceInList);

			il.MarkLabel(lblEnd);
		}
		/// <summary>
		/// A non-null argument 2 is called through FieldNamePredicate with Name, and a false result
		/// skips the property; a null argument 2 compares every property.
		/// </summary>
		public void RunWithDelegates(ILGenerator il,BufferCompareDelegateCreator.InstanceTypeMI miLeft,BufferCompareDelegateCreator.InstanceTypeMI miRight,Label lblReturn)
		{
			var lblRunEqu=il.DefineLabel();
			var lblEnd=il.DefineLabel();
			il.Emit(OpCodes.Ldarg_2);
			il.Emit(OpCodes.Brfalse_S,lblRunEqu);
			il.Emit(OpCodes.Ldarg_2);
			il.Emit(OpCodes.Ldstr,Name);
			il.Emit(OpCodes.Call,ReflectionStore.FieldNamePredicate);
			il.Emit(OpCodes.Brfalse,lblEnd);
			il.MarkLabel(lblRunEqu);
			Run(il,miLeft,miRight,lblReturn,RegisterDifferenceByDelegate);
			il.MarkLabel(lblEnd);
		}
		/// <summary>
		/// Passes Name and the two raw values, boxed when they are value types, to the delegate in
		/// argument 3. A true result jumps to lblReturn and a false one continues with the next
		/// property; a null delegate returns at once.
		/// </summary>
		private void RegisterDifferenceByDelegate(ILGenerator il,Label lblReturn)
		{
			il.Emit(OpCodes.Ldc_I4_0);
			il.Emit(OpCodes.Stloc_1);
			il.Emit(OpCodes.Ldarg_3);
			il.Emit(OpCodes.Brfalse,lblReturn);
			il.Emit(OpCodes.Ldarg_3);
			il.Emit(OpCodes.Ldstr,Name);
			il.Emit(OpCodes.Ldloc,lhs.LocalVar);
			if (lhs.IsValueType) il.Emit(OpCodes.Box,lhs.Type);
			il.Emit(OpCodes.Ldloc,rhs.LocalVar);
			if (rhs.IsValueType) il.Emit(OpCodes.Box,rhs.Type);
			il.Emit(OpCodes.Callvirt,ReflectionStore.RegisterDiffFunction);
			il.Emit(OpCodes.Brfalse,lblEndOfPropLabel);
			il.Emit(OpCodes.Br,lblReturn);
		}
		#endregion
    /// <summary>
    /// An unordered pair of types: Equals accepts both orders, and the XOR hash is symmetric, so
    /// (A,B) and (B,A) land in the same bucket and match.
    /// </summary>
    private struct ConversionKey
	{
            private readonly Type type1;
            private readonly Type type2;
		public Type Type1 {get {return type1;}}
		public Type Type2 {get {return type2;}}
		public ConversionKey(Type ltype,Type rtype)
		{
			this.type1=ltype;
			this.type2=rtype;
		}
		#region Equals and GetHashCode implementation
		public override bool Equals(object obj)
		{
			if (!(obj is ConversionKey)) return false;
            ConversionKey other=(ConversionKey)obj;
			return(other.type1==type1 && other.type2==type2) || (other.type1==type2 && other.type2==type1);
		}
		public override int GetHashCode()
		{
		// A pair of identical types hashes to 0, since x ^ x is 0.
		return type1.GetHashCode() ^ type2.GetHashCode();
		}
		#endregion
		}
	}
	#endregion
}
