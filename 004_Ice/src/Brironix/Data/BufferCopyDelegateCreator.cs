/*
 * Compiles expression-tree delegates that copy column values from one row object into another. A
 * private instance holds the parameter and typed-variable expressions for one source/target type
 * pair. The static entry points create that instance, build a block body and compile it. The body
 * casts the row parameters to typed locals, then runs one guarded assignment per matching column,
 * then a trailing step: DynamicColumnValues.CopyExceptFor for the general delegate, or
 * ExtendedDataCopier.CopyColumns for the client copy. Each column assignment runs only when the
 * shouldProcessColumn callback returns true for the source column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Ice;
using Brironix.ServiceModel;

namespace Brironix.Data
{
	/// <summary>
	/// Builds delegates to copy data from one row to another.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class BufferCopyDelegateCreator
	{
		private readonly Type sourceType;
		private readonly Type targetType;
		/// <summary>
		/// Callback parameter shared by every column guard; in the general delegate it is also
		/// passed on to CopyExceptFor.
		/// </summary>
		private readonly ParameterExpression shouldProcessColumnParameter;

		/// <summary>
		/// Set only when the constructor gets createClientCopyDelegate = true and stays null
		/// otherwise, so BuildExpressionsForExtendedDataCopier must only be used on an instance
		/// built that way.
		/// </summary>
		private readonly ParameterExpression extendedDataCopierParameter;

		/// <summary>
		/// Typed as object for the general delegate, or as DataRow and IceRow for the client copy;
		/// the lambda signature must match whichever was chosen.
		/// </summary>
		private readonly ParameterExpression sourceRowParameter;
		private readonly ParameterExpression targetRowParameter;

		/// <summary>
		/// Locals declared by the block in BuildBody and assigned first by
		/// BuildInitializeExpressions; every column getter and setter reads or writes through them,
		/// never through the raw parameters.
		/// </summary>
		private readonly ParameterExpression typedSourceRowVariable;
		private readonly ParameterExpression typedTargetRowVariable;

		/// <summary>
		/// createClientCopyDelegate only decides the parameter types; the typed locals and the
		/// callback parameter are the same in both modes.
		/// </summary>
		private BufferCopyDelegateCreator(Type sourceType, Type targetType, bool createClientCopyDelegate)
		{
			this.sourceType = sourceType;
			this.targetType = targetType;

			typedSourceRowVariable = Expression.Variable(sourceType, "typedSourceRow");
			typedTargetRowVariable = Expression.Variable(targetType, "typedTargetRow");

			shouldProcessColumnParameter = Expression.Parameter(typeof(Func<string, bool>), "shouldProcessColumn");

			if (!createClientCopyDelegate)
			{
				sourceRowParameter = Expression.Parameter(typeof(object), "sourceRow");
				targetRowParameter = Expression.Parameter(typeof(object), "targetRow");
				return;
			}

			sourceRowParameter = Expression.Parameter(typeof(DataRow), "sourceRow");
			targetRowParameter = Expression.Parameter(typeof(IceRow), "targetRow");
			extendedDataCopierParameter = Expression.Parameter(typeof(ExtendedDataCopier), "extendedDataCopier");
		}

		/// <summary>
		/// Reads each type's column set through IceColumnCollection.GetColumns, then uses the
		/// overload that takes explicit collections.
		/// </summary>
		public static Action<object, object, Func<string, bool>> GenerateDelegate(Type sourceType, Type targetType)
		{
			var sourceColumns = IceColumnCollection.GetColumns(sourceType);
			var targetColumns = IceColumnCollection.GetColumns(targetType);

			return GenerateDelegate(sourceType, targetType, sourceColumns, targetColumns);
		}

		public static Action<object, object, Func<string, bool>> GenerateDelegate(Type sourceType, Type targetType, IceColumnCollection sourceColumns, IceColumnCollection targetColumns)
		{
			var bufferCopyDelegateCreator = new BufferCopyDelegateCreator(sourceType, targetType, false);

			// The dynamic-value copy is appended after the typed column copies and gets the same
			// callback, so one filter governs both.
			var copyDynValuesExpression = bufferCopyDelegateCreator.BuildExpressionsForCopyDynamicColumnValues(bufferCopyDelegateCreator.shouldProcessColumnParameter);

			var body = bufferCopyDelegateCreator.BuildBody(
				sourceColumns,
				targetColumns,
				copyDynValuesExpression);

			// For source type Foo and target type Bar this yields "CopyFooToBar"; any dots are
			// turned into underscores.
			var lambdaName = $"Copy{sourceType.Name}To{targetType.Name}".Replace('.', '_');

			// Parameter order must match Action<object, object, Func<string, bool>>: source row,
			// target row, callback.
			var lambda = Expression.Lambda<Action<object, object, Func<string, bool>>>(body, lambdaName,
				new[] { bufferCopyDelegateCreator.sourceRowParameter, bufferCopyDelegateCreator.targetRowParameter, bufferCopyDelegateCreator.shouldProcessColumnParameter });

			// Each call builds and compiles a new delegate; nothing here keeps it.
			return lambda.Compile();
		}

		private BlockExpression BuildBody(IceColumnCollection sourceColumns, IceColumnCollection targetColumns,
			IEnumerable<Expression> copyDynValuesExpression)
		{
			var initializeExpressions = BuildInitializeExpressions();

			var copyColumnsExpressions = BuildExpressionsForCopyColumns(sourceColumns, targetColumns);

			// Steps run in this order: casts into the typed locals, then column copies, then the
			// trailing step. The block is typed void, so the result of the last expression is
			// discarded.
			return Expression.Block(
				typeof(void),
				new[] { typedSourceRowVariable, typedTargetRowVariable },
				initializeExpressions.Concat(copyColumnsExpressions).Concat(copyDynValuesExpression));
		}

		internal static Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>> GenerateDelegateForClientCopy(Type sourceType, Type targetType)
		{
			var sourceColumns = IceColumnCollection.GetColumns(sourceType);
			var targetColumns = IceColumnCollection.GetColumns(targetType);

			return GenerateClientCopyDelegate(sourceType, targetType, sourceColumns, targetColumns);
		}

		internal static Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>> GenerateClientCopyDelegate(Type sourceType, Type targetType, IceColumnCollection sourceColumns, IceColumnCollection targetColumns)
		{
			var bufferCopyDelegateCreator = new BufferCopyDelegateCreator(sourceType, targetType, true);

			var copyDynValuesExpression = bufferCopyDelegateCreator.BuildExpressionsForExtendedDataCopier();

			var body = bufferCopyDelegateCreator.BuildBody(
				sourceColumns,
				targetColumns,
				copyDynValuesExpression);

			// Only the target type name goes into the name, because the source is always a DataRow
			// here.
			var lambdaName = $"CopyDataRowTo{targetType.Name}".Replace('.', '_');

			// Four parameters in the order of the Action type: DataRow, IceRow,
			// ExtendedDataCopier, callback.
			var lambda = Expression.Lambda<Action<DataRow, IceRow, ExtendedDataCopier, Func<string, bool>>>(body, lambdaName,
				new[] { bufferCopyDelegateCreator.sourceRowParameter, bufferCopyDelegateCreator.targetRowParameter, 
				bufferCopyDelegateCreator.extendedDataCopierParameter, bufferCopyDelegateCreator.shouldProcessColumnParameter });

			return lambda.Compile();
		}

		/// <summary>
		/// Picks a conversion from the source expression's CLR type. Identical types pass through
		/// unchanged. Special pairs are Guid to string, string to Guid, int or long to byte[], and
		/// byte[] to int, long or long?. Every other pair goes through ConvertChecked.
		/// </summary>
		private static Expression BuildValueToAssign(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			if (valueExpression.Type == targetType)
				return valueExpression;

			if (valueExpression.Type == typeof(Guid))
				return BuildValueToAssignFromGuid(valueExpression, targetType, exceptionBuilder);

			if (valueExpression.Type == typeof(string))
				return BuildValueToAssignFromString(valueExpression, targetType, exceptionBuilder);

			if (valueExpression.Type == typeof(int))
				return BuildValueToAssignFromInt(valueExpression, targetType, exceptionBuilder);

			if (valueExpression.Type == typeof(long))
				return BuildValueToAssignFromLong(valueExpression, targetType, exceptionBuilder);

			if (valueExpression.Type == typeof(byte[]))
				return BuildValueToAssignFromByteArray(valueExpression, targetType, exceptionBuilder);

			return BuildValueToAssignUsingCheckedConvert(valueExpression, targetType, exceptionBuilder);
		}

		private static Expression BuildValueToAssignFromByteArray(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			// The bytes are reversed before BitConverter reads them. Example: {0,0,1,2} becomes
			// {2,1,0,0}, which a little-endian host reads as 258, so the array is taken as
			// big-endian there.
			if (targetType == typeof(int))
			{
				var byteReverseCall = Expression.Call(typeof(BufferCopyDelegateCreator), "ByteReverse", null, valueExpression);
				return Expression.Call(typeof(BitConverter), "ToInt32", null, byteReverseCall, Expression.Constant(0));
			}

			if (targetType == typeof(long))
				return BuildValueToAssignFromByteArrayToNullableLong(valueExpression);

			// Reads the long value, then widens it to long?.
			if (targetType == typeof(long?))
				return Expression.Convert(BuildValueToAssignFromByteArrayToNullableLong(valueExpression), typeof(long?));

			return BuildValueToAssignUsingCheckedConvert(valueExpression, targetType, exceptionBuilder);
		}

		/// <summary>
		/// Reverses the array and reads eight bytes from offset 0 as an Int64.
		/// </summary>
		private static Expression BuildValueToAssignFromByteArrayToNullableLong(Expression valueExpression)
		{
			var byteReverseCall = Expression.Call(typeof(BufferCopyDelegateCreator), "ByteReverse", null, valueExpression);
			return Expression.Call(typeof(BitConverter), "ToInt64", null, byteReverseCall, Expression.Constant(0));
		}

		private static Expression BuildValueToAssignFromGuid(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			if (targetType == typeof(string))
				return Expression.Call(valueExpression, "ToString", null);

			return BuildValueToAssignUsingCheckedConvert(valueExpression, targetType, exceptionBuilder);
		}

		private static Expression BuildValueToAssignFromInt(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			// This mirrors byte[] to int. Example: on a little-endian host 258 gives GetBytes
			// {2,1,0,0}, reversed to {0,0,1,2}; copying that back to an int returns 258.
			if (targetType == typeof(byte[]))
			{
				var getBytesCall = Expression.Call(typeof(BitConverter), "GetBytes", null, valueExpression);
				return Expression.Call(typeof(BufferCopyDelegateCreator), "ByteReverse", null, getBytesCall);
			}

			return BuildValueToAssignUsingCheckedConvert(valueExpression, targetType, exceptionBuilder);
		}

		private static Expression BuildValueToAssignFromLong(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			if (targetType == typeof(byte[]))
			{
				var getBytesCall = Expression.Call(typeof(BitConverter), "GetBytes", null, valueExpression);
				return Expression.Call(typeof(BufferCopyDelegateCreator), "ByteReverse", null, getBytesCall);
			}

			return BuildValueToAssignUsingCheckedConvert(valueExpression, targetType, exceptionBuilder);
		}

		private static Expression BuildValueToAssignFromString(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			// Guid.Parse throws a FormatException when the delegate runs if the text is not a
			// Guid.
			if (targetType == typeof(Guid))
				return Expression.Call(typeof(Guid), "Parse", null, valueExpression);

			return BuildValueToAssignUsingCheckedConvert(valueExpression, targetType, exceptionBuilder);
		}

		/// <summary>
		/// Expression.ConvertChecked throws while the tree is being built if the two types have no
		/// conversion. The catch turns that into a Throw node, so the failure only shows when the
		/// delegate runs that column and the callback selects it. Numeric narrowing is
		/// overflow-checked at run time.
		/// </summary>
		private static Expression BuildValueToAssignUsingCheckedConvert(Expression valueExpression, Type targetType, Func<string, Expression> exceptionBuilder)
		{
			try
			{
				return Expression.ConvertChecked(valueExpression, targetType);
			}
			catch (Exception e)
			{
				return Expression.Throw(exceptionBuilder(e.Message), typeof(InvalidOperationException));
			}
		}

		/// <summary>
		/// The message is formatted once, when the tree is built, from the target column name and
		/// the conversion error. The returned New expression creates the exception only when the
		/// delegate runs.
		/// </summary>
		private static Expression BuildCopyException(string targetColumn, string exceptionMessage)
		{
			var errorMessage = Brironix.ServiceModel.Resources.Strings.CanNotAssignColumnValueInBufferCopy(targetColumn, exceptionMessage);
			return Expression.New(invalidOperationExceptionConstructorInfo, Expression.Constant(errorMessage));
		}

		private static readonly MethodInfo buildCopyExceptionMethodInfo = typeof(BufferCopyDelegateCreator).GetMethod("BuildCopyException", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string), typeof(string) }, null);
		/// <summary>
		/// Constructor InvalidOperationException(string), used by BuildCopyException to create the
		/// exception.
		/// </summary>
		private static readonly ConstructorInfo invalidOperationExceptionConstructorInfo = typeof(InvalidOperationException).GetConstructor(new[] { typeof(string) });

		/// <summary>
		/// Returns a new array in reverse order and leaves the input unchanged; an empty array
		/// gives an empty array.
		/// </summary>
		internal static byte[] ByteReverse(byte[] buffer)
		{
			var reversedBuffer = new byte[buffer.Length];
			for (var i = 0; i < buffer.Length; i++)
			{
				reversedBuffer[buffer.Length - i - 1] = buffer[i];
			}

			return reversedBuffer;
		}

		/// <summary>
		/// The source value is stored in a temp so its getter runs once. If HasValue is true, Value
		/// is converted; otherwise the target gets its type's default. Example: a null int? copied
		/// to an int column writes 0.
		/// </summary>
		private Expression BuildAssignExpressionForNullableToNotNullable(Expression valueExpression, IceColumn targetColumn, 
			Func<string, Expression> exceptionBuilder)
		{
			var tempVariable = Expression.Variable(valueExpression.Type);
			var assignValueToTempVariable = Expression.Assign(tempVariable, valueExpression);

			var innerValueExpression = BuildValueToAssign(Expression.Property(tempVariable, "Value"), 
				targetColumn.DataType, exceptionBuilder);

			// If the inner type cannot be converted, the whole assignment is replaced by the throw
			// and no setter is emitted.
			if (innerValueExpression.NodeType == ExpressionType.Throw)
				return innerValueExpression;
			
			var setToDefault = Expression.Default(targetColumn.DataType);

			var condition = Expression.Condition(Expression.Property(tempVariable, "HasValue"), innerValueExpression, setToDefault);

			var valueAssignmentExpr = targetColumn.BuildSetterExpression(typedTargetRowVariable, condition);

			return Expression.Block(typeof(void), new[] { tempVariable }, assignValueToTempVariable, valueAssignmentExpr);
		}

		private IEnumerable<Expression> BuildExpressionsForCopyDynamicColumnValues(ParameterExpression shouldProcessColumnParameter)
		{
			// CopyExceptFor is looked up by name and gets the raw row parameters plus the
			// callback.
			var copyDynFieldsCall = Expression.Call(typeof(DynamicColumnValues)
				.GetMethod("CopyExceptFor"), sourceRowParameter, targetRowParameter, shouldProcessColumnParameter);

			yield return copyDynFieldsCall;
		}		

		private IEnumerable<Expression> BuildExpressionsForExtendedDataCopier()
		{
			var copyColumnsMethodInfo = typeof(ExtendedDataCopier).GetMethod("CopyColumns");

			// Calls CopyColumns on the supplied copier instance with the DataRow and the IceRow.
			var copyColumnsMethodCall = Expression.Call(extendedDataCopierParameter, copyColumnsMethodInfo, sourceRowParameter, targetRowParameter);
			yield return copyColumnsMethodCall;
		}

		private IEnumerable<Expression> BuildExpressionsForCopyColumns(IceColumnCollection fromColumns, IceColumnCollection toColumns)
		{
			// Pairs each source column with toColumns.GetMatchingColumn. Pairs that yield no
			// expression are dropped, so target columns with no match are left untouched.
			return (from sourceColumn in fromColumns
					select new { sourceColumn, targetColumn = toColumns.GetMatchingColumn(sourceColumn) } into x
					select new { x, expression = BuildExpressionForCopyColumn(x.sourceColumn, x.targetColumn) }).Where(a => a.expression != null).Select(a => a.expression);
		}

		private Expression BuildExpressionForCopyColumn(IceColumn sourceColumn, IceColumn targetColumn)
		{
			// A column is copied only if a target exists, the source can be read and the target
			// can be written; otherwise it is skipped silently.
			if (targetColumn == null || !sourceColumn.HasGetter || !targetColumn.HasSetter)
				return null;

			return BuildAssignExpression(sourceColumn, targetColumn);
		}
		
		private IEnumerable<Expression> BuildInitializeExpressions()
		{
			// These are casts; a row of another runtime type throws InvalidCastException when the
			// delegate runs.
			yield return Expression.Assign(typedSourceRowVariable, Expression.Convert(sourceRowParameter, sourceType));
			yield return Expression.Assign(typedTargetRowVariable, Expression.Convert(targetRowParameter, targetType));
		}

		private Expression BuildAssignExpression(IceColumn sourceColumn, IceColumn targetColumn)
		{
			var valueExpression = sourceColumn.BuildGetterExpression(typedSourceRowVariable);
			Func<string, Expression> exceptionBuilder = (exceptionMessage) => BuildCopyException(targetColumn.ColumnName, exceptionMessage);

			Expression assignCommand;

			// The nullable-to-non-nullable path is needed because converting a null Nullable would
			// fail; every other pair converts the value directly.
			if (TypeHelper.IsNullableValueType(sourceColumn.DataType)
				&& !TypeHelper.IsNullableValueType(targetColumn.DataType))
			{
				assignCommand = BuildAssignExpressionForNullableToNotNullable(valueExpression, targetColumn, exceptionBuilder);
			}
			else
			{
				var valueToAssign = BuildValueToAssign(valueExpression, targetColumn.DataType, exceptionBuilder);
				
				if (valueToAssign.NodeType == ExpressionType.Throw)
					assignCommand = valueToAssign;
				else
					assignCommand = targetColumn.BuildSetterExpression(typedTargetRowVariable, valueToAssign);
			}
			
			// The guard passes the source column name, not the target's, to the callback, and it
			// is evaluated separately for each column on every call.
			return Expression.IfThen(
				Expression.Invoke(
					shouldProcessColumnParameter,
					Expression.Constant(sourceColumn.ColumnName)), 
				assignCommand);
		}
	}
}
