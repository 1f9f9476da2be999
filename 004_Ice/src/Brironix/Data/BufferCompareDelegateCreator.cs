/*
 * Builds comparison methods at run time with Reflection.Emit that take two instances and return a
 * bool, working over the public properties their types share by name. Each generator pairs the
 * readable properties of both types and wraps every pair in a CompareEmit that knows which
 * argument holds the StringComparer. It then emits a DynamicMethod whose result local starts true
 * and is returned at the end. One flavour takes three string lists and picks between a simple and
 * a checked per-property pass; the other takes a predicate and a callback instead. The
 * object-typed variants first cast both arguments into locals, which later loads read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime;
using Ice.Lib;

namespace Brironix.Data
{
    internal static class BufferCompareDelegateCreator
    {
        /// <summary>
        /// Gets a generated delegate for instance comparison
        /// </summary>
        /// <typeparam name="TypeFrom">Type of first (left) argument</typeparam>
        /// <typeparam name="TypeTo">Type of second (right) argument</typeparam>
        public static CompareDelegate<TypeFrom, TypeTo> GenerateDelegate<TypeFrom, TypeTo>()
        {
            // Arguments keep their concrete types here, so no cast is emitted; the emitted
            // signature must match the delegate type exactly or CreateDelegate throws
            // ArgumentException.
            DynamicMethod m = GenerateDynamicMethodForListParams(typeof(TypeFrom), typeof(TypeTo));
            return (CompareDelegate<TypeFrom, TypeTo>)m.CreateDelegate(typeof(CompareDelegate<TypeFrom, TypeTo>));
        }

        /// <summary>
        /// Gets a generated delegate for instance comparison
        /// </summary>
        /// <param name="fromType">Type of first (left) instance</param>
        /// <param name="toType">Type of second (right) instance</param>
        public static CompareDelegate GenerateDelegate(Type fromType, Type toType)
        {
            // Both arguments are typed object so one delegate type serves any pair of types;
            // passing an instance that is not of the given type fails with InvalidCastException
            // when the delegate is called.
            DynamicMethod m = GenerateDynamicMethodForListParams(fromType, toType, true);
            return (CompareDelegate)m.CreateDelegate(typeof(CompareDelegate));
        }

        /// <summary>
        /// Gets a generated delegate for instance comparison
        /// </summary>
        /// <param name="fromType">Type of first (left) instance</param>
        /// <param name="toType">Type of second (right) instance</param>
        public static CompareDelegateWithDelegateParams GenerateDelegateForDelegateParams(Type fromType, Type toType)
        {
            // Always object-typed, so the emitted body casts both arguments before comparing.
            DynamicMethod m = GenerateDynamicMethodForDelegateParams(fromType, toType, true);
            return (CompareDelegateWithDelegateParams)m.CreateDelegate(typeof(CompareDelegateWithDelegateParams));
        }

        /// <summary>
        /// Names are matched case-sensitively, so a property named "item" is not skipped, while any
        /// property declared on a type the host reports as an entity row type is skipped whatever
        /// its name.
        /// </summary>
        internal static bool ShouldSkipProperty(PropertyInfo property)
        {
            return IceDbHostInfo.DbHost.IsEntityRowType(property.DeclaringType) ||
                property.Name == "Item" ||
                property.Name == "KeyValuesDelegate" ||
                property.Name == "KeyNamesDelegate" ||
                property.Name == "KeysNameValuePairsDelegate" ||
                property.Name == "SysRevNum" ||
                property.Name == "KeyNames" ||
                property.Name == "KeyValues" ||
                property.Name == "specifiedProperties" ||
                property.Name == "SpecifiedProperties" ||
                property.Name == "KeyNameValuePairs" ||
                property.Name == "RowVersionAsUInt64" ||
                property.Name == "RowIDAsUInt64" ||
                property.Name == "HasExtendedTable" ||
                property.Name == "UserDefinedColumns" ||
                property.Name == "ExtendedColumnNames";
        }

        private static DynamicMethod GenerateDynamicMethodForListParams(Type fromType, Type toType, bool useObjectType = false)
        {
            var miLeft = new InstanceTypeMI(fromType);
            var miRight = new InstanceTypeMI(toType);

            var typetype = useObjectType ? typeof(object) : fromType;
            var toTypeType = useObjectType ? typeof(object) : toType;

            // Argument indexes are 0 and 1 for the instances, 2 to 4 for the lists and 5 for the
            // StringComparer; the 5 passed to PreparePropertyList must follow any change to this
            // order.
            Type[] parms = { typetype, toTypeType, typeof(List<string>), typeof(List<string>),typeof(List<string>),
                    typeof(StringComparer) };

            var propertyList = PreparePropertyList(fromType, toType, GetComparePropertyPairList, 5);
            // For types named Order and OrderDto this gives "CompareOrderToOrderDto".
            var methodName = string.Format("Compare{0}To{1}", fromType.Name, toType.Name).Replace('.', '_');

            // The final true is restrictedSkipVisibility, which lets the emitted IL call
            // non-public getters picked up by GetGetMethod(true).
            DynamicMethod cm = new DynamicMethod(
                methodName,
                typeof(bool),
                parms,
                true
            );

            BuildMethodBody(cm.GetILGenerator(), propertyList, miLeft, miRight, useObjectType, BuildMethodUsingLists);
            return cm;
        }


        private static DynamicMethod GenerateDynamicMethodForDelegateParams(Type fromType, Type toType, bool useObjectType = false)
        {
            var miLeft = new InstanceTypeMI(fromType);
            var miRight = new InstanceTypeMI(toType);

            var typetype = useObjectType ? typeof(object) : fromType;
            var toTypeType = useObjectType ? typeof(object) : toType;

            // Here the StringComparer is argument 4, which is why 4 is passed below instead of 5.
            Type[] parms = { typetype, toTypeType, typeof(Predicate<string>),
                    typeof(Func<string, object, object, bool>), typeof(StringComparer) };

            var propertyList = PreparePropertyList(fromType, toType, GetComparePropertyPairList, 4);
            var methodName = string.Format("Compare{0}To{1}", fromType.Name, toType.Name).Replace('.', '_');

            DynamicMethod cm = new DynamicMethod(
                methodName,
                typeof(bool),
                parms,
                true
            );

            BuildMethodBody(cm.GetILGenerator(), propertyList, miLeft, miRight, useObjectType, BuildMethodUsingDelegates);
            return cm;
        }

        private static List<CompareEmit> PreparePropertyList(Type fromType, Type toType, Func<Type, Type, IEnumerable<PropertyPair>> getPairList, int stringComparerParamNum)
        {
            var propList = getPairList(fromType, toType).ToList();
            // A type pair with no shared readable property fails while the delegate is being
            // generated, not when it is called.
            if (propList.Count == 0) throw new ArgumentException("Unable to find properties to process");

            var retVal = new List<CompareEmit>();
            foreach (var property in propList)
            {
                // The index tells the emitted code which argument slot holds the StringComparer.
                var cmpEmit = new CompareEmit(stringComparerParamNum);
                cmpEmit.ProcessPropertyPair(property);
                retVal.Add(cmpEmit);
            }
            return retVal;
        }

        private static IEnumerable<PropertyPair> GetComparePropertyPairList(Type fromType, Type toType)
        {
            var fromTypeProperties = fromType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // Every to-side property is crossed with every from-side property; only the to side is
            // filtered through ShouldSkipProperty.
            var commonProperties = from toTypeProperty in toType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(toTypeProperty => !ShouldSkipProperty(toTypeProperty))    // Exclude skipped properties
                                   from fromTypeProperty in fromTypeProperties
                                   select new { toTypeProperty, fromTypeProperty };                            // Create anonymous object

            // Names match ignoring case, so OrderId on one side pairs with orderID on the other
            // and the pair takes the to-side name; two from-side properties differing only in case
            // would both pair with the same to-side property.
            return from a in
                       (from a in commonProperties                                     // Get anonymous objects from previous select
                       where a.fromTypeProperty.Name.Equals(a.toTypeProperty.Name, StringComparison.OrdinalIgnoreCase)           // We need properties with same name
                       select a)                                                       // Produce list of anonymous objects
                       select new
                       {
                           // GetGetMethod(true) also returns non-public getters; a property
                           // without any getter gives null and its pair is dropped.
                           a,
                           propertyPair = new PropertyPair
                           {
                               Name = a.toTypeProperty.Name,                               // Get name of property
                               FromProperty = a.fromTypeProperty,
                               FromAccessor = a.fromTypeProperty.GetGetMethod(true),
                               ToProperty = a.toTypeProperty,
                               ToAccessor = a.toTypeProperty.GetGetMethod(true)
                           }                               // Create property pair
                       } into a
                   where a.propertyPair.FromAccessor != null && a.propertyPair.ToAccessor != null // Only properties with get methods
                   select a.propertyPair;
        }

        private static void BuildMethodBody(ILGenerator il, List<CompareEmit> apList, InstanceTypeMI miLeft, InstanceTypeMI miRight, bool useObjectType, Action<ILGenerator, List<CompareEmit>, InstanceTypeMI, InstanceTypeMI> buildCompare)
        {
            // Declared first so it is local 0, the slot checkIncExcListsUsage writes with Stloc_0.
            il.DeclareLocal(typeof(bool));
            // Declares local 1, the result, and sets it to true, so a pair of instances that never
            // clears it returns true.
            Initialize(il);

            if (useObjectType)
            {
                // The cast locals are declared after locals 0 and 1, so they take later slots and
                // leave the fixed Stloc_0 and Stloc_1 indexes valid.
                CastFromObject(il, miLeft, OpCodes.Ldarg_0);
                CastFromObject(il, miRight, OpCodes.Ldarg_1);
            }

            buildCompare(il, apList, miLeft, miRight);

            // Pushes local 1 so Ret returns whatever the comparison code left there.
            Finalize(il);
            il.Emit(OpCodes.Ret);
        }

        private static void BuildMethodUsingLists(ILGenerator il, List<CompareEmit> apList, InstanceTypeMI miLeft, InstanceTypeMI miRight)
        {
            Label lblReturn = il.DefineLabel();
            Label lblStartCheckedCompare = il.DefineLabel();

            // If the first or second list argument is non-null, control jumps to the checked pass;
            // otherwise it falls into the simple pass.
            checkIncExcListsUsage(il, lblStartCheckedCompare);

            // lblReturn is passed to every CompareEmit so its emitted code can jump straight to
            // the end.
            apList.ForEach(x => x.SimpleRun(il, miLeft, miRight, lblReturn));
            // Skips over the checked pass once the simple pass completes.
            il.Emit(OpCodes.Br, lblReturn);

            il.MarkLabel(lblStartCheckedCompare);


            // Both passes finish at lblReturn, after which BuildMethodBody loads the result.
            apList.ForEach(x => x.CheckedRun(il, miLeft, miRight, lblReturn));
            il.MarkLabel(lblReturn);
        }

        private static void BuildMethodUsingDelegates(ILGenerator il, List<CompareEmit> apList, InstanceTypeMI miLeft, InstanceTypeMI miRight)
        {
            Label lblReturn = il.DefineLabel();
            apList.ForEach(x => x.RunWithDelegates(il, miLeft, miRight, lblReturn));
            il.MarkLabel(lblReturn);
        }

        private static void checkIncExcListsUsage(ILGenerator il, Label lblStartCheckedCompare)
        {
            Label lblNoCheckedCompare = il.DefineLabel();
            Label lblNoCheckedCompareDone = il.DefineLabel();
            // A non-null first list jumps to push 1 directly, without looking at the second list.
            il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Brtrue_S, lblNoCheckedCompare);
            // Comparing with null and then with 0 yields 1 only when the second list is non-null;
            // with a null first list and an empty second list the value is 1, because an empty
            // list still counts.
            il.Emit(OpCodes.Ldarg_3);
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Br_S, lblNoCheckedCompareDone);
            il.MarkLabel(lblNoCheckedCompare);
            il.Emit(OpCodes.Ldc_I4_1);
            il.MarkLabel(lblNoCheckedCompareDone);
            il.Emit(OpCodes.Stloc_0); //Set local Variable 0 to true or false
            il.Emit(OpCodes.Ldloc_0); //Restore value of local Variable
            il.Emit(OpCodes.Brtrue, lblStartCheckedCompare); //Branch to code that uses the very slow lists.
        }

        private static void Initialize(ILGenerator il)
        {
            // Declared second, so it becomes local 1 only because BuildMethodBody declares local 0
            // before calling this.
            il.DeclareLocal(typeof(bool));
            il.Emit(OpCodes.Ldc_I4_1); //push 1 to the stack
            il.Emit(OpCodes.Stloc_1);   //pop value to local Variable 1
        }

        private static void Finalize(ILGenerator il)
        {
            il.Emit(OpCodes.Ldloc_1); //restore value of local Variable 1
        }

        private static void CastFromObject(ILGenerator il, InstanceTypeMI instance, OpCode loadArg)
        {
            // A null argument passes Castclass unchanged, while an instance of another type throws
            // InvalidCastException.
            var local = il.DeclareLocal(instance.ArgType);
            il.Emit(loadArg);
            il.Emit(OpCodes.Castclass, instance.ArgType);
            il.Emit(OpCodes.Stloc, local);
            // Setting Variable makes LoadAction load this local instead of the raw argument.
            instance.Variable = local;
        }

        /// <summary>
        /// Describes one side of the comparison: its type, the optional cast local and reflected
        /// members, each left null when the type lacks the member or its return type differs.
        /// </summary>
        internal class InstanceTypeMI
        {
            public MethodInfo miIsNull { get; set; }
            public MethodInfo miGetTable { get; set; }
            public MethodInfo miGetColumns { get; set; }
            public MethodInfo miContains { get; set; }
            public Type ArgType { get; }
            public LocalBuilder Variable { get; set; }

            /// <summary>
            /// With no cast local it emits the given argument opcode, such as Ldarg_0; with one it
            /// emits Ldloc, so callers can load either kind of instance the same way.
            /// </summary>
            public Action<ILGenerator, LocalBuilder, OpCode> LoadAction =
                (il, lo, defaultOpCode) =>
                {
                    if (lo == null)
                        il.Emit(defaultOpCode);
                    else
                        il.Emit(OpCodes.Ldloc, lo);
                };

            public InstanceTypeMI(Type t)
            {
                ArgType = t;
                // GetMethod without binding flags finds only public methods, and an IsNull(string)
                // that does not return bool is discarded.
                miIsNull = t.GetMethod("IsNull", new Type[] { typeof(string) });
                if (miIsNull != null && miIsNull.ReturnType != typeof(bool))
                    miIsNull = null;

                // GetProperty finds only a public Table property, and its getter is kept only when
                // it returns exactly DataTable.
                var pi = t.GetProperty("Table");
                if (pi != null) miGetTable = pi.GetGetMethod(true);
                if (miGetTable != null && miGetTable.ReturnType != typeof(DataTable))
                    miGetTable = null;

                // The DataTable.Columns getter and DataColumnCollection.Contains(string) are
                // looked up only when a usable Table getter exists, so both stay null otherwise.
                if (miGetTable != null)
                {
                    pi = typeof(DataTable).GetProperty("Columns");
                    if (pi != null) miGetColumns = pi.GetGetMethod(true);
                    if (miGetTable != null && miGetTable.ReturnType != typeof(DataTable))
                        miGetTable = null;

                    miContains = typeof(DataColumnCollection).GetMethod("Contains", new Type[] { typeof(string) });
                    if (miContains != null && miContains.ReturnType != typeof(bool))
                        miContains = null;
                }
            }
        }
    }
}
